using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows ads, unless the player removed them, and holds the button that offers one for a safety net.
/// </summary>
public class AdManager : MonoBehaviour {
    public static AdManager instance;
    public GameObject watchAdSaftyNet;

    private void Awake () {
        if (!instance) {
            instance = this;
        }
    }

    public void ShowAd (float delay) {
        StartCoroutine (ShowAdRoutine (delay));
    }

    IEnumerator ShowAdRoutine (float delay) {
        yield return new WaitForSeconds (delay);
        if (GameManager.instance.playerData.showAds) {
            Advertisement.Show ();
        }
    }
}
