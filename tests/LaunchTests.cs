/*
 * Loads the example's scene through Scene, either fresh or with a saved PlayerData, and checks
 * what launch shows and sets up: menu texts, balance, current level and its instantiated prefab,
 * and the analytics events recorded. Starting a run is driven by calling GameManager.OnGameStart
 * and then advancing frames with Host, so deferred scene changes have landed before the asserts.
 */
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

// The launch and the start of a run, through the example's scene.
public class LaunchTests {
    [Fact]
    public void LaunchWithoutASaveShowsLevelOneAndTheStartingBalance () {
        Scene.Load ();
        Assert.Equal ("Level 1", Scene.Text ("MenuLevelText"));
        Assert.Equal ("75", Scene.Text ("CurrencyText"));
        Assert.Equal (1, LevelManager.instance.currentLevel.levelNum);
        Assert.Equal ("Level1(Clone)", LevelManager.instance.currentLevel.levelGo.name);
        Assert.Contains (("Game Launched", (object) 1), Analytics.sent);
    }

    [Fact]
    public void LaunchLoadsTheSavedLevelAndBalanceAndCountsRoundThePrefabs () {
        // Saved level 3 is expected to build from the Level1 prefab rather than a Level3 one, so
        // level numbers wrap onto the available prefabs.
        Scene.Load (new PlayerData (3, 200));
        Assert.Equal ("Level 3", Scene.Text ("MenuLevelText"));
        Assert.Equal ("200", Scene.Text ("CurrencyText"));
        Assert.Equal (3, LevelManager.instance.currentLevel.levelNum);
        Assert.Equal ("Level1(Clone)", LevelManager.instance.currentLevel.levelGo.name);
    }

    [Fact]
    public void StartingARunResetsTheScoreRebuildsTheLevelAndPlacesOneBall () {
        Scene.Load ();
        GameManager.instance.AwardScore (125);
        // Kept so the check below can see that the launch level was destroyed; Unity's overloaded
        // == reports a destroyed object as null.
        GameObject launchedLevel = LevelManager.instance.currentLevel.levelGo;
        // Activated first so the run start has to hide it.
        Host.Find ("WatchAdButton").SetActive (true);

        GameManager.instance.OnGameStart ();
        Host.Frames (1);
        Assert.Equal ("0", Scene.Text ("ScoreText"));
        Assert.Equal ("Level 1", Scene.Text ("LevelStartText"));
        Assert.True (launchedLevel == null);
        Assert.True (LevelManager.instance.currentLevel.levelGo);
        BallScript ball = Assert.Single (GameManager.instance.ballsList);
        Assert.Equal (new Vector3 (0, 1.25f, 25f), ball.transform.position);
        Assert.Contains (("Level Started", (object) 1), Analytics.sent);
        Assert.False (Host.Find ("WatchAdButton").activeSelf);
        Assert.False (Host.Find ("SettingsPanel").GetComponent<Animator> ().GetBool ("State"));
        Assert.True (GameManager.instance.isPlaying);
    }

    /// <summary>
    /// Level 10 keeps the 1.5 shape scale and a border of 10, while level 11 drops them to 1 and 9.
    /// </summary>
    [Theory]
    [InlineData (10, 1.5f, 10f)]
    [InlineData (11, 1f, 9f)]
    public void PastLevelTenTheShapeGraphicsGoToUnitScaleAndTheBorderToNine (int level, float scaleX, float border) {
        Scene.Load (new PlayerData (level, 75));
        GameManager.instance.OnGameStart ();
        Assert.Equal (scaleX, Host.Find ("ShapeGraphics").transform.localScale.x);
        Assert.Equal (border, Scene.Field<float> (GameManager.instance, "xBorder"));
    }
}
