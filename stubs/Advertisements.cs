// Stand-in for Unity Ads (UnityEngine.Advertisements), a service that is not rebuilt: showing an
// ad logs and counts it.
namespace UnityEngine.Advertisements {
    public static class Advertisement {
        public static int shown;
        public static void Show () {
            shown++;
            Debug.Log ("Advertisement shown");
        }
    }
}
