/*
 * Drives the paddle the player drags forward and back along z, bounces balls off it, fires
 * projectiles while the guns are active, and plays its lose and respawn sequences. While
 * GameManager reports play, FixedUpdate reads the held mouse button and turns vertical mouse
 * movement since the last step into a z move, limited by the local z bounds. A ball that hits the
 * paddle has its velocity reset and gets an impulse away from the paddle and forward. Lose runs a
 * coroutine that disables the collider, plays the lose animation and then hides the graphics;
 * Respawn turns all three back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformScript : MonoBehaviour
{
    [SerializeField] private AudioSource ballHitAudio;
    [SerializeField] private GameObject projectilePrefab;
    [SerializeField] private GameObject gunR, gunL;
    [SerializeField] private ParticleSystem loseParticles;
    [SerializeField] private Animator platformAnim;
    [SerializeField] private GameObject platformGraphics;
    [SerializeField] private AnimationClip loseAnim;
    bool isTouching = false;
    Vector3 startTouchPos;
    Vector3 currentTouchPos;
    //Speeds
    [SerializeField] public float ballBouncePower = 1.0f;
    [SerializeField] private float fireCooldown = 1;
    // Limits
    [SerializeField] public float verticleBackMovement = 1f;
    [SerializeField] public float verticleforwardMovement = 3f;
    [SerializeField] private float verticalMultiplier = 1f;

    void Update()
    {
        // The S key starts the guns for 8 seconds, the same duration the Shooter powerup uses.
        if (Input.GetKeyDown(KeyCode.S))
        {
            ActivateGuns(8);
        }
    }

    private void FixedUpdate()
    {
        if (GameManager.instance.isPlaying == true)
        {
            // The held state is read, not the one-frame down and up edges, so a press or release
            // that lands between physics steps is not missed.
            if (Input.GetMouseButton(0) && !isTouching && GameManager.instance.isPlaying == true)
            {
                isTouching = true;
                startTouchPos = Input.mousePosition;
            }
            else if (!Input.GetMouseButton(0))
            {
                isTouching = false;
            }
            if (isTouching && currentTouchPos != Input.mousePosition)
            {
                currentTouchPos = Input.mousePosition;
                // The drag is measured against the previous step's mouse position, because the
                // start is reset at the end of every step, so the move speed follows mouse speed.
                float diff = (currentTouchPos.y) - (startTouchPos.y);
                // With diff 20, verticalMultiplier 1 and a 0.02 second physics step, the paddle
                // moves 0.4 units forward; a diff of exactly 1 matches neither test and moves
                // without any bound check.
                if (diff > 1)
                {
                    // Past the forward bound only forward moves are blocked, so moving back is
                    // still possible; the back branch mirrors this. The bounds test local z, while
                    // the move changes world position.
                    if (gameObject.transform.localPosition.z > verticleforwardMovement)
                    {
                        Vector3 lockedPos = gameObject.transform.position;
                        gameObject.transform.position = lockedPos;
                    }
                    else
                        gameObject.transform.position += Vector3.forward * verticalMultiplier * Time.deltaTime * diff;
                }
                else if (diff < 1)
                {
                    if (gameObject.transform.localPosition.z < verticleBackMovement)
                    {
                        Vector3 lockedPos = gameObject.transform.position;
                        gameObject.transform.position = lockedPos;
                    }
                    else
                        gameObject.transform.position += Vector3.forward * verticalMultiplier * Time.deltaTime * diff;
                }
                else
                    gameObject.transform.position += Vector3.forward * verticalMultiplier * Time.deltaTime * diff;
            }
        }
        // Runs even when not playing, so the first drag step after play resumes starts from the
        // current mouse position.
        startTouchPos = Input.mousePosition;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
            ballHitAudio.Play();
            Vector3 forceVec = collision.transform.position - transform.position;
            Rigidbody ballRB = collision.gameObject.GetComponent<Rigidbody>();
            // The ball is made non-kinematic with gravity so the impulse below takes effect.
            ballRB.isKinematic = false;
            ballRB.useGravity = true;
            ballRB.velocity = Vector3.zero;
            // Zeroing velocity first makes the bounce ignore incoming speed; for example, a ball 2
            // units to the right with power 1 gets an impulse of (0.5, 0, 1).
            ballRB.AddForce((forceVec / 4 * ballBouncePower) + (Vector3.forward * ballBouncePower), ForceMode.Impulse);
        }
    }

    public void Lose()
    {
        StartCoroutine(LoseRoutine());
    }

    public IEnumerator LoseRoutine()
    {
        // The collider goes off first so balls pass through during the lose animation.
        GetComponent<Collider>().enabled = false;
        platformAnim.SetBool("Lose", true);
        // Waits for the clip's length so the particles and hiding happen after the animation.
        yield return new WaitForSeconds(loseAnim.length);
        loseParticles.transform.position = platformGraphics.transform.position;
        loseParticles.Play();
        platformGraphics.SetActive(false);
    }
    public void Respawn()
    {
        GetComponent<Collider>().enabled = true;
        platformAnim.SetBool("Lose", false);
        platformGraphics.SetActive(true);
    }

    public void ActivateGuns(float time)
    {
        StartCoroutine(ActivateGunsRoutin(time));
    }

    IEnumerator ActivateGunsRoutin(float time)
    {
        bool gunFlip = false;
        float t = 0;
        float lastShot = 0;
        // Shots fire when t reaches lastShot, and the next shot is then due fireCooldown later;
        // with time 8 and cooldown 1 this fires about eight shots, alternating guns and starting
        // from the left.
        while (t < time)
        {
            t += Time.deltaTime;
            if (lastShot <= t)
            {
                lastShot = t + fireCooldown;
                // Spawned at the scene root, then moved to the chosen gun's position.
                GameObject go = Instantiate(projectilePrefab);
                if (gunFlip == true) { go.transform.position = gunR.transform.position; }
                else go.transform.position = gunL.transform.position;
                gunFlip = !gunFlip;
            }
            yield return null;
        }
    }
}
