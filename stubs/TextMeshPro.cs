// Stand-in for TextMeshPro (TMPro): a UI text component that only keeps its text.
namespace TMPro {
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour {
        public string text { get; set; } = "";
    }
}
