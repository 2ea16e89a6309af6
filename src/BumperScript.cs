/*
 * Slides a bumper along z and knocks back anything tagged Ball that hits it, flashing its material
 * greener each time. Start stores the position and colour that the motion and flash return to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BumperScript : MonoBehaviour
{
    [SerializeField] private bool move;
    [SerializeField] private MeshRenderer changingMat;
    private Color startingCol;
    private Vector3 startPos;
    private Vector3 newPos;

    [SerializeField] private float moveAmount = 1f;
    [SerializeField] private float movementMultiplier = 1f;

    [SerializeField] private float ballBouncePower = 1f;

    // Start is called before the first frame update
    private void Start()
    {
        startPos = gameObject.transform.position;
        startingCol = changingMat.material.color;
    }

    // Update is called once per frame
    private void Update()
    {
        if (move)
        {
            newPos = transform.position;
            // Only z moves, around the start z with amplitude moveAmount; with both settings at 1,
            // z reaches start+1 about 1.57 s after level load.
            newPos.z = startPos.z + (Mathf.Sin((Time.timeSinceLevelLoad) * movementMultiplier)) * moveAmount;
            transform.position = newPos;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("Ball"))
        {
            Debug.Log("BUmber Hit with a ball");
            Rigidbody rb = collision.gameObject.GetComponent<Rigidbody>();
            Vector3 direction = collision.transform.position - transform.position;
            // Zeroing velocity first means the bounce comes only from the impulse, which points
            // from the bumper's centre to the ball's and is not normalised, so farther centres
            // push harder.
            rb.velocity = Vector3.zero;
            rb.AddForce(direction * ballBouncePower, ForceMode.Impulse);
            StartCoroutine(ChangeColorOnHit());
        }
    }

    private IEnumerator ChangeColorOnHit()
    {
        Debug.Log("Changing Color");
        Color endCol = startingCol;
        endCol.g += 0.45f;
        float t = 0f;
        float timeToChange = 0.5f;
        while (t <= timeToChange / 2)
        {
            t += Time.deltaTime;
            // Half of the 0.5 s fades in and half fades out; Color.Lerp clamps its fraction, so
            // overshooting 0.25 s still lands on the end colour.
            changingMat.material.color = Color.Lerp(startingCol, endCol, t / (timeToChange/2));
            yield return null;
        }

        t = 0f;
        while (t <= timeToChange / 2)
        {
            t += Time.deltaTime;
            changingMat.material.color = Color.Lerp(endCol, startingCol, t / (timeToChange / 2));
            yield return null;
        }
    }
}
