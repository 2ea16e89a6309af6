// Stand-in for Unity's engine (UnityEngine): its value types and static services (Vector3, Color,
// Mathf, Random, Time, Input, Debug, Application, PlayerPrefs), with only the members the scripts use.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    /// <summary>
    /// Value types and static services cut down to what the scripts call. Input turns the host's
    /// key events into held and down sets for each frame, and PlayerPrefs keeps only ints.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3> {
        public float x, y, z;
        public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3 (0, 0, 0);
        public static Vector3 one => new Vector3 (1, 1, 1);
        public static Vector3 up => new Vector3 (0, 1, 0);
        public static Vector3 right => new Vector3 (1, 0, 0);
        public static Vector3 forward => new Vector3 (0, 0, 1);

        public float magnitude => Mathf.Sqrt (x * x + y * y + z * z);
        public static Vector3 ClampMagnitude (Vector3 v, float max) => v.magnitude > max ? v / v.magnitude * max : v;
        public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01 (t);

        public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
        public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
        public static Vector3 operator * (float d, Vector3 a) => a * d;
        public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
        // As in Unity, vectors closer than 1e-5 are equal.
        public static bool operator == (Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
        public bool Equals (Vector3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals (object other) => other is Vector3 v && Equals (v);
        public override int GetHashCode () => HashCode.Combine (x, y, z);
        public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color {
        public float r, g, b, a;
        public Color (float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color Lerp (Color a, Color b, float t) {
            t = Mathf.Clamp01 (t);
            return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf {
        public const float Rad2Deg = 57.29578f;
        public static float Sin (float f) => (float) Math.Sin (f);
        public static float Sqrt (float f) => (float) Math.Sqrt (f);
        public static float Atan2 (float y, float x) => (float) Math.Atan2 (y, x);
        public static float Clamp (float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01 (float value) => Clamp (value, 0f, 1f);
        public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
    }

    public static class Random {
        static System.Random random = new System.Random ();
        public static void InitState (int seed) => random = new System.Random (seed);
        /// <summary>Both ends included.</summary>
        public static float Range (float min, float max) => min + (float) random.NextDouble () * (max - min);
        /// <summary>The top is left out: Range(2, 5) gives 2, 3 or 4.</summary>
        public static int Range (int min, int max) => max > min ? random.Next (min, max) : min;
    }

    public static class Time {
        /// <summary>Every frame is one fixed step.</summary>
        public static float deltaTime => Engine.step;
        public static float timeSinceLevelLoad => (float) (Engine.time - Engine.levelLoadTime);
        /// <summary>
        /// Unlike Unity, deltaTime ignores timeScale: setting it stores the value and changes no
        /// step.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { S = 115, UpArrow = 273, DownArrow = 274, Mouse0 = 323 }

    /// <summary>Fed by the host (Host.Key, Host.Press, Host.MousePosition); a press shows as down for one frame.</summary>
    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode> (), down = new HashSet<KeyCode> ();
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode> (), releaseAfterFrame = new HashSet<KeyCode> ();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey (KeyCode key) => held.Contains (key);
        public static bool GetKeyDown (KeyCode key) => down.Contains (key);
        public static bool GetMouseButton (int button) => GetKey (KeyCode.Mouse0 + button);

        internal static void SetKey (KeyCode key, bool pressed, bool forOneFrame = false) {
            if (!pressed) held.Remove (key);
            else if (held.Add (key)) nextDown.Add (key);
            if (forOneFrame) releaseAfterFrame.Add (key);
        }
        internal static void BeginFrame () {
            down.UnionWith (nextDown);
            nextDown.Clear ();
        }
        internal static void EndFrame () {
            down.Clear ();
            foreach (KeyCode key in releaseAfterFrame) SetKey (key, false);
            releaseAfterFrame.Clear ();
        }
        internal static void Reset () {
            foreach (var set in new[] { held, down, nextDown, releaseAfterFrame }) set.Clear ();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug {
        public static void Log (object message) => Console.WriteLine (message);
    }

    public static class Application {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Saves go here; a folder under the user's home unless the host points it elsewhere.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".unity-standin");
        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL (string url) => Debug.Log ("OpenURL: " + url);
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs {
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int> ();
        public static int GetInt (string key, int defaultValue = 0) => ints.TryGetValue (key, out int v) ? v : defaultValue;
        public static void SetInt (string key, int value) => ints[key] = value;
    }
}
