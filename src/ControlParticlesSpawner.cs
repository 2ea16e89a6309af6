/*
 * When an object tagged with bulletTag hits, destroys it and emits one particle from the shared
 * system at that spot.
 */
using UnityEngine;

public class ControlParticlesSpawner : MonoBehaviour
{
    public ParticleSystem cps;
    public string bulletTag = "SineBullet";

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag(bulletTag))
        {
            Destroy(collision.gameObject);
            cps.transform.position = collision.transform.position;
            cps.Emit(1);
        }
    }
}
