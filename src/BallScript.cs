/*
 * Keeps a physics ball under a speed cap and, while explosive mode is on, spawns an explosion
 * where a reported collision touched. On start it joins GameManager's ballsList and takes the
 * selected ball and trail materials from ShopManager, with ID 0 keeping the prefab's own.
 * SetExplosionBall must run as a coroutine to switch the mode on for a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallScript : MonoBehaviour
{
    private GameManager gm;
    public Rigidbody rb;
    [SerializeField] private GameObject explosionPrefab;
    public bool isExplosive;
    [SerializeField] private MeshRenderer graphicMr;

    [SerializeField] public float maxSpeed = 10f;
    // Start is called before the first frame update
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        gm = GameManager.instance;
        gm.ballsList.Add(this);
        if (GameManager.instance.playerData.selectedBall != 0)        //Setting Ball Skin
            graphicMr.material = ShopManager.instance.GetItemByID(GameManager.instance.playerData.selectedBall).saleMat;
        if (GameManager.instance.playerData.selectedTrail != 0)
            GetComponent<TrailRenderer>().material = ShopManager.instance.GetItemByID(GameManager.instance.playerData.selectedTrail).saleMat;

    }
    // Update is called once per frame
    private void Update()
    {
        if (rb.velocity.magnitude > maxSpeed)
        {
            // The vector keeps its direction but shrinks to exactly maxSpeed, e.g. with maxSpeed
            // 10 a velocity of (12,0,16), length 20, becomes (6,0,8).
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxSpeed);
        }
    }

    public void Collision(Collision col)
    {
        if(isExplosive)
        {
            GameObject explosion = Instantiate(explosionPrefab, null);
            explosion.transform.position = col.contacts[0].point;
            explosion.transform.parent = null;
            Destroy(explosion, explosion.GetComponentInChildren<ParticleSystem>().main.duration);
        }
    }

    public IEnumerator SetExplosionBall(float time)
    {
        isExplosive = true;
        yield return new WaitForSeconds(time);
        isExplosive = false;
    }
}
