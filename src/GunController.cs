using UnityEngine;

/// <summary>
/// An empty placeholder component with no behaviour.
/// </summary>
public class GunController : MonoBehaviour {
    // Start is called before the first frame update
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }
}
