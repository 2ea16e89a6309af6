using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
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
        if(other.gameObject.CompareTag("Destroyable"))
        {
            StartCoroutine(ExplosionDelay(other.gameObject.GetComponent<IBlock>()));
        }
    }

    private IEnumerator ExplosionDelay(IBlock block)
    {
        // A random delay of 0.2 to 0.3 s staggers the blocks.
        yield return new WaitForSeconds(0.1f + Random.Range(0.1f, 0.2f));
        // Unity's Equals override skips a block destroyed during the wait.
        if(!block.Equals(null))
        {
            block.OnBallHit(true);
        }
    }
}
