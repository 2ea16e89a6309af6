using UnityEngine;

public class ButtomBorder : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        // Assumes every object tagged Ball carries a BallScript for the manager.
        if (other.CompareTag("Ball"))
        {
            GameManager.instance.BallLost(other.GetComponent<BallScript>());
        }
    }
}
