// Stand-in for Unity's engine (UnityEngine): the player loop, with no physics or rendering. Each
// frame runs Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame coroutines, then the
// Destroys that are due; Instantiate copies a hierarchy as Unity does; the host delivers contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class Engine {
        /// <summary>
        /// Every Frame advances time by exactly this step and runs FixedUpdate once. In Unity,
        /// frame time varies and FixedUpdate may run zero or several times a frame.
        /// </summary>
        internal const float step = 0.02f;
        const double epsilon = 1e-5;
        internal static readonly List<GameObject> objects = new List<GameObject> ();
        static readonly List<Coroutine> coroutines = new List<Coroutine> ();
        static readonly List<(Object obj, double time)> destroys = new List<(Object, double)> ();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo> ();
        internal static int frameCount;
        internal static double time, levelLoadTime;
        static bool inFrame, pastEndOfFrame, copying;

        /// <summary>Prefab assets, their children and destroyed objects get no messages.</summary>
        internal static bool IsLive (GameObject go) {
            for (Transform t = go.transform; t != null; t = t.parent) {
                if (t.gameObject.isAsset || t.gameObject.destroyed) return false;
            }
            return true;
        }

        internal static void Send (Component target, string message, object arg = null) {
            int count = arg == null ? 0 : 1;
            var key = (target.GetType (), message, count);
            if (!messages.TryGetValue (key, out MethodInfo method)) {
                for (Type t = target.GetType (); method == null && t != typeof (MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault (m => m.Name == message && m.GetParameters ().Length == count);
                }
                messages[key] = method;
            }
            method?.Invoke (target, BindingFlags.DoNotWrapExceptions, null, count == 0 ? null : new[] { arg }, null);
        }

        internal static void AwakeTree (GameObject go) {
            if (!copying && IsLive (go) && go.activeInHierarchy) AwakeActive (go.transform);
        }
        static void AwakeActive (Transform t) {
            if (!t.gameObject.activeSelf) return;
            foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour> ().ToArray ()) {
                if (!mb.awoken) {
                    mb.awoken = true;
                    Send (mb, "Awake");
                }
            }
            foreach (Transform child in t.children.ToArray ()) AwakeActive (child);
        }

        static bool Runs (MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy && IsLive (mb.gameObject);
        static MonoBehaviour[] Behaviours () => objects.SelectMany (go => go.components.OfType<MonoBehaviour> ()).ToArray ();
        static void Each (string message) {
            foreach (MonoBehaviour mb in Behaviours ()) {
                if (mb.started && Runs (mb)) Send (mb, message);
            }
        }

        internal static void Frame () {
            frameCount++;
            time = frameCount * (double) step;
            inFrame = true;
            pastEndOfFrame = false;
            Input.BeginFrame ();
            foreach (MonoBehaviour mb in Behaviours ()) {
                if (!mb.started && Runs (mb)) {
                    mb.started = true;
                    Send (mb, "Start");
                }
            }
            Each ("FixedUpdate");
            Each ("Update");
            RunCoroutines (false);
            Each ("LateUpdate");
            pastEndOfFrame = true;
            RunCoroutines (true);
            foreach (var due in destroys.Where (d => d.time <= time + epsilon).ToArray ()) {
                destroys.Remove (due);
                DestroyNow (due.obj);
            }
            Input.EndFrame ();
            inFrame = false;
        }

        internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add (c);
            Step (c);
            return c;
        }
        /// <summary>Runs to the next yield; what it yields says when it goes on, never in the same pass.</summary>
        static void Step (Coroutine c) {
            if (!c.routine.MoveNext ()) {
                coroutines.Remove (c);
                return;
            }
            object yielded = c.routine.Current;
            c.atEndOfFrame = yielded is WaitForEndOfFrame;
            c.resumeTime = yielded is WaitForSeconds wait ? time + wait.seconds : 0;
            c.resumeFrame = c.atEndOfFrame && inFrame && !pastEndOfFrame ? frameCount : frameCount + 1;
        }
        static void RunCoroutines (bool endOfFrame) {
            foreach (Coroutine c in coroutines.ToArray ()) {
                if (coroutines.Contains (c) && c.atEndOfFrame == endOfFrame && frameCount >= c.resumeFrame && time + epsilon >= c.resumeTime) Step (c);
            }
        }
        internal static void StopInactiveCoroutines () => coroutines.RemoveAll (c => !c.owner.gameObject.activeInHierarchy);

        internal static void ScheduleDestroy (Object obj, float delay) => destroys.Add ((obj, time + delay));
        /// <summary>
        /// Unlike Unity, destroying sends no OnDisable or OnDestroy messages.
        /// </summary>
        internal static void DestroyNow (Object obj) {
            // A Transform is ignored here without a message, where Unity logs an error.
            if (obj.destroyed || obj is Transform) return;
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToArray ()) DestroyNow (child.gameObject);
                go.transform.SetParentKeepLocal (null);
                foreach (Component c in go.components) Remove (c);
                objects.Remove (go);
            } else if (obj is Component component) {
                Remove (component);
                component.gameObject.components.Remove (component);
            }
            obj.destroyed = true;
        }
        static void Remove (Component c) {
            coroutines.RemoveAll (x => ReferenceEquals (x.owner, c));
            c.destroyed = true;
        }

        /// <summary>Destroys the whole scene at once, as loading another scene does.</summary>
        internal static void Clear () {
            foreach (GameObject go in objects.ToArray ()) DestroyNow (go);
            coroutines.Clear ();
            destroys.Clear ();
            levelLoadTime = time;
        }

        internal static T Instantiate<T> (T original, Transform parent, bool hasParent) where T : Object {
            GameObject source = original is Component component ? component.gameObject : original as GameObject;
            if (source == null) throw new NotSupportedException ("Instantiate copies GameObjects and components only");
            var map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
            GameObject copy;
            copying = true;
            try {
                copy = CopyTree (source.transform, map);
                foreach (var pair in map) {
                    if (pair.Key is Component from && !(from is Transform)) CopyFields (from, pair.Value, map);
                }
            } finally {
                copying = false;
            }
            copy.name = source.name + "(Clone)";
            if (hasParent) copy.transform.SetParentKeepLocal (parent);
            else copy.transform.position = source.transform.position;
            AwakeTree (copy);
            return (T) map[original];
        }
        static GameObject CopyTree (Transform from, Dictionary<Object, Object> map) {
            var go = new GameObject (from.name) { tag = from.gameObject.tag };
            go.SetActive (from.gameObject.activeSelf);
            go.transform.localPosition = from.localPosition;
            go.transform.localScale = from.localScale;
            go.transform.eulerAngles = from.eulerAngles;
            map[from.gameObject] = go;
            map[from] = go.transform;
            foreach (Component c in from.gameObject.components.Where (c => !(c is Transform))) {
                var copy = (Component) Activator.CreateInstance (c.GetType ());
                go.Attach (copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children) CopyTree (child, map).transform.SetParentKeepLocal (go.transform);
            return go;
        }

        static readonly object Keep = new object ();
        /// <summary>
        /// Copies what Unity serializes: public or [SerializeField] fields of the scripts and their
        /// [Serializable] classes, and the whole state of the engine's own components.
        /// </summary>
        static void CopyFields (object from, object to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType (); t != typeof (Component) && t != typeof (object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = f.IsPublic || t.Assembly == typeof (Engine).Assembly || f.IsDefined (typeof (SerializeField));
                    if (!serialized || f.IsNotSerialized || f.IsInitOnly) continue;
                    object value = CopyValue (f.GetValue (from), map);
                    if (value != Keep) f.SetValue (to, value);
                }
            }
        }
        /// <summary>References into the copied hierarchy point at the copies; lists, arrays and [Serializable] classes are copied.</summary>
        static object CopyValue (object value, Dictionary<Object, Object> map) {
            switch (value) {
                case null: case string _: case ValueType _:
                    return value;
                case Object o:
                    return map.TryGetValue (o, out Object copied) ? copied : o;
                case Array array:
                    var newArray = (Array) array.Clone ();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue (CopyValue (array.GetValue (i), map), i);
                    return newArray;
                case IList list when value.GetType ().IsGenericType:
                    var newList = (IList) Activator.CreateInstance (value.GetType ());
                    foreach (object item in list) newList.Add (CopyValue (item, map));
                    return newList;
            }
            Type type = value.GetType ();
            if ((type.Attributes & TypeAttributes.Serializable) == 0 || type.Namespace?.StartsWith ("System") == true) return Keep;
            object copy = RuntimeHelpers.GetUninitializedObject (type);
            CopyFields (value, copy, map);
            return copy;
        }

        /// <summary>
        /// Unlike Unity, a contact is delivered even when neither object has a Rigidbody.
        /// </summary>
        internal static bool Contact (GameObject a, GameObject b, bool trigger, Vector3? point, Vector3? relativeVelocity) {
            Collider ca = a ? a.GetComponent<Collider> () : null, cb = b ? b.GetComponent<Collider> () : null;
            if (!Touchable (ca) || !Touchable (cb)) return false;
            Vector3 at = point ?? (a.transform.position + b.transform.position) / 2f;
            Vector3 relative = relativeVelocity ?? Velocity (a) - Velocity (b);
            Deliver (a, trigger ? cb : (object) new Collision (b, at, relative), trigger);
            Deliver (b, trigger ? ca : (object) new Collision (a, at, -relative), trigger);
            return true;
        }
        static bool Touchable (Collider c) => c && c.enabled && c.gameObject.activeInHierarchy && IsLive (c.gameObject);
        static Vector3 Velocity (GameObject go) => go.GetComponent<Rigidbody> ()?.velocity ?? Vector3.zero;
        static void Deliver (GameObject go, object arg, bool trigger) {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour> ().ToArray ()) {
                Send (mb, trigger ? "OnTriggerEnter" : "OnCollisionEnter", arg);
            }
        }
    }
}
