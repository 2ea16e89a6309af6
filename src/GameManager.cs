/*
 * Runs one play session of a scene: it loads the saved player record, builds the saved level
 * through LevelManager, steers the player shape from horizontal pointer drags and tracks the balls
 * in play. OnGameStart or PlayLevel set isPlaying, which gates both the forward movement in Update
 * and the steering in FixedUpdate. A run ends through LevelComplete, or through Lose once BallLost
 * empties ballsList; both clear isPlaying, fire the UI RunOver trigger and count toward the
 * every-fifth-ending ad. Currency, level progress and shop selections live in playerData, which is
 * written through ES2 under one key.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Set by the first GameManager to run Awake; later instances leave it unchanged and are not
    /// destroyed.
    /// </summary>
    public static GameManager instance;
    [Header ("General Settings")]
    [SerializeField] public PlayerData playerData;
    /// <summary>
    /// True from a run start until its end; Update and FixedUpdate only move currentShape while it
    /// is set.
    /// </summary>
    [SerializeField] public bool isPlaying;
    /// <summary>
    /// Parent object that Update pushes forward and FixedUpdate slides sideways; OnGameStart
    /// rescales its first child on later levels.
    /// </summary>
    [SerializeField] GameObject currentShape;
    [SerializeField] Button startBtn;
    [SerializeField] GameObject ballPrefab;
    [SerializeField] GameObject saftynet;
    [SerializeField] TextMeshProUGUI scoreGui, currencyText;
    [SerializeField] public GameObject powerupGo;
    [SerializeField] public PlatformScript platformScript;
    [SerializeField] Animator uiAnim;
    [SerializeField] TextMeshProUGUI levelEndText, levelStartDisplay, mainMenuLevelNumText;
    [SerializeField] Animator levelStartDisplayAnimator;
    [SerializeField] GameObject summery_StartGo, summery_NextGo;
    [SerializeField] GameObject coinDisplayGo;
    [SerializeField] LivingParticleController lpc;

    [Header ("Audio")]
    [SerializeField] AudioSource coinCollectSound;
    [SerializeField] public AudioSource wallHitAudio, obsHitAudio, RedObsHitAudio, powerupHitAudio, powerupCollectAudio, gameStartAudio, loseAudio;

    [Header ("Player Mats")]
    [SerializeField] MeshRenderer ballMr;
    [SerializeField] MeshRenderer platformMr;
    [SerializeField] TrailRenderer trailObj;

    [Header ("Movement Settings")]
    [SerializeField] float forwardMovementSpeed = 1f;
    /// <summary>
    /// Half-width of the sideways range, so x is kept near [-xBorder, xBorder]; OnGameStart narrows
    /// it to 9 above level 10.
    /// </summary>
    [SerializeField] float xBorder = 10f;
    [SerializeField] float platformSpeedMultiplier = 1f;
    /// <summary>
    /// Scales the per-step drag distance into sideways movement in FixedUpdate.
    /// </summary>
    [SerializeField] float rotationMultiplier = 1f;
    public float minSpeed = 4f;
    /// <summary>
    /// Balls currently in play; index 0 is the ball ResetPlayersPosition keeps and the one the
    /// particle controller follows in Update.
    /// </summary>
    public List<BallScript> ballsList = new List<BallScript> ();

    bool levelCompleted = false;
    int score = 0;
    int coins = 0;
    /// <summary>
    /// Touch state for FixedUpdate: isTouching mirrors the held button, startTouchPos is re-read at
    /// the end of every physics step, and currentTouchPos holds the pointer position from the last
    /// step that moved.
    /// </summary>
    bool isTouching = false;
    Vector3 startTouchPos;
    Vector3 currentTouchPos;
    /// <summary>
    /// Counts run endings, losses and completions, for HandleAdAction; it is not saved, so it
    /// starts at zero with each scene load.
    /// </summary>
    int actionCounter = 0;
    /// <summary>
    /// Coins picked up in the current run; they reach playerData only when LevelComplete succeeds,
    /// and OnGameStart and PlayLevel reset them.
    /// </summary>
    int coinsCollectedThisRun = 0;
    private void Awake () {
        // Requests 60 frames per second, which sets the forward speed because Update moves the
        // shape a fixed distance per frame.
        Application.targetFrameRate = 60;
        if (!instance) {
            instance = this;
        }
    }

    void Start () {
        // playerData has to be loaded first, as every following line reads it; the saved lastLevel
        // is built straight away, before any run starts.
        GetPlayerData ();
        mainMenuLevelNumText.text = "Level " + playerData.lastLevel.ToString ();
        LevelManager.instance.Createlevel (playerData.lastLevel);
        AnalyticsManager.instance.SendEvent ("Game Launched", 1);
        currencyText.text = playerData.currency.ToString ();
        ShopManager.instance.SetupItems ();
        SetupPlayerMats ();
    }

    public void RemoveAds () {
        // Persists the choice at once so it survives a restart.
        playerData.showAds = false;
        SavePlayerData ();
    }
    /// <summary>
    /// Applies the shop selections stored in playerData; an ID of 0 means nothing selected and
    /// leaves the default material in place.
    /// </summary>
    public void SetupPlayerMats () {
        if (playerData.selectedBall != 0) {
            foreach (var item in ballsList) {
                item.GetComponent<MeshRenderer> ().material = ShopManager.instance.GetItemByID (playerData.selectedBall).saleMat;
            }
        }
        if (playerData.selectedPlatform != 0) {
            // Keeps the platform's first material and puts the selected item's material in a
            // second slot, giving a two-element array whatever the renderer held before.
            platformMr.materials = new Material[] { platformMr.materials[0], ShopManager.instance.GetItemByID (playerData.selectedPlatform).saleMat };
        }
        // The chosen trail material goes on trailObj and on every listed ball's TrailRenderer;
        // with an empty ballsList, trailObj is not touched either.
        if (playerData.selectedTrail != 0) {
            foreach (var item in ballsList) {
                TrailRenderer tr = item.GetComponent<TrailRenderer> ();
                Material mat = ShopManager.instance.GetItemByID (playerData.selectedTrail).saleMat;
                trailObj.material = mat;
                tr.material = mat;
            }
        }
    }
    void Update () {
        if (isPlaying) {
            // Moves forwardMovementSpeed × platformSpeedMultiplier per rendered frame, e.g. 1 × 1
            // = one unit per frame, without scaling by Time.deltaTime.
            currentShape.transform.Translate (Vector3.forward * forwardMovementSpeed * platformSpeedMultiplier);
        }
        // Pressing S saves playerData at any time, in or out of a run.
        if (Input.GetKeyDown (KeyCode.S)) {
            SavePlayerData ();
        }

        // Points the particle controller at the first ball; when no balls remain it keeps its
        // previous target.
        if (ballsList.Count > 0) {
            lpc.affector = ballsList[0].transform;
        }
    }
    /// <summary>
    /// Input is read in FixedUpdate from the held mouse state, so a press or release that happens
    /// between physics steps is not missed.
    /// </summary>
    void FixedUpdate () {
        if (isPlaying) {
            if (Input.GetMouseButton (0) && !isTouching) {
                isTouching = true;
                startTouchPos = Input.mousePosition;
            } else if (!Input.GetMouseButton (0)) {
                isTouching = false;
            }
            if (isTouching) {
                // Sideways movement only happens on steps where the pointer has moved since the
                // last step that moved.
                if (currentTouchPos != Input.mousePosition) {
                    currentTouchPos = Input.mousePosition;
                    // Because startTouchPos is reset at the end of every step, amnt is the
                    // horizontal pointer travel during one physics step, in pixels.
                    float amnt = currentTouchPos.x - startTouchPos.x;
                    // A drag toward a side already past its border snaps x back to the border and
                    // skips the move, e.g. xBorder 10, x at 10.3 and amnt 12 gives x = 10; an amnt
                    // of exactly 1 matches neither branch and moves normally.
                    if (amnt > 1f) {
                        if (currentShape.transform.position.x > xBorder) {
                            Vector3 rectifyPos = currentShape.transform.position;
                            rectifyPos.x = xBorder;
                            currentShape.transform.position = rectifyPos;
                            // Jumps past the move to the shared label so startTouchPos is still
                            // reset.
                            goto setStarTouchForLoop;
                        }
                    } else if (amnt < 1f) {
                        if (currentShape.transform.position.x < -xBorder) {
                            Vector3 rectifyPos = currentShape.transform.position;
                            rectifyPos.x = -xBorder;
                            currentShape.transform.position = rectifyPos;
                            goto setStarTouchForLoop;
                        }
                    }
                    // Shift is proportional to drag: 30 px with rotationMultiplier 1 and a 0.02 s
                    // physics step moves the shape 0.6 units.
                    currentShape.transform.position += Vector3.right * rotationMultiplier * Time.deltaTime * amnt;
                }
            }
        }
        // Reached on every step, playing or not, so drag travel never carries over from an earlier
        // step.
        setStarTouchForLoop:
        startTouchPos = Input.mousePosition;
    }

    /// <summary>
    /// Starts a run: resets score, run coins and UI, rebuilds the saved level, then returns shape,
    /// platform and balls to their start positions.
    /// </summary>
    public void OnGameStart () {
        // Above level 10 the shape's first child is restored to unit scale and the sideways range
        // shrinks to 9.
        if (LevelManager.instance.currentLevel.levelNum > 10) {
            currentShape.transform.GetChild (0).transform.localScale = Vector3.one;
            xBorder = 9f;
        }
        gameStartAudio.Play ();
        coinDisplayGo.SetActive (false);
        coinsCollectedThisRun = 0;
        AnalyticsManager.instance.SendEvent ("Level Started", playerData.lastLevel);
        AdManager.instance.watchAdSaftyNet.SetActive (false);
        MusicManager.instance.SetSettings (false);
        levelStartDisplay.text = "Level " + playerData.lastLevel.ToString ();
        levelStartDisplayAnimator.SetTrigger ("Trigger");
        score = 0;
        scoreGui.text = 0.ToString ();
        isPlaying = true;
        platformScript.Respawn ();
        if (levelCompleted) {
            LevelManager.instance.Createlevel (playerData.lastLevel);
        } else {
            LevelManager.instance.Createlevel (playerData.lastLevel);
        }
        startBtn.gameObject.SetActive (false);
        isPlaying = true;
        ResetPlayersPosition ();
    }

    public void ResetPlayerProgress () {
        // Only the saved key is deleted; the playerData in memory is unchanged and the next
        // SavePlayerData writes it back.
        ES2.Delete ("PlayerData");
    }

    /// <summary>
    /// Leaves one ball in play when any exist, placed at local (0, 1.25, 25).
    /// </summary>
    public void ResetPlayersPosition () {

        Debug.Log ("Reseting Players Position");
        currentShape.transform.localPosition = Vector3.zero;
        platformScript.transform.localPosition = Vector3.up;
        if (ballsList.Count > 0) {
            // Walks backwards down to index 1 so a removal never shifts an element not yet
            // visited; index 0 survives.
            for (int i = ballsList.Count - 1; i >= 1; i--) {
                BallScript script = ballsList[i];
                ballsList.Remove (ballsList[i]);
                Destroy (script.gameObject);
            }
            ballsList[0].transform.localPosition = new Vector3 (0, 1.25f, 25f);
        } else {
            // With no balls, a new one is spawned kinematic with zero velocity; it is not added to
            // ballsList here.
            GameObject ball = Instantiate (ballPrefab);
            ball.transform.localPosition = new Vector3 (0, 1.25f, 25f);
            ball.GetComponent<Rigidbody> ().isKinematic = true;
            ball.GetComponent<Rigidbody> ().velocity = Vector3.zero;
            ball.GetComponent<Rigidbody> ().useGravity = true;
        }
    }
    /// <summary>
    /// Removes and destroys one ball; the run is lost only when this empties the list, e.g. with
    /// three balls the third call triggers Lose.
    /// </summary>
    public void BallLost (BallScript ballScript) {
        ballsList.Remove (ballScript);
        Destroy (ballScript.gameObject);
        if (ballsList.Count <= 0) {
            Lose ();
        }
    }

    public void Lose () {
        StartCoroutine (LoseRoutine ());
    }

    /// <summary>
    /// Destroys every ball object still alive, then replaces the list rather than clearing it.
    /// </summary>
    void ClearBalls () {
        if (ballsList.Count > 0) {
            foreach (BallScript item in ballsList) {
                if (item.gameObject) {
                    Destroy (item.gameObject);
                }
            }
            ballsList = new List<BallScript> ();
        }
    }

    /// <summary>
    /// Shows an ad on every fifth run ending and only past level 5: endings 5, 10, 15 qualify,
    /// while a fifth ending on level 4 is skipped without shifting the count.
    /// </summary>
    void HandleAdAction () {
        actionCounter++;
        if (actionCounter % 5 == 0) {
            if (LevelManager.instance.currentLevel.levelNum > 5) {
                AdManager.instance.ShowAd (1f);
                Debug.Log ("Show Ad");
            }
        }
    }

    /// <summary>
    /// Analytics, the ad count, the summary panel choice and ball cleanup happen at once; the coin
    /// display, safety-net ad button and RunOver trigger wait two seconds.
    /// </summary>
    IEnumerator LoseRoutine () {
        loseAudio.Play ();
        AnalyticsManager.instance.SendEvent ("Level Failed", LevelManager.instance.currentLevel.levelNum);
        HandleAdAction ();
        summery_NextGo.SetActive (false);
        summery_StartGo.SetActive (true);
        levelEndText.text = string.Empty;
        ClearBalls ();
        isPlaying = false;
        platformScript.Lose ();
        yield return new WaitForSeconds (2f);
        coinDisplayGo.SetActive (true);
        AdManager.instance.watchAdSaftyNet.SetActive (true);
        isPlaying = false;
        CallUI ("RunOver");
        Debug.Log ("Lose Called");
    }
    /// <summary>
    /// Ends a run successfully unless too few blocks were broken, in which case it hands over to
    /// Lose.
    /// </summary>
    public void LevelComplete () {
        ActivateSaftynet (false);
        // Both values are fractions of totalBlocks: needing 40 of 50 gives 0.8, and 38 destroyed
        // gives 0.76, so the run is lost; an equal fraction counts as complete.
        float levelNeeded = (float) LevelManager.instance.currentLevel.blocksNeeded / LevelManager.instance.currentLevel.totalBlocks;
        float blocksDestroyed = (float) LevelManager.instance.blocksDestroyed / LevelManager.instance.currentLevel.totalBlocks;
        if (levelNeeded > blocksDestroyed) {
            Debug.Log ("Lost Due to Not enough Blocks Broken");
            Lose ();
            return;
        }
        coinDisplayGo.SetActive (true);
        // Run coins are banked only here, so a lost run keeps none of them.
        AwardCurrency (coinsCollectedThisRun);
        AdManager.instance.watchAdSaftyNet.SetActive (true);
        HandleAdAction ();
        summery_NextGo.SetActive (true);
        summery_StartGo.SetActive (false);
        levelEndText.text = "Level " + LevelManager.instance.currentLevel.levelNum + " Complete";
        Debug.Log ("LevelComplete Called");
        levelCompleted = true;
        uiAnim.SetTrigger ("RunOver");
        // Progress moves to the next level and is saved together with the new currency balance.
        playerData.lastLevel = LevelManager.instance.currentLevel.levelNum + 1;
        SavePlayerData ();
        isPlaying = false;
    }
    public void Restart () {
        SceneManager.LoadScene (0);
    }

    public void AwardScore (int amount) {
        score += amount;
        scoreGui.text = score.ToString ();
    }
    /// <summary>
    /// Adds to the run total only, 10 per call by default; playerData.currency changes when
    /// LevelComplete banks it.
    /// </summary>
    public void CurrencyCollected (int amount = 10) {
        coinsCollectedThisRun += amount;
        coinCollectSound.Play ();
    }

    /// <summary>
    /// Changes the in-memory balance and label without saving; LevelComplete saves right after
    /// calling it.
    /// </summary>
    public void AwardCurrency (int amount, bool playSound = false) {
        playerData.currency += amount;
        PlayerPrefs.SetInt ("currency", coins);
        currencyText.text = playerData.currency.ToString ();
    }

    /// <summary>
    /// Lowers the in-memory balance and label; nothing is saved here.
    /// </summary>
    public void SubtractCurrency (int amount) {
        playerData.currency -= amount;
        PlayerPrefs.SetInt ("currency", coins);
        currencyText.text = playerData.currency.ToString ();
    }

    public void AwardCurrencyInApp (int amount) {
        playerData.currency += amount;
        PlayerPrefs.SetInt ("currency", coins);
        currencyText.text = playerData.currency.ToString ();
    }

    public void SpawnBalls () {
        // Integer Random.Range excludes its upper bound, so 2, 3 or 4 balls spawn, each 1.25 up
        // and 2 along z from the platform.
        int amnt = UnityEngine.Random.Range (2, 5);
        for (int i = 0; i < amnt; i++) {
            GameObject bgo = Instantiate (ballPrefab);
            bgo.transform.position = platformScript.transform.position + new Vector3 (0, 1.25f, 2f);
            bgo.GetComponent<Rigidbody> ().useGravity = true;
        }
    }

    /// <summary>
    /// The explosion coroutines run on GameManager, not on the balls, each given 10.
    /// </summary>
    public void SetBallsToExplode () {
        foreach (BallScript ball in ballsList) {
            StartCoroutine (ball.SetExplosionBall (10f));
        }
    }
    public void ActivateSaftynet (bool state = true) {
        saftynet.SetActive (state);
    }

    /// <summary>
    /// Fires a UI animator trigger and clears it 0.2 seconds later, so a trigger not consumed by
    /// then is dropped instead of firing on a later transition.
    /// </summary>
    public void CallUI (string triggerName) {
        uiAnim.SetTrigger (triggerName);
        StartCoroutine (ResetUiTrigger (triggerName));
    }

    IEnumerator ResetUiTrigger (string triggerName) {
        yield return new WaitForSeconds (.2f);
        uiAnim.ResetTrigger (triggerName);
    }

    /// <summary>
    /// Loads the ES2 record if one exists, otherwise starts a new player on level 1 with 75
    /// currency; a new record is not saved until SavePlayerData runs.
    /// </summary>
    public void GetPlayerData () {
        if (ES2.Exists ("PlayerData")) {
            playerData = ES2.Load<PlayerData> ("PlayerData");
        } else {
            //lastLevel, currency
            playerData = new PlayerData (1, 75);
        }
    }
    public void SavePlayerData () {
        ES2.Save<PlayerData> (playerData, "PlayerData");
    }
    public void PlayLevel (string lvlNumString) {
        AdManager.instance.watchAdSaftyNet.SetActive (false);
        coinDisplayGo.SetActive (false);
        coinsCollectedThisRun = 0;
        CallUI ("Play");
        // int.Parse throws on text that is not a whole number, after the UI changes above but
        // before playerData is touched.
        int lvlNum = int.Parse (lvlNumString);
        playerData.lastLevel = lvlNum;
        SavePlayerData ();
        platformScript.Respawn ();
        LevelManager.instance.Createlevel (lvlNum);
        startBtn.gameObject.SetActive (false);
        isPlaying = true;
        ResetPlayersPosition ();
        // Balls left by ResetPlayersPosition get gravity so they start falling.
        foreach (BallScript item in ballsList) {
            item.rb.useGravity = true;
        }
    }
    public void RateUs () {
        Application.OpenURL ("https://play.google.com/store/apps/details?id=com.braleza.brickrise");
    }
}
