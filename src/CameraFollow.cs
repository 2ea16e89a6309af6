using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] private GameObject target;
    [SerializeField] private Vector3 distanceVector;
    private Vector3 newPos;
    // Start is called before the first frame update
    private void Start()
    {
        transform.position = target.transform.position + distanceVector;
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        newPos = target.transform.position + distanceVector;
        // The camera stays at x 0 whatever the target's sideways position; y and z keep the
        // offset.
        newPos.x = 0f;
        newPos.z = target.transform.position.z + distanceVector.z;

        transform.position = newPos;
    }
}
