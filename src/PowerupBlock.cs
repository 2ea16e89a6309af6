/*
 * Block that spawns a powerup of its configured type when a ball hits it, and calls GameManager's
 * Lose when the player touches it. OnCollision stores the ball collision in a field, and OnBallHit
 * reads that field to push the ball, so the field must be set before OnBallHit runs. After
 * notifying LevelManager, playing the sound and awarding score, it detaches its particles and
 * destroys itself at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerupBlock : MonoBehaviour, IBlock
{
    [SerializeField] private ParticleSystem destroyParticles;
    [SerializeField] private PowerupSettings.PowerupType powerupInside;
    Material dissolveMat;
    Collision ballCol;
    [SerializeField] private float impactMultiplier = 1f;
    // Start is called before the first frame update
    void Start()
    {
        dissolveMat = GetComponent<MeshRenderer>().material;

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnCollisionEnter(Collision collision)
    {
        OnCollision(collision);
    }

    /// <summary>
    /// OnBallHit disables the collider, so a further ball contact in the same step, before the
    /// block is destroyed, does not run it again.
    /// </summary>
    public void OnCollision(Collision collision)
    {
        UnityEngine.Debug.Log("I Feel Something : " + collision.gameObject.name);
        if (collision.gameObject.CompareTag("Ball") && GetComponent<Collider>().enabled)
        {
            ballCol = collision;
            OnBallHit();
        }
        if (collision.gameObject.CompareTag("Player"))
        {
            OnPlayerHit();
        }
    }

    public void OnBallHit(bool isExplosion = true)
    {
        UnityEngine.Debug.Log("BallCol Reletive Velocity : " + ballCol.relativeVelocity.z);
        // A positive relative z pushes the ball along its relative velocity scaled by
        // impactMultiplier, so (0, 0, 3) with a multiplier of 1 gives an impulse of (0, 0, 3).
        if (ballCol.relativeVelocity.z > 0)
        {
            ballCol.gameObject.GetComponent<Rigidbody>().AddForce(impactMultiplier * ballCol.relativeVelocity, ForceMode.Impulse);
        }
        LevelManager.instance.BlockDestroyed();
        // The powerup is parented to the enclosing LevelScript's transform, so it stays in the
        // level's hierarchy after this block is destroyed.
        GameObject go = Instantiate(GameManager.instance.powerupGo, GetComponentInParent<LevelScript>().transform);
        go.transform.position = transform.position;
        go.GetComponent<Powerup>().currentPowerup.type = powerupInside;
        go.GetComponent<Powerup>().SetupPowerup(powerupInside);
        GameManager.instance.powerupHitAudio.Play();
        GameManager.instance.AwardScore(125);
        // Detached so the particles keep playing after the block is gone, and removed after their
        // main duration.
        destroyParticles.transform.parent = null;
        destroyParticles.Play();
        Destroy(destroyParticles.gameObject, destroyParticles.main.duration);
        GetComponent<Collider>().enabled = false;
        Destroy(gameObject);
    }

    public IEnumerator Destroyed()
    {
        GetComponent<Collider>().enabled = false;
        float t = 0;
        float timeToDissolve = 1;
        // Drives a shader float from 0 towards 1 over one second, then destroys the object.
        while (t <= timeToDissolve)
        {
            t += Time.deltaTime;
            dissolveMat.SetFloat("Vector1_2D7D3CB2", t / timeToDissolve);
            yield return null;
        }
        Destroy(this.gameObject);
    }

    public void OnPlayerHit()
    {
        GameManager.instance.Lose();
    }
}
