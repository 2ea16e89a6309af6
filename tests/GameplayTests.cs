/*
 * Drives the example's level through the host and checks the outcome. Each test starts a run with
 * Scene.StartRun, which hands back the ball, then feeds drags, contacts and elapsed time. It reads
 * the result back through the managers' singletons, objects found by name, UI texts and private
 * fields. Time passes only through Host.Frames and Scene.Seconds, so timed effects are checked
 * once just before and once just after their deadline.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

// Steering, paddle and ball, blocks, power-ups, explosions, coins and walls, bumpers,
// losing and finishing, through the example's scene.
public class GameplayTests {
    /// <summary>
    /// Shortcuts to the singletons most assertions read; they are looked up on each use, so they
    /// follow the run the test just started.
    /// </summary>
    static GameManager gm => GameManager.instance;
    static int Broken => LevelManager.instance.blocksDestroyed;

    /// <summary>
    /// A mouse drag: the button goes down at from for one frame, the pointer then moves in frames
    /// equal steps of one frame each, and a last frame runs after the release; from y 100 to 600 in
    /// 10 frames moves 50 pixels a frame.
    /// </summary>
    static void Drag (Vector3 from, Vector3 to, int frames = 1) {
        Host.MousePosition (from);
        Host.Key (KeyCode.Mouse0, true);
        Host.Frames (1);
        for (int i = 1; i <= frames; i++) {
            Host.MousePosition (from + (to - from) * i / frames);
            Host.Frames (1);
        }
        Host.Key (KeyCode.Mouse0, false);
        Host.Frames (1);
    }

    [Fact]
    public void SteeringMovesTheShapeForwardEachFrameAndSidewaysWithADrag () {
        Scene.StartRun ();
        Transform shape = Host.Find ("Shape").transform;
        float z = shape.position.z;
        Host.Frames (3);
        // Three frames move the shape three units forward, one unit a frame, compared to four
        // decimal places.
        Assert.Equal (z + 3f, shape.position.z, 4);
        Drag (new Vector3 (100, 100, 0), new Vector3 (150, 100, 0));
        // A 50-pixel drag to the right moves the shape one unit on x.
        Assert.Equal (1f, shape.position.x, 4);
    }

    [Theory]
    [InlineData (12f, 50f, 10f)]
    [InlineData (-12f, 0f, -10f)]
    public void SteeringPastTheBorderSetsTheShapeBackOnIt (float x, float drag, float border) {
        Scene.StartRun ();
        Transform shape = Host.Find ("Shape").transform;
        shape.position = new Vector3 (x, 0, 0);
        Drag (new Vector3 (100, 100, 0), new Vector3 (100 + drag, 100, 0));
        Assert.Equal (border, shape.position.x);
    }

    [Fact]
    public void DraggingUpMovesThePaddleOnZUpToItsForwardLimit () {
        Scene.StartRun ();
        Transform paddle = Host.Find ("Paddle").transform;
        Drag (new Vector3 (100, 100, 0), new Vector3 (100, 150, 0));
        // At the rate of the first drag, 50 pixels give one unit; the second drag of 500 pixels
        // would give 10 units but stops between 3 and 4, the paddle's forward limit.
        Assert.Equal (1f, paddle.localPosition.z, 4);
        Drag (new Vector3 (100, 100, 0), new Vector3 (100, 600, 0), 10);
        Assert.InRange (paddle.localPosition.z, 3f, 4f);
    }

    [Fact]
    public void ThePaddleBouncesTheBallAndTheBallIsHeldToItsMaxSpeed () {
        GameObject ball = Scene.StartRun ();
        GameObject paddle = Host.Find ("Paddle");
        Rigidbody rb = ball.GetComponent<Rigidbody> ();
        Assert.True (rb.isKinematic);
        // Worked out before the hit: the ball's offset from the paddle divided by 4, plus one unit
        // forward; a ball 2 units ahead of the paddle on z gets (0, 0, 1.5).
        Vector3 expected = (ball.transform.position - paddle.transform.position) / 4 + Vector3.forward;
        Host.Collide (paddle, ball);
        Assert.False (rb.isKinematic);
        Assert.Equal (expected, rb.velocity);

        // A speed of 30 straight ahead comes back as 10 after one frame, with the direction kept.
        rb.velocity = new Vector3 (0, 0, 30);
        Host.Frames (1);
        Assert.Equal (new Vector3 (0, 0, 10), rb.velocity);
    }

    [Fact]
    public void ABallBreaksARegularBlockOnceFor125 () {
        GameObject ball = Scene.StartRun ();
        GameObject block = Host.Find ("Block1");
        Assert.True (Host.Collide (block, ball));
        Assert.Equal ("125", Scene.Text ("ScoreText"));
        Assert.Equal (1, Broken);
        // The block is still there until the next frame, yet a second hit is refused and the count
        // stays at 1, so a block breaks only once.
        Assert.False (Host.Collide (block, ball));
        Host.Frames (1);
        Assert.True (block == null);
        Assert.Equal (1, Broken);
        Assert.True (Host.Find ("Block1Particles").GetComponent<ParticleSystem> ().isPlaying);
    }

    [Fact]
    public void AnExplodingBlockLeavesItsExplosionDetachedForTwoSeconds () {
        GameObject ball = Scene.StartRun ();
        GameObject block = Host.Find ("ExplodingBlock");
        // Read before the hit, since the block is destroyed in the next frame.
        Vector3 at = block.transform.position;
        Host.Collide (block, ball);
        Host.Frames (1);
        GameObject explosion = Host.Find ("ExplodingBlockExplosion");
        Assert.True (block == null);
        Assert.True (explosion.activeSelf);
        // The explosion is detached from the block, so it outlives it, stays where the block was
        // and is gone after two seconds.
        Assert.Null (explosion.transform.parent);
        Assert.Equal (at, explosion.transform.position);
        Scene.Seconds (2f);
        Assert.True (explosion == null);
    }

    [Theory]
    [InlineData ("Block2")]
    [InlineData ("Steel")]
    [InlineData ("PowerupBlock")]
    public void ThePlayerTouchingABlockLosesTheRun (string block) {
        Scene.StartRun ();
        // Each of these blocks ends the run when the paddle touches it, and "Level Failed" is sent
        // with the value 1.
        Host.Collide (Host.Find (block), Host.Find ("Paddle"));
        Assert.False (gm.isPlaying);
        Assert.Contains (("Level Failed", (object) 1), Analytics.sent);
    }

    [Fact]
    public void GlassBreaksAndTheIndestructibleBlockIgnoresTheBall () {
        GameObject ball = Scene.StartRun ();
        GameObject glass = Host.Find ("Glass"), steel = Host.Find ("Steel");
        Host.Collide (glass, ball);
        Host.Collide (steel, ball);
        Host.Frames (1);
        Assert.True (glass == null);
        Assert.True (Host.Find ("GlassParticles").GetComponent<ParticleSystem> ().isPlaying);
        // The implicit bool of Object: steel is still alive and the run goes on.
        Assert.True (steel);
        Assert.True (gm.isPlaying);
    }

    [Fact]
    public void APowerupBlockLeavesAPowerupOfItsOwnTypeUnderTheLevel () {
        GameObject ball = Scene.StartRun ();
        GameObject block = Host.Find ("PowerupBlock");
        Host.Collide (block, ball);
        GameObject powerup = Host.Find ("Powerup(Clone)");
        Assert.Equal (PowerupSettings.PowerupType.ExtraBall, powerup.GetComponent<Powerup> ().currentPowerup.type);
        Assert.True (Host.Find ("ExtraBallGraphics").activeSelf);
        Assert.Same (LevelManager.instance.currentLevel.levelGo.transform, powerup.transform.parent);
        Assert.Equal (block.transform.position, powerup.transform.position);
        Assert.Equal ("125", Scene.Text ("ScoreText"));
        Assert.Equal (1, Broken);
        // The template that drops are copied from keeps its Shooter type; only the dropped copy
        // was changed.
        Assert.Equal (PowerupSettings.PowerupType.Shooter, gm.powerupGo.GetComponent<Powerup> ().currentPowerup.type);
    }

    /// <summary>
    /// Copies the game manager's powerup template and sets the type on the copy alone.
    /// </summary>
    static GameObject Powerup (PowerupSettings.PowerupType type) {
        GameObject powerup = Object.Instantiate (gm.powerupGo);
        powerup.GetComponent<Powerup> ().currentPowerup.type = type;
        return powerup;
    }

    [Fact]
    public void OnlyThePlayerCollectsAPowerup () {
        GameObject ball = Scene.StartRun ();
        GameObject powerup = Powerup (PowerupSettings.PowerupType.SaftyNet);
        Host.Trigger (powerup, ball);
        Host.Frames (1);
        // A ball touching the powerup neither collects it nor starts the safety net; only the
        // paddle does.
        Assert.True (powerup);
        Assert.False (Host.Find ("SafetyNet").activeSelf);
        Host.Trigger (powerup, Host.Find ("Paddle"));
        Host.Frames (1);
        Assert.True (powerup == null);
        Assert.True (Host.Find ("SafetyNet").activeSelf);
    }

    [Fact]
    public void TheShooterFiresFromEachGunInTurnForEightSeconds () {
        Scene.StartRun ();
        Host.Trigger (Powerup (PowerupSettings.PowerupType.Shooter), Host.Find ("Paddle"));
        Host.Frames (1);
        // The first shot leaves from x -1 and the one a second later from x 1, so the guns take
        // turns.
        Assert.Equal (-1f, Host.Find ("Projectile(Clone)").transform.position.x);
        Scene.Seconds (1f);
        Assert.Equal (1f, Host.Find ("Projectile(Clone)").transform.position.x);
        Scene.Seconds (6.5f);
        GameObject last = Host.Find ("Projectile(Clone)");
        Scene.Seconds (2f);
        // After 9.5 seconds in all, no new projectile has appeared, so timed fire has stopped;
        // pressing S still fires one.
        Assert.Same (last, Host.Find ("Projectile(Clone)"));

        Host.Press (KeyCode.S);
        Host.Frames (1);
        Assert.NotSame (last, Host.Find ("Projectile(Clone)"));
    }

    [Fact]
    public void ExtraBallAddsTwoToFourBallsAndExplosionBallLastsTenSeconds () {
        GameObject ball = Scene.StartRun ();
        Host.Trigger (Powerup (PowerupSettings.PowerupType.ExtraBall), Host.Find ("Paddle"));
        Host.Frames (1);
        // Counted with the starting ball, 3 to 5 balls means two to four were added.
        Assert.InRange (gm.ballsList.Count, 3, 5);

        Host.Trigger (Powerup (PowerupSettings.PowerupType.ExplosionBall), Host.Find ("Paddle"));
        Assert.All (gm.ballsList, b => Assert.True (b.isExplosive));
        // The effect is still on at 9.9 seconds and off for every ball at 10.1.
        Scene.Seconds (9.9f);
        Assert.True (ball.GetComponent<BallScript> ().isExplosive);
        Scene.Seconds (0.2f);
        Assert.All (gm.ballsList, b => Assert.False (b.isExplosive));
    }

    [Fact]
    public void AnExplosiveBallsExplosionBreaksDestroyableBlocksAfterAFifthOfASecond () {
        GameObject ball = Scene.StartRun ();
        // Starts the explosive state straight from the ball's coroutine, without a powerup.
        StartExplosive (ball);
        var point = new Vector3 (-2, 1, 39.5f);
        // The contact point is given, so the explosion must appear exactly there and unparented.
        Host.Collide (Host.Find ("Block1"), ball, point);
        GameObject explosion = Host.Find ("Explosion(Clone)");
        Assert.Equal (point, explosion.transform.position);
        Assert.Null (explosion.transform.parent);

        Host.Trigger (explosion, Host.Find ("Block2"));
        Host.Trigger (explosion, Host.Find ("ExplodingBlock"));
        // The exploding block is destroyed by the test before the delay ends, so only Block2 may
        // count: still 1 broken at 0.18 seconds, 2 by 0.32.
        Object.Destroy (Host.Find ("ExplodingBlock"));
        Scene.Seconds (0.18f);
        Assert.Equal (1, Broken);
        Scene.Seconds (0.14f);
        Assert.Equal (2, Broken);
        Assert.True (Host.Find ("Block2") == null);
    }
    static void StartExplosive (GameObject ball) {
        BallScript script = ball.GetComponent<BallScript> ();
        script.StartCoroutine (script.SetExplosionBall (10f));
    }

    [Fact]
    public void ACoinGoesToTheRunsTallyAndWallHitsScoreAndPayOnCoinWalls () {
        GameObject ball = Scene.StartRun ();
        GameObject coin = Host.Find ("Coin");
        Host.Trigger (ball, coin);
        Host.Frames (1);
        Assert.True (coin == null);
        // The coin adds 10 to the run's own tally, read from the game manager's private field.
        Assert.Equal (10, Scene.Field<int> (gm, "coinsCollectedThisRun"));
        Assert.Equal ("75", Scene.Text ("CurrencyText"));

        RandomBorders left = Host.Find ("LeftWall").GetComponent<RandomBorders> (), right = Host.Find ("RightWall").GetComponent<RandomBorders> ();
        // Sets each wall's private serialized flag, so one wall pays coins and the other does not.
        Host.Set (left, "containsCoins", false);
        Host.Set (right, "containsCoins", true);
        Host.Collide (left.gameObject, ball);
        // Each wall hit scores 50; the coin wall pays 10 coins on its first hit only (10, then 20,
        // then still 20).
        Assert.Equal ("50", Scene.Text ("ScoreText"));
        Assert.Equal (10, Scene.Field<int> (gm, "coinsCollectedThisRun"));
        Host.Collide (right.gameObject, ball);
        Assert.Equal ("100", Scene.Text ("ScoreText"));
        Assert.Equal (20, Scene.Field<int> (gm, "coinsCollectedThisRun"));
        Host.Collide (right.gameObject, ball);
        Assert.Equal ("150", Scene.Text ("ScoreText"));
        Assert.Equal (20, Scene.Field<int> (gm, "coinsCollectedThisRun"));
        Vector3 size = Host.Find ("LeftWallGraphics").transform.localScale;
        // The wall's graphics have been scaled to between 0.8 and 1.4 on x and y.
        Assert.InRange (size.x, 0.8f, 1.4f);
        Assert.InRange (size.y, 0.8f, 1.4f);
    }

    [Fact]
    public void TheBumperSwaysOnZBouncesBallsAwayAndFlashesGreen () {
        GameObject ball = Scene.StartRun ();
        GameObject bumper = Host.Find ("Bumper");
        // Records the bumper's z over 200 frames, one sample after each frame.
        float[] z = Enumerable.Range (0, 200).Select (_ => { Host.Frames (1); return bumper.transform.position.z; }).ToArray ();
        Assert.InRange (z.Min (), 69f, 70f);
        Assert.InRange (z.Max (), 70f, 71f);
        // The bumper sways around z 70, with low points between 69 and 70, high points between 70
        // and 71, and more than 1.5 units between them.
        Assert.True (z.Max () - z.Min () > 1.5f);

        Material material = bumper.GetComponent<MeshRenderer> ().material;
        float green = material.color.g;
        // Taken before the hit: the ball's new velocity must be exactly its offset from the
        // bumper.
        Vector3 away = ball.transform.position - bumper.transform.position;
        Host.Collide (bumper, ball);
        Assert.Equal (away, ball.GetComponent<Rigidbody> ().velocity);
        Scene.Seconds (0.24f);
        // Green has risen by more than 0.4 within 0.24 seconds and is back at its first value, to
        // three decimals, by 0.54.
        Assert.True (material.color.g > green + 0.4f);
        Scene.Seconds (0.3f);
        Assert.Equal (green, material.color.g, 3);
    }

    [Fact]
    public void TheObstacleSwaysOnX () {
        Scene.StartRun ();
        Transform mover = Host.Find ("Mover").transform;
        // Over 400 frames, the obstacle's x reaches peaks between 0.9 and 1 units on each side of
        // 0.
        float[] x = Enumerable.Range (0, 400).Select (_ => { Host.Frames (1); return mover.position.x; }).ToArray ();
        Assert.InRange (x.Min (), -1f, -0.9f);
        Assert.InRange (x.Max (), 0.9f, 1f);
    }

    [Fact]
    public void LosingTheLastBallLosesTheRunAndShowsTheSummaryTwoSecondsLater () {
        GameObject ball = Scene.StartRun ();
        // A second ball from the prefab; losing the first one must then leave exactly one ball in
        // the list and the run still going.
        GameObject second = Object.Instantiate (Scene.Field<GameObject> (gm, "ballPrefab"));
        Host.Frames (1);
        GameObject border = Host.Find ("BottomBorder");
        Host.Trigger (ball, border);
        Assert.True (gm.isPlaying);
        Assert.Single (gm.ballsList);

        Host.Trigger (second, border);
        Assert.False (gm.isPlaying);
        Assert.Contains (("Level Failed", (object) 1), Analytics.sent);
        // The summary, coin display and ad button show between 1.9 and 2.1 seconds after the run
        // is lost.
        Scene.Seconds (1.9f);
        Assert.False (Host.Find ("CoinDisplay").activeSelf);
        Scene.Seconds (0.2f);
        Assert.True (Host.Find ("SummaryStart").activeSelf);
        Assert.True (Host.Find ("CoinDisplay").activeSelf);
        Assert.True (Host.Find ("WatchAdButton").activeSelf);
    }

    [Fact]
    public void FinishingWithEnoughBlocksWinsAndBanksTheRunsCoinsOnce () {
        GameObject ball = Scene.StartRun ();
        // This level counts five blocks and one coin.
        Assert.Equal (5, LevelManager.instance.currentLevel.totalBlocks);
        Assert.Equal (1, LevelManager.instance.currentLevel.coinsInLevel);
        Host.Collide (Host.Find ("Block1"), ball);
        Host.Collide (Host.Find ("Block2"), ball);
        Host.Trigger (ball, Host.Find ("Coin"));
        GameObject finish = Host.Find ("FinishLine");
        Host.Trigger (ball, finish);
        // 85 is the 75 shown during a run plus the run's 10 coins, banked on the win.
        Assert.Equal ("85", Scene.Text ("CurrencyText"));
        Assert.Equal ("Level 1 Complete", Scene.Text ("LevelEndText"));
        Assert.Equal (2, ES2.Load<PlayerData> ("PlayerData").lastLevel);
        // The private counter shows the win was handled once.
        Assert.Equal (1, Scene.Field<int> (gm, "actionCounter"));
        Scene.Seconds (1.1f);
        // After 1.1 seconds the ball rests 1.25 units above the finish line, within 0.01.
        Assert.InRange ((finish.transform.position + Vector3.up * 1.25f - ball.transform.position).magnitude, 0f, 0.01f);
    }

    [Fact]
    public void FinishingWithTooFewBlocksLosesTheRun () {
        GameObject ball = Scene.StartRun ();
        // One of five blocks is too few: the run is lost, no end text is shown and the run's coins
        // are not banked.
        Host.Collide (Host.Find ("Block1"), ball);
        Host.Trigger (ball, Host.Find ("FinishLine"));
        Assert.False (gm.isPlaying);
        Assert.Equal ("", Scene.Text ("LevelEndText"));
        Assert.Equal ("75", Scene.Text ("CurrencyText"));
        Assert.Contains (("Level Failed", (object) 1), Analytics.sent);
    }
}
