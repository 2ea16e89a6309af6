// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): scenes are builders the host
// registers with Host.RegisterScene.
using System;

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>Destroys every object of the scene at once, then builds the scene registered under that index.</summary>
        public static void LoadScene (int sceneBuildIndex) {
            if (!Host.scenes.TryGetValue (sceneBuildIndex, out Action build)) throw new ArgumentException ("No scene registered under build index " + sceneBuildIndex);
            Engine.Clear ();
            build ();
        }
    }
}
