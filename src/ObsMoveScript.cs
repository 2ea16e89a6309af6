/*
 * Sways the object along x around its start position in a sine wave, shifted by a random phase per
 * instance.
 */
using UnityEngine;

public class ObsMoveScript : MonoBehaviour
{
    Vector3 startingPos;
    Vector3 newPos;
    float randFloat;
    public float moveAmount = 1;


    void Start()
    {
        // The integer overload picks a whole number from 1 to 9, since the maximum is excluded.
        randFloat = Random.Range(1, 10);
        startingPos = transform.position;
    }

    void Update()
    {
        newPos = transform.position;
        newPos.x = startingPos.x + Mathf.Sin(Time.timeSinceLevelLoad + randFloat) * moveAmount;
        transform.position = newPos;
    }
}
