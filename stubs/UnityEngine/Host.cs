// The host's part of the Unity stand-in (no Unity API): what the editor's scene and the player do
// around the scripts, for the example and the tests: run frames, feed input, deliver contacts, set
// serialized fields as a scene does, mark prefab assets, make a scene's assets, register scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action> ();

        public static void Frames (int count = 1) {
            for (int i = 0; i < count; i++) Engine.Frame ();
        }

        /// <summary>Holds a key or mouse button down (KeyCode.Mouse0 for the left button) or lets it go, from the next frame on.</summary>
        public static void Key (KeyCode key, bool pressed) => Input.SetKey (key, pressed);
        /// <summary>Presses a key for the next frame only.</summary>
        public static void Press (KeyCode key) => Input.SetKey (key, true, forOneFrame: true);
        public static void MousePosition (Vector3 position) => Input.mousePosition = position;

        /// <summary>
        /// A collision between a and b: OnCollisionEnter on the behaviours of both. The contact point
        /// defaults to the middle of the two, the relative velocity to their rigidbodies'. Nothing is
        /// delivered, and false returned, where either has no enabled collider or is inactive or gone.
        /// </summary>
        public static bool Collide (GameObject a, GameObject b, Vector3? point = null, Vector3? relativeVelocity = null) =>
            Engine.Contact (a, b, false, point, relativeVelocity);
        /// <summary>A trigger contact: OnTriggerEnter on both, each given the other's collider.</summary>
        public static bool Trigger (GameObject a, GameObject b) => Engine.Contact (a, b, true, null, null);

        /// <summary>Sets fields by name, private ones too, as a scene sets serialized fields: Set(c, "speed", 2f, "target", go).</summary>
        public static void Set (object target, params object[] namesAndValues) {
            for (int i = 0; i < namesAndValues.Length; i += 2) {
                var name = (string) namesAndValues[i];
                FieldInfo field = null;
                for (Type t = target.GetType (); field == null && t != null; t = t.BaseType) {
                    field = t.GetField (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                if (field == null) throw new ArgumentException ($"{target.GetType ().Name} has no field {name}");
                field.SetValue (target, namesAndValues[i + 1]);
            }
        }

        /// <summary>Marks a GameObject as a prefab asset: it and its children get no messages; Instantiate makes live copies.</summary>
        public static GameObject Asset (GameObject go) {
            go.isAsset = true;
            return go;
        }
        public static Shader MakeShader (string name) {
            var shader = new Shader { name = name };
            Shader.loaded.Add (shader);
            return shader;
        }
        public static AudioClip MakeAudioClip (string name, float length) => new AudioClip { name = name, length = length };
        public static AnimationClip MakeAnimationClip (string name, float length) => new AnimationClip { name = name, length = length };

        /// <summary>SceneManager.LoadScene(index) destroys the scene and runs this builder.</summary>
        public static void RegisterScene (int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>The newest live object of that name, inactive ones too; prefab assets are left out.</summary>
        public static GameObject Find (string name) => Engine.objects.LastOrDefault (go => go.name == name && Engine.IsLive (go));

        /// <summary>A fresh start: no objects, time 0, no input, no PlayerPrefs, no shaders, no scenes, nothing sent.</summary>
        public static void Reset () {
            Engine.Clear ();
            Engine.frameCount = 0;
            Engine.time = Engine.levelLoadTime = 0;
            Input.Reset ();
            PlayerPrefs.ints.Clear ();
            Shader.loaded.Clear ();
            scenes.Clear ();
            Analytics.Analytics.Clear ();
            Advertisements.Advertisement.shown = 0;
        }
    }
}
