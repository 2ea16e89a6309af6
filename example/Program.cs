/*
 * Runs the game headless. Main registers BuildScene as scene 0 and loads it, then reads standard
 * input one line at a time until it ends. Run turns each line's words into Host calls for frames,
 * input and contacts, or prints an object's state. BuildScene must have run before any command,
 * because Named looks objects up by name in the scene it built. The builder sets the static shader
 * first, since every Mat call reads it, and wires each component by handing Host.Set alternating
 * names and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It builds scene 0 as the game's scene holds it, loads it, and
/// runs frames, input and contacts from commands typed one a line.
/// </summary>
public static class Example {
    static Shader shader;

    /// <summary>
    /// RegisterScene has to come first: the stub LoadScene looks the index up among registered
    /// builders and throws ArgumentException when none is there.
    /// </summary>
    static void Main () {
        Host.RegisterScene (0, BuildScene);
        SceneManager.LoadScene (0);
        string line;
        // Reading stops when ReadLine returns null at the end of input. Splitting drops empty
        // entries, so "frames   10" gives two words, and a blank line gives none and is skipped.
        while ((line = Console.ReadLine ()) != null) {
            string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // A failing command is printed and the loop goes on. For example, "frames" with no
            // count fails on w[1] and prints "frames: IndexOutOfRangeException: ..." followed by
            // the message.
            try {
                Run (words);
            } catch (Exception e) {
                Console.WriteLine ($"{words[0]}: {e.GetType ().Name}: {e.Message}");
            }
        }
    }

    static void Run (string[] w) {
        // Each command reads its arguments from the words that follow it; a missing or unparsable
        // one throws, and Main reports it.
        switch (w[0]) {
            case "frames": Host.Frames (int.Parse (w[1])); break;
            case "click": Click (Named (w[1]), w[2], w.Length > 3 ? w[3] : null); break;
            // Key names are matched without regard to case, so "key space" presses KeyCode.Space.
            case "key": Host.Press (Enum.Parse<KeyCode> (w[1], true)); break;
            // The guarded mouse cases must stay above the plain one. "mouse down 3 4" moves the
            // pointer to (3, 4, 0) and then holds Mouse0, and "mouse up" releases it. Only other
            // forms, such as "mouse 3 4", fall through to a move with no button change.
            case "mouse" when w[1] == "up": Host.Key (KeyCode.Mouse0, false); break;
            case "mouse" when w[1] == "down":
                Host.MousePosition (new Vector3 (float.Parse (w[2]), float.Parse (w[3]), 0));
                Host.Key (KeyCode.Mouse0, true);
                break;
            case "mouse": Host.MousePosition (new Vector3 (float.Parse (w[1]), float.Parse (w[2]), 0)); break;
            case "hit":
            case "enter":
                // Both words name objects. "hit" goes through Host.Collide and "enter" through
                // Host.Trigger; a false result means no contact was delivered.
                bool touched = w[0] == "hit" ? Host.Collide (Named (w[1]), Named (w[2])) : Host.Trigger (Named (w[1]), Named (w[2]));
                if (!touched) Console.WriteLine ($"no contact: {w[1]} or {w[2]} has no enabled collider or is not active");
                break;
            case "show":
                GameObject go = Named (w[1]);
                // GetComponent gives null when the object has no text, and the line then prints
                // only its state and position.
                TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI> ();
                Console.WriteLine ($"{go.name}: {(go.activeInHierarchy ? "active" : "inactive")} at {go.transform.position}" + (text ? $" text \"{text.text}\"" : ""));
                break;
            default: Console.WriteLine ("unknown command: " + w[0]); break;
        }
    }

    /// <summary>
    /// A missing name becomes an ArgumentException, so Main prints, for example, "show:
    /// ArgumentException: no object named X" instead of failing later on a null.
    /// </summary>
    static GameObject Named (string name) => Host.Find (name) ?? throw new ArgumentException ("no object named " + name);

    /// <summary>Calls a public method of a component on the object, as a UI button does.</summary>
    static void Click (GameObject go, string method, string arg) {
        // Components are tried in the order GetComponents returns them. The first public instance
        // method with this name and at most one parameter is called; methods with more parameters
        // are passed over. GetMethod throws AmbiguousMatchException when a type has several public
        // overloads of the name.
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour> ()) {
            MethodInfo m = mb.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public);
            if (m == null || m.GetParameters ().Length > 1) continue;
            ParameterInfo p = m.GetParameters ().FirstOrDefault ();
            // With no argument word, a one-parameter method gets its parameter's declared default.
            // Otherwise the word is converted to the parameter's type, so "click X M 2" passes 2
            // to a method M(int).
            object[] args = p == null ? null : new[] { arg == null ? p.DefaultValue : Convert.ChangeType (arg, p.ParameterType) };
            // DoNotWrapExceptions lets an exception from the called method reach Main as itself,
            // not wrapped in a TargetInvocationException.
            m.Invoke (mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            return;
        }
        throw new ArgumentException ($"{go.name} has no public method {method}");
    }

    /// <summary>
    /// The parent is assigned before localPosition, so at is an offset from the parent; with no
    /// parent it is a world position.
    /// </summary>
    static GameObject Make (string name, Transform parent = null, Vector3 at = default, string tag = "Untagged", bool active = true) {
        var go = new GameObject (name) { tag = tag };
        go.SetActive (active);
        go.transform.parent = parent;
        go.transform.localPosition = at;
        return go;
    }
    /// <summary>
    /// Makes a fresh object named name, whose only added component is T.
    /// </summary>
    static T Add<T> (string name, Transform parent = null) where T : Component, new () => Make (name, parent).AddComponent<T> ();
    /// <summary>
    /// Every call creates a new material, so no two renderers built here share one.
    /// </summary>
    static Material Mat (string name) => new Material (shader) { name = name };
    static T Rendered<T> (GameObject go, string material) where T : Renderer, new () {
        T renderer = go.AddComponent<T> ();
        renderer.material = Mat (material);
        return renderer;
    }
    /// <summary>
    /// With trigger true, contacts with this collider arrive as OnTriggerEnter instead of
    /// OnCollisionEnter.
    /// </summary>
    static void Solid (GameObject go, bool trigger = false) => go.AddComponent<Collider> ().isTrigger = trigger;
    static AudioSource Sound (string name, Transform parent, float length = 1f) {
        AudioSource source = Add<AudioSource> (name, parent);
        // length is the clip's length in seconds, 1 unless given.
        source.clip = Host.MakeAudioClip (name, length);
        return source;
    }
    static GameObject Asset (string name, string tag = "Untagged") => Host.Asset (Make (name, tag: tag));

    /// <summary>Scene 0 as the game's scene holds it: the managers, the player, the UI and the prefab assets.</summary>
    public static void BuildScene () {
        // Must come before any Mat call below, since Mat builds every material from this shader.
        shader = Host.MakeShader ("Standard");

        // Prefab assets.
        GameObject explosion = Asset ("Explosion");
        Solid (explosion, true);
        explosion.AddComponent<Explosion> ();
        Add<ParticleSystem> ("ExplosionParticles", explosion.transform);

        GameObject ball = Asset ("Ball", "Ball");
        ball.AddComponent<Rigidbody> ();
        Solid (ball);
        Rendered<MeshRenderer> (ball, "Ball");
        Rendered<TrailRenderer> (ball, "Trail");
        // This is the ball's graphic child; GameManager below gets this same renderer as ballMr.
        MeshRenderer ballGraphic = Rendered<MeshRenderer> (Make ("BallGraphic", ball.transform), "BallGraphic");
        Host.Set (ball.AddComponent<BallScript> (), "explosionPrefab", explosion, "graphicMr", ballGraphic);

        GameObject powerup = Asset ("Powerup");
        Solid (powerup, true);
        // One settings entry per PowerupType, each with its own inactive graphics child under the
        // powerup. currentPowerup starts with its type at the default and shares the first entry's
        // graphics object.
        var settings = Enum.GetValues<PowerupSettings.PowerupType> ()
            .Select (type => new PowerupSettings { type = type, graphics = Make (type + "Graphics", powerup.transform, active: false) }).ToList ();
        Host.Set (powerup.AddComponent<Powerup> (), "powerupSettings", settings, "currentPowerup", new PowerupSettings { graphics = settings[0].graphics });

        GameObject projectile = Asset ("Projectile", "SineBullet");
        projectile.AddComponent<Rigidbody> ();
        Solid (projectile);

        // Two level prefabs: level 1 needs 2 blocks and holds ExtraBall, level 2 needs 4 and holds
        // Shooter. LevelManager picks levels[(n - 1) % 2], so level 3 reuses Level1 and level 4
        // reuses Level2.
        var levels = new List<GameObject> { BuildLevel (1, 2, PowerupSettings.PowerupType.ExtraBall), BuildLevel (2, 4, PowerupSettings.PowerupType.Shooter) };

        // The player: the shape, its graphics first, and the paddle on it.
        GameObject shape = Make ("Shape");
        Make ("ShapeGraphics", shape.transform).transform.localScale = new Vector3 (1.5f, 1f, 1f);
        // The paddle sits one unit above the shape and carries the Player tag.
        GameObject paddle = Make ("Paddle", shape.transform, Vector3.up, "Player");
        Solid (paddle);
        MeshRenderer platformMr = paddle.AddComponent<MeshRenderer> ();
        platformMr.materials = new[] { Mat ("PlatformBase"), Mat ("PlatformSkin") };
        PlatformScript platform = paddle.AddComponent<PlatformScript> ();
        Host.Set (platform, "ballHitAudio", Sound ("PaddleHitSound", paddle.transform), "projectilePrefab", projectile,
            "gunL", Make ("GunL", paddle.transform, new Vector3 (-1, 0, 0)), "gunR", Make ("GunR", paddle.transform, new Vector3 (1, 0, 0)),
            "loseParticles", Add<ParticleSystem> ("LoseParticles", paddle.transform), "platformAnim", paddle.AddComponent<Animator> (),
            "platformGraphics", Make ("PaddleGraphics", paddle.transform), "loseAnim", Host.MakeAnimationClip ("Lose", 1f));

        // The UI.
        TextMeshProUGUI Text (string name) => Add<TextMeshProUGUI> (name);
        // Kept in a variable because its object also gets the animator passed as
        // levelStartDisplayAnimator.
        TextMeshProUGUI levelStartText = Text ("LevelStartText");
        var audio = Make ("Audio").transform;
        // The safety net, both summary objects and the coin display start inactive. The trail
        // passed as trailObj is its own root object, not the ball prefab's trail.
        Host.Set (Add<GameManager> ("GameManager"), "currentShape", shape, "startBtn", Add<Button> ("StartButton"), "ballPrefab", ball,
            "saftynet", Make ("SafetyNet", active: false), "scoreGui", Text ("ScoreText"), "currencyText", Text ("CurrencyText"),
            "powerupGo", powerup, "platformScript", platform, "uiAnim", Add<Animator> ("UI"), "levelEndText", Text ("LevelEndText"),
            "levelStartDisplay", levelStartText, "mainMenuLevelNumText", Text ("MenuLevelText"),
            "levelStartDisplayAnimator", levelStartText.gameObject.AddComponent<Animator> (),
            "summery_StartGo", Make ("SummaryStart", active: false), "summery_NextGo", Make ("SummaryNext", active: false),
            "coinDisplayGo", Make ("CoinDisplay", active: false), "lpc", Add<LivingParticleController> ("LivingParticles"),
            "coinCollectSound", Sound ("CoinSound", audio), "wallHitAudio", Sound ("WallHitSound", audio),
            "obsHitAudio", Sound ("ObsHitSound", audio), "RedObsHitAudio", Sound ("RedObsHitSound", audio),
            "powerupHitAudio", Sound ("PowerupHitSound", audio), "powerupCollectAudio", Sound ("PowerupCollectSound", audio),
            "gameStartAudio", Sound ("GameStartSound", audio), "loseAudio", Sound ("LoseSound", audio),
            "ballMr", ballGraphic, "platformMr", platformMr, "trailObj", Rendered<TrailRenderer> (Make ("Trail"), "Trail"));

        Host.Set (Add<LevelManager> ("LevelManager"), "levels", levels);
        // Three items, with ids 1 to 3 and materials Skin1 to Skin3; isOwned stays false until
        // SetupItems reads the player's owned ids.
        Host.Set (Add<ShopManager> ("ShopManager"), "items",
            Enumerable.Range (1, 3).Select (id => new ShopItem { id = id, saleMat = Mat ("Skin" + id) }).ToList ());
        // watchAdSaftyNet is public, so it is set directly rather than through Host.Set.
        Add<AdManager> ("AdManager").watchAdSaftyNet = Make ("WatchAdButton", active: false);
        Add<AnalyticsManager> ("AnalyticsManager");

        var music = Make ("MusicManager").transform;
        List<GameObject> Icons (string name) => new List<GameObject> { Make (name, music) };
        // Track 1 has a 3-second opening and a 6-second loop; track 2 has a 2-second opening and a
        // 5-second loop. Each icon list holds one object under the music manager.
        Host.Set (music.gameObject.AddComponent<MusicManager> (),
            "tracks", new List<MusicTrack> {
                new MusicTrack { openingTrack = Sound ("Track1Opening", music, 3f), loop = Sound ("Track1Loop", music, 6f) },
                new MusicTrack { openingTrack = Sound ("Track2Opening", music, 2f), loop = Sound ("Track2Loop", music, 5f) } },
            "masterMixer", new AudioMixer { name = "Master" },
            "musicOn", Icons ("MusicOnIcon"), "musicOff", Icons ("MusicOffIcon"), "sfxOn", Icons ("SfxOnIcon"), "sfxOff", Icons ("SfxOffIcon"),
            "settingsAnims", new List<Animator> { Add<Animator> ("SettingsPanel"), Add<Animator> ("SettingsButton") });

        // A trigger five units below the origin.
        GameObject border = Make ("BottomBorder", at: new Vector3 (0, -5, 0));
        Solid (border, true);
        border.AddComponent<ButtomBorder> ();

        GameObject camera = Make ("MainCamera", tag: "MainCamera");
        camera.AddComponent<Camera> ();
        // The camera follows the shape, not the paddle, at an offset of (0, 8, -12).
        Host.Set (camera.AddComponent<CameraFollow> (), "target", shape, "distanceVector", new Vector3 (0, 8, -12));
    }

    /// <summary>A level prefab holding every kind of level part; blocksNeeded of its five breakable blocks.</summary>
    static GameObject BuildLevel (int number, int blocksNeeded, PowerupSettings.PowerupType powerupInside) {
        // Parts are laid out along z from 40 to 90 as children of this asset, so Instantiate
        // copies them all with the level.
        GameObject level = Asset ("Level" + number);
        Transform t = level.transform;
        GameObject Part (string name, Vector3 at, string tag = "Untagged", bool trigger = false) {
            GameObject go = Make (name, t, at, tag);
            Solid (go, trigger);
            return go;
        }
        // Each block is tagged Destroyable and has a rigidbody. It gets regular, exploding and
        // inactive explosion children, and exploding says which kind it is.
        void Block (string name, Vector3 at, bool exploding) {
            GameObject block = Part (name, at, "Destroyable");
            block.AddComponent<Rigidbody> ();
            Rendered<MeshRenderer> (block, "Block");
            Host.Set (block.AddComponent<ObsScript> (), "isExplodingBlock", exploding,
                "destroyParticles", Add<ParticleSystem> (name + "Particles", block.transform),
                "explosionGo", Make (name + "Explosion", block.transform, active: false),
                "regularBlockGO", Make (name + "Regular", block.transform), "explodingBlockGO", Make (name + "Exploding", block.transform));
        }
        Block ("Block1", new Vector3 (-2, 1, 40), false);
        Block ("Block2", new Vector3 (2, 1, 40), false);
        Block ("ExplodingBlock", new Vector3 (0, 1, 45), true);

        GameObject glass = Part ("Glass", new Vector3 (-3, 1, 50));
        Host.Set (glass.AddComponent<GlassObs> (), "particles", Add<ParticleSystem> ("GlassParticles", glass.transform));
        Part ("Steel", new Vector3 (3, 1, 50)).AddComponent<IndestructibleBlock> ();

        GameObject powerupBlock = Part ("PowerupBlock", new Vector3 (0, 1, 55));
        Rendered<MeshRenderer> (powerupBlock, "PowerupBlock");
        Host.Set (powerupBlock.AddComponent<PowerupBlock> (), "powerupInside", powerupInside,
            "destroyParticles", Add<ParticleSystem> ("PowerupBlockParticles", powerupBlock.transform));

        Part ("Coin", new Vector3 (0, 1, 60), trigger: true).AddComponent<CoinScript> ();
        // The coin is deactivated after its CoinScript is added, so it starts hidden.
        Part ("HiddenCoin", new Vector3 (1, 1, 60), trigger: true).AddComponent<CoinScript> ().gameObject.SetActive (false);

        // Two walls, at x = -6 and x = 6, each with a wall graphic and hit particles.
        foreach (var (name, x) in new[] { ("LeftWall", -6f), ("RightWall", 6f) }) {
            GameObject wall = Part (name, new Vector3 (x, 1, 65));
            Host.Set (wall.AddComponent<RandomBorders> (), "coinCol", new Color (1f, 0.8f, 0f),
                "graphics", Rendered<MeshRenderer> (Make (name + "Graphics", wall.transform), "Wall").gameObject,
                "hitParticles", Add<ParticleSystem> (name + "Particles", wall.transform));
        }

        GameObject bumper = Part ("Bumper", new Vector3 (0, 1, 70));
        // The same renderer draws the bumper and is passed as changingMat.
        Host.Set (bumper.AddComponent<BumperScript> (), "move", true, "changingMat", Rendered<MeshRenderer> (bumper, "Bumper"));
        Part ("Mover", new Vector3 (0, 1, 75)).AddComponent<ObsMoveScript> ();
        GameObject bulletWall = Part ("BulletWall", new Vector3 (0, 1, 80));
        // cps is public and is set directly.
        bulletWall.AddComponent<ControlParticlesSpawner> ().cps = Add<ParticleSystem> ("BulletParticles", bulletWall.transform);
        // A trigger at z = 90, on the floor at y = 0.
        Part ("FinishLine", new Vector3 (0, 0, 90), trigger: true).AddComponent<FinishLineScript> ();

        // The number and blocksNeeded stay on the prefab. Createlevel reads only blocksNeeded from
        // here and builds a new Level around the instance it spawns.
        level.AddComponent<LevelScript> ().level = new Level (number, level, blocksNeeded);
        return level;
    }
}
