/*
 * Obstacle block that breaks when a ball hits it and calls GameManager's Lose when the player
 * touches it. Contacts go through OnCollision, which runs the ball handler and then sets
 * wasActivated, so every later contact is ignored. On a ball hit the block shows either its
 * explosion object or its destruction particles, chosen by isExplodingBlock, the same flag Start
 * uses to pick which of the two graphics objects is visible. It then notifies LevelManager, plays
 * the hit sound, awards score and destroys itself one frame later through Destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class ObsScript : MonoBehaviour, IBlock
{
    [SerializeField] private ParticleSystem destroyParticles;
    Material dissolveMat;
    [SerializeField] private bool isExplodingBlock;
    [SerializeField] private bool wasActivated;
    [SerializeField] private GameObject explosionGo;
    [SerializeField] private GameObject regularBlockGO;
    [SerializeField] private GameObject explodingBlockGO;
    // Start is called before the first frame update
    void Start()
    {
        dissolveMat = GetComponent<MeshRenderer>().material;
        if (isExplodingBlock == true)
        {
            explodingBlockGO.SetActive(true);
            regularBlockGO.SetActive(false);
        }
        else
        {
            regularBlockGO.SetActive(true);
            explodingBlockGO.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnCollisionEnter(Collision collision)
    {
        OnCollision(collision);
    }

    public void OnCollision(Collision collision)
    {
        // Both tags are checked only while the block is unactivated, so after a ball hit a player
        // contact no longer calls OnPlayerHit.
        if (wasActivated == false)
        {
            if (collision.gameObject.CompareTag("Ball"))
            {
                OnBallHit(collision);
                // Set after OnBallHit returns, so the guard inside OnBallHit lets this first call
                // through and stops any later one.
                wasActivated = true;
            }
            if (collision.gameObject.CompareTag("Player"))
            {
                OnPlayerHit();
            }
        }

    }

    /// <summary>
    /// Variant for callers without a collision: unlike the overload below it neither pushes the
    /// ball nor changes the rigidbody constraints.
    /// </summary>
    public void OnBallHit(bool isExplosion = true)
    {
        if (wasActivated == true) { UnityEngine.Debug.Log("Was activated more then once"); return; }
        LevelManager.instance.BlockDestroyed();
        UnityEngine.Debug.Log("Called on ball hit : " + Time.timeSinceLevelLoad);
        if (isExplodingBlock == true)
        {
            
            explosionGo.SetActive(true);
            explosionGo.transform.position = transform.position;
            Destroy(explosionGo, 2);
            // Unparenting keeps the explosion alive after this block is destroyed; it removes
            // itself two seconds later.
            explosionGo.transform.parent = null;
        }
        else
        {
            destroyParticles.gameObject.SetActive(true);
            destroyParticles.transform.position = transform.position;
            destroyParticles.Play();
            Destroy(destroyParticles.gameObject, destroyParticles.main.duration);
            // Detached so the particles outlive the block; they are destroyed once their main
            // duration has passed.
            destroyParticles.transform.parent = null;
        }
        GameManager.instance.obsHitAudio.Play();
        GameManager.instance.AwardScore(125);
        StartCoroutine(Destroyed());
    }

    public void OnBallHit(Collision ballCol)
    {
        if (wasActivated == true) { UnityEngine.Debug.Log("Was activated more then once"); return; }
        LevelManager.instance.BlockDestroyed();
        if (isExplodingBlock == true)
        {
            explosionGo.transform.parent = null;
            explosionGo.SetActive(true);
            explosionGo.transform.position = transform.position;
            Destroy(explosionGo, 2);
        }
        else
        {
            destroyParticles.gameObject.SetActive(true);
            destroyParticles.transform.position = transform.position;
            destroyParticles.transform.parent = null;
            destroyParticles.Play();
            Destroy(destroyParticles.gameObject, destroyParticles.main.duration);
        }
        ballCol.gameObject.GetComponent<BallScript>().Collision(ballCol);
        // A ball arriving with negative relative z gets an impulse of -7.5 times that velocity, so
        // a relative velocity of (0, 0, -4) gives an impulse of (0, 0, 30).
        if (ballCol.relativeVelocity.z < 0)
        {
            ballCol.gameObject.GetComponent<Rigidbody>().AddForce(-7.5f * ballCol.relativeVelocity, ForceMode.Impulse);
        }
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        // Clearing and then setting leaves only Y position frozen, so the block may slide and
        // rotate during the frame before it is destroyed.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY;
        GameManager.instance.obsHitAudio.Play();
        GameManager.instance.AwardScore(125);
        StartCoroutine(Destroyed());
    }

    public IEnumerator Destroyed()
    {
        // The collider goes off at once so no contact reaches the block while it waits for the end
        // of the frame.
        GetComponent<Collider>().enabled = false;
        yield return new WaitForEndOfFrame();
        Destroy(this.gameObject);
    }

    public void OnPlayerHit()
    {
        GameManager.instance.Lose();
    }
}
