using UnityEngine;

public class IndestructibleBlock : MonoBehaviour, IBlock {
    // Start is called before the first frame update
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    void OnCollisionEnter (Collision collision) {
        OnCollision (collision);
    }
    /// <summary>
    /// The name is logged for every contact. Balls bounce off without effect; touching the player
    /// loses the run.
    /// </summary>
    public void OnCollision (Collision collision) {
        Debug.Log ("I Feel Something : " + collision.gameObject.name);
        if (collision.gameObject.CompareTag ("Ball")) {
            OnBallHit ();
        }
        if (collision.gameObject.CompareTag ("Player")) {
            OnPlayerHit ();
        }
    }

    public void OnBallHit (bool isExplosion = true) {
    }
    public void OnPlayerHit () {
        GameManager.instance.Lose ();
    }
}
