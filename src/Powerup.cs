/*
 * Collectible powerup. PowerupSettings holds a type and its graphics object, and when collected it
 * applies that type's effect through GameManager. Powerup shows the graphics for its chosen type
 * and turns to face the main camera each frame. On touching the Player it runs its current
 * settings' OnCollect and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerupSettings
{
    public enum PowerupType
    {
        Shooter,
        ExtraBall,
        SaftyNet,
        ExplosionBall,
    }
    public PowerupType type;
    public GameObject graphics;
    public virtual void OnCollect()
    {
        GameManager.instance.powerupCollectAudio.Play();
        switch (type)
        {
            case PowerupType.Shooter:
                GameManager.instance.platformScript.ActivateGuns(8);
                break;
            case PowerupType.ExtraBall:
                GameManager.instance.SpawnBalls();
                break;
            case PowerupType.SaftyNet:
                GameManager.instance.ActivateSaftynet(true);
                break;
            case PowerupType.ExplosionBall:
                GameManager.instance.SetBallsToExplode();
                break;
            default:
                break;
        }
    }
    public void Setup()
    {
        graphics.SetActive(true);
    }
}

public class Powerup : MonoBehaviour
{
    [SerializeField] private List<PowerupSettings> powerupSettings;

    [SerializeField] public PowerupSettings currentPowerup;

    private void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            currentPowerup.OnCollect();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Turns on the graphics of each entry with a matching type; it leaves currentPowerup alone,
    /// and callers set its type separately, as PowerupBlock does.
    /// </summary>
    public void SetupPowerup(PowerupSettings.PowerupType selectedType)
    {
        foreach(PowerupSettings ps in powerupSettings)
        {
            if(ps.type == selectedType)
            {
                ps.graphics.SetActive(true);
            }
        }
    }

    void Update()
    {
        transform.LookAt(Camera.main.transform);
    }
}
