using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinishLineScript : MonoBehaviour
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
        Debug.Log("Something Entered : " + other.name);
        if (other.CompareTag("Ball"))
        {
            // StartCoroutine runs the coroutine up to its first yield, including its
            // LevelComplete call, so the level is completed once.
            StartCoroutine(CenterBall(other.gameObject));
        }
    }

    private IEnumerator CenterBall(GameObject ball)
    {
        GameManager.instance.LevelComplete();
        float t = 0f;
        float timeToCenter = 1f;
        Vector3 startingPos = ball.transform.position;
        // The target sits 1.25 units above the line's pivot.
        Vector3 endPos = transform.position + Vector3.up * 1.25f; //Centering The Ball

        // Kinematic so physics doesn't fight the scripted move.
        ball.GetComponent<Rigidbody>().isKinematic = true;
        while (t <= timeToCenter)
        {
            Vector3 currentPos = Vector3.Lerp(startingPos, endPos, t / timeToCenter);
            if(ball)
            {
                ball.transform.position = currentPos;
            }
            t += Time.deltaTime;
            yield return null;
        }
    }
}
