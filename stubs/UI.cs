// Stand-in for Unity's uGUI (UnityEngine.UI): a button is a component the host clicks; the example's
// "click" command calls the public method that a button would call.
namespace UnityEngine.UI {
    public class Button : MonoBehaviour { }
}
