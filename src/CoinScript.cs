/*
 * A spinning pickup that, when something tagged Ball or Player enters its trigger, adds 10
 * currency through GameManager and destroys itself.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour, ICollectable
{
    [SerializeField] private float rotationSpeed = 1f;
    private float randomfloat = 1f;
    // Start is called before the first frame update
    void Start()
    {
        // Each coin spins at its own rate, 1 to 1.5 times rotationSpeed degrees per second.
        randomfloat = Random.Range(1f, 1.5f);
    }

    public void Collected()
    {
        GameManager.instance.CurrencyCollected(10);
        DestroySelf();
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }



    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Ball") || other.gameObject.CompareTag("Player"))
        {
            Collected();
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime * randomfloat);
    }
}
