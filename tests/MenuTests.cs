/*
 * Each test rebuilds the scene with Scene.Load or Scene.StartRun, which also deletes the save
 * folder, then drives GameManager, MusicManager, ShopManager or AnalyticsManager and checks UI
 * text, saves, prefs, mixer values, materials and recorded events. Time-based behaviour is
 * advanced in frames, with Scene.Seconds turning seconds into a frame count through
 * Time.deltaTime.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using Xunit;

// Ads, level select and restart, player data, skins, music and settings, analytics,
// the camera, bullets and rating, through the example's scene.
public class MenuTests {
    /// <summary>
    /// Read afresh on each use, so after Restart it names the reloaded scene's manager, which the
    /// restart test depends on.
    /// </summary>
    static GameManager gm => GameManager.instance;

    /// <summary>
    /// Level 6 shows one ad, level 5 shows none, and level 6 with ads removed shows none.
    /// </summary>
    [Theory]
    [InlineData (6, false, 1)]
    [InlineData (5, false, 0)]
    [InlineData (6, true, 0)]
    public void EveryFifthResultAboveLevelFiveShowsAnAdASecondLaterUnlessAdsAreRemoved (int level, bool removeAds, int ads) {
        Scene.StartRun (new PlayerData (level, 75));
        if (removeAds) {
            gm.RemoveAds ();
            // RemoveAds writes showAds straight into the save, not only into memory.
            Assert.False (ES2.Load<PlayerData> ("PlayerData").showAds);
        }
        // Four losses, a two-second pause, then the fifth loss; the ad must be absent 0.9 s after
        // it and present by 1.1 s.
        for (int i = 0; i < 4; i++) gm.Lose ();
        Scene.Seconds (2f);
        gm.Lose ();
        Scene.Seconds (0.9f);
        Assert.Equal (0, Advertisement.shown);
        Scene.Seconds (0.2f);
        Assert.Equal (ads, Advertisement.shown);
    }

    [Fact]
    public void PlayLevelSavesBuildsAndStartsTheLevelAndRejectsText () {
        Scene.Load ();
        gm.CurrencyCollected ();
        gm.PlayLevel ("2");
        // One collected coin is cleared when PlayLevel starts the new level.
        Assert.Equal (0, Scene.Field<int> (gm, "coinsCollectedThisRun"));
        Assert.Equal (2, ES2.Load<PlayerData> ("PlayerData").lastLevel);
        Assert.Equal ("Level2(Clone)", LevelManager.instance.currentLevel.levelGo.name);
        Assert.True (gm.isPlaying);
        // A level given as words cannot be parsed as a number and throws FormatException.
        Assert.Throws<FormatException> (() => gm.PlayLevel ("two"));
    }

    [Fact]
    public void RestartLoadsSceneZeroAgainWithItsNewGameManagerAsTheInstance () {
        Scene.Load ();
        GameManager first = gm;
        first.Restart ();
        // Restart reloads scene 0, destroying the old manager, which then compares equal to null.
        Assert.True (first == null);
        Assert.NotSame (first, gm);
        Assert.Same (Host.Find ("GameManager"), gm.gameObject);
    }

    [Fact]
    public void TheSKeySavesWhatTheNextStartLoadsAndResetDeletesIt () {
        Scene.Load ();
        gm.AwardCurrency (25);
        // S saves the 75 + 25 balance, so after Restart the launch reads back 100.
        Host.Press (KeyCode.S);
        Host.Frames (1);
        gm.Restart ();
        Host.Frames (1);
        Assert.Equal ("100", Scene.Text ("CurrencyText"));
        gm.ResetPlayerProgress ();
        Assert.False (ES2.Exists ("PlayerData"));
    }

    [Fact]
    public void CurrencyChangesShowInTheBalance () {
        Scene.Load ();
        gm.AwardCurrency (10);
        Assert.Equal ("85", Scene.Text ("CurrencyText"));
        gm.SubtractCurrency (20);
        Assert.Equal ("65", Scene.Text ("CurrencyText"));
        gm.AwardCurrencyInApp (100);
        Assert.Equal ("165", Scene.Text ("CurrencyText"));
        Assert.Equal (165, gm.playerData.currency);
    }

    [Fact]
    public void SelectedSkinsGiveTheBallTrailAndPlatformTheShopItemsMaterials () {
        // Items 1 and 3 are owned but platform item 2 is not, yet it is still applied; ownership
        // only sets each item's isOwned flag.
        var data = new PlayerData (1, 75) { selectedBall = 1, selectedPlatform = 2, selectedTrail = 3 };
        data.ownedItems.AddRange (new[] { 1, 3 });
        GameObject ball = Scene.StartRun (data);
        ShopManager shop = ShopManager.instance;
        // The renderer is expected to hold the shop item's material object itself.
        Assert.Same (shop.GetItemByID (1).saleMat, Host.Find ("BallGraphic").GetComponent<MeshRenderer> ().material);
        Assert.Same (shop.GetItemByID (3).saleMat, ball.GetComponent<TrailRenderer> ().material);
        // The paddle keeps its base material in slot 0 and takes the skin in slot 1.
        Material[] platform = Host.Find ("Paddle").GetComponent<MeshRenderer> ().materials;
        Assert.Equal ("PlatformBase", platform[0].name);
        Assert.Same (shop.GetItemByID (2).saleMat, platform[1]);
        // Called again, it is expected to also paint the ball's own renderer and the Trail object.
        gm.SetupPlayerMats ();
        Assert.Same (shop.GetItemByID (1).saleMat, ball.GetComponent<MeshRenderer> ().material);
        Assert.Same (shop.GetItemByID (3).saleMat, Host.Find ("Trail").GetComponent<TrailRenderer> ().material);
        Assert.True (shop.GetItemByID (1).isOwned);
        Assert.False (shop.GetItemByID (2).isOwned);
        Assert.True (shop.GetItemByID (3).isOwned);
    }

    [Fact]
    public void SkinIdZeroKeepsThePrefabsMaterials () {
        GameObject ball = Scene.StartRun ();
        MeshRenderer prefabGraphic = Scene.Field<MeshRenderer> (gm, "ballMr");
        Assert.Same (prefabGraphic.sharedMaterial, Host.Find ("BallGraphic").GetComponent<MeshRenderer> ().sharedMaterial);
        Assert.Equal ("PlatformSkin", Host.Find ("Paddle").GetComponent<MeshRenderer> ().materials[1].name);
    }

    static AudioSource Source (string name) => Host.Find (name).GetComponent<AudioSource> ();

    [Fact]
    public void MusicPlaysAnOpeningThenItsLoopThenFadesOutIntoTheNextTrack () {
        // Seeding before the load fixes which tracks are picked at random.
        UnityEngine.Random.InitState (MusicSeed);
        Scene.Load ();
        AudioSource opening = Source ("Track1Opening"), loop = Source ("Track1Loop");
        Assert.True (opening.isPlaying);
        Assert.False (Source ("Track2Opening").isPlaying);
        // The loop must still be silent at 2.4 s and playing by 2.6 s.
        Scene.Seconds (3f - 0.5f - 0.1f);
        Assert.False (loop.isPlaying);
        Scene.Seconds (0.2f);
        Assert.True (loop.isPlaying);
        // The 5000-frame bound makes a fade that never reaches zero fail instead of hanging.
        for (int i = 0; i < 5000 && loop.volume > 0f; i++) Host.Frames (1);
        Assert.Equal (0f, loop.volume);
        // One more frame after the fade mutes both track-1 sources and starts the next track's
        // opening.
        Host.Frames (1);
        Assert.True (opening.mute && loop.mute);
        Assert.True (Source ("Track2Opening").isPlaying);
    }
    // A seed under which the first pick is track 1 and the pick after its fade is track 2.
    const int MusicSeed = 7;

    /// <summary>
    /// The name doubles as the icon-object prefix, the PlayerPrefs key and the mixer parameter.
    /// </summary>
    [Theory]
    [InlineData ("Music")]
    [InlineData ("Sfx")]
    public void ToggleSwitchesTheIconsThePrefAndTheMixer (string name) {
        Scene.Load ();
        MusicManager music = MusicManager.instance;
        AudioMixer mixer = Scene.Field<AudioMixer> (music, "masterMixer");
        Action toggle = name == "Music" ? music.ToggleMusic : music.ToggleSfx;
        // The first toggle turns the channel off: off icon shown, pref 1, mixer at −80.
        toggle ();
        Assert.True (Host.Find (name + "OffIcon").activeSelf);
        Assert.False (Host.Find (name + "OnIcon").activeSelf);
        Assert.Equal (1, PlayerPrefs.GetInt (name));
        Assert.True (mixer.GetFloat (name, out float level) && level == -80f);
        // Toggling back restores the on icon, pref 0 and mixer 0.
        toggle ();
        Assert.True (Host.Find (name + "OnIcon").activeSelf);
        Assert.Equal (0, PlayerPrefs.GetInt (name));
        Assert.True (mixer.GetFloat (name, out level) && level == 0f);

        // With the pref already set to 1, the reloaded MusicManager is expected to come up muted.
        PlayerPrefs.SetInt (name, 1);
        gm.Restart ();
        Host.Frames (1);
        Assert.True (Host.Find (name + "OffIcon").activeSelf);
        Assert.True (Scene.Field<AudioMixer> (MusicManager.instance, "masterMixer").GetFloat (name, out level) && level == -80f);
    }

    [Fact]
    public void SettingsToggleAndSetDriveTheSettingsAnimators () {
        Scene.Load ();
        Animator panel = Host.Find ("SettingsPanel").GetComponent<Animator> (), button = Host.Find ("SettingsButton").GetComponent<Animator> ();
        // Toggle flips the State bool on both animators; SetSettings sets it to the given value.
        MusicManager.instance.ToggleSettings ();
        Assert.True (panel.GetBool ("State") && button.GetBool ("State"));
        MusicManager.instance.ToggleSettings ();
        Assert.False (panel.GetBool ("State"));
        MusicManager.instance.SetSettings (true);
        Assert.True (panel.GetBool ("State") && button.GetBool ("State"));
    }

    [Fact]
    public void SendEventSendsTheValueAndACustomEventKeyedByItsName () {
        Scene.Load ();
        // The value is recorded both as a (name, value) pair and as a custom event whose data
        // dictionary uses the name as its key.
        AnalyticsManager.instance.SendEvent ("coins", 10);
        Assert.Equal (("coins", (object) 10), Analytics.sent[^1]);
        Assert.Equal ("coins", Analytics.customEvents[^1].name);
        Assert.Equal (10, Analytics.customEvents[^1].data["coins"]);
    }

    [Fact]
    public void TheCameraKeepsItsOffsetOnYAndZWithXAtZero () {
        Scene.StartRun ();
        Transform shape = Host.Find ("Shape").transform, camera = Host.Find ("MainCamera").transform;
        // From shape (5, 2, 30) the camera is expected at (0, 10, 18): +8 on y, −12 on z, x pinned
        // to 0.
        shape.position = new Vector3 (5, 2, 30);
        Host.Frames (1);
        Assert.Equal (new Vector3 (0, 2 + 8, shape.position.z - 12), camera.position);
    }

    [Fact]
    public void TheBulletWallDestroysBulletsAndEmitsOneParticleWhereTheyWere () {
        GameObject ball = Scene.StartRun ();
        GameObject wall = Host.Find ("BulletWall");
        GameObject bullet = UnityEngine.Object.Instantiate (Scene.Field<GameObject> (gm.platformScript, "projectilePrefab"));
        bullet.transform.position = new Vector3 (1, 1, 79);
        ParticleSystem particles = Host.Find ("BulletParticles").GetComponent<ParticleSystem> ();
        // A ball hitting the wall emits nothing and survives; only the bullet is destroyed.
        Host.Collide (wall, ball);
        Assert.Equal (0, particles.particleCount);
        Host.Collide (wall, bullet);
        Host.Frames (1);
        Assert.True (bullet == null);
        Assert.True (ball);
        Assert.Equal (1, particles.particleCount);
        Assert.Equal (new Vector3 (1, 1, 79), particles.transform.position);
    }

    [Fact]
    public void RateUsOpensTheStorePage () {
        Scene.Load ();
        // The OpenURL call is read from console output; the writer is restored in finally so a
        // failing call cannot leave it redirected.
        TextWriter console = Console.Out;
        var output = new StringWriter ();
        Console.SetOut (output);
        try {
            gm.RateUs ();
        } finally {
            Console.SetOut (console);
        }
        Assert.StartsWith ("OpenURL: https://play.google.com/store/apps/details?id=", output.ToString ());
    }
}
