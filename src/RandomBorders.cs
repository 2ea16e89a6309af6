/*
 * Wall segment with a random size that may hold coins. Start scales its graphics randomly and,
 * with about a one in five chance, marks the wall as a coin wall and tints it with coinCol. Each
 * ball hit plays the wall sound, awards score and plays hit particles at the first contact point,
 * turned towards the ball. A coin wall also pays currency and fades back to its starting colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomBorders : MonoBehaviour
{
    [SerializeField] private bool containsCoins;
    [SerializeField] private Color coinCol;
    private Color regularCol;
    [SerializeField] private GameObject graphics;
    private MeshRenderer graphicsMr;
    [SerializeField] private ParticleSystem hitParticles;

    private void Start()
    {
        graphicsMr = graphics.GetComponent<MeshRenderer>();
        regularCol = graphicsMr.material.color;
        // The x and y scales each fall between 0.8 and 1.4, and z stays at 1.
        graphics.transform.localScale = new Vector3(Random.Range(0.8f, 1.4f), Random.Range(0.8f, 1.4f), 1);
        if(Random.Range(0f, 100f) > 80)
        {
            containsCoins = true;
            graphicsMr.material.color = coinCol;
        }
    }

    void Update()
    {

    }

    public IEnumerator SwitchColor(Color targetCol)
    {
        float t = 0;
        float switchTime = 1;
        Color startCol = graphicsMr.material.color;
        // On the last frame t / switchTime can pass 1, which Color.Lerp clamps, so the colour ends
        // exactly on the target.
        while (t <= switchTime)
        {
            t += Time.deltaTime;
            graphicsMr.material.color = Color.Lerp(startCol, targetCol, t / switchTime);
            yield return null;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ball"))
        {
            GameManager.instance.wallHitAudio.Play();
            GameManager.instance.AwardScore(50);
            // A coin wall pays once: it goes back to its normal colour and holds no more coins.
            if (containsCoins) 
            {
                containsCoins = false;
                StartCoroutine(SwitchColor(regularCol));
                GameManager.instance.CurrencyCollected(10);
            }
            UnityEngine.Debug.Log("Wall hit Force : "+collision.relativeVelocity);
            hitParticles.Play();
            // The particles are moved to the first contact point after Play is called, and are
            // then turned to face the ball.
            hitParticles.transform.position = collision.contacts[0].point;
            hitParticles.transform.LookAt(collision.transform);
        }
    }
}
