/*
 * Breakable block that shatters on contact with a ball or the player: its particle system is
 * detached so it outlives the block, played, then destroyed after one duration.
 */
using UnityEngine;

public class GlassObs : MonoBehaviour, IBlock {

    [SerializeField] ParticleSystem particles;
    public void OnBallHit (bool isExplosion = true) {
        particles.transform.parent = null;
        particles.gameObject.transform.localScale = Vector3.one;
        particles.Play (true);
        Destroy (particles.gameObject, particles.main.duration);
        Destroy (gameObject);
    }

    public void OnCollision (Collision collision) {
        OnBallHit ();
    }
    public void OnPlayerHit () {
        OnBallHit ();
    }

    void OnCollisionEnter (Collision other) {
        if (other.gameObject.CompareTag ("Ball") || other.gameObject.CompareTag ("Player")) {
            OnBallHit ();
        }
    }
}
