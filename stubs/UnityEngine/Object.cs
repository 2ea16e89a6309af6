// Stand-in for Unity's engine (UnityEngine), the host that loads the scripts: its objects, the
// scene hierarchy and the components on it. Plain state only; Engine.cs runs the life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Plain-state copies of Unity's object model: a destroyed object compares equal to null,
    /// GameObjects hold their components and a Transform, and Transforms form parent chains. Engine
    /// runs Awake, destruction and coroutines through the internal fields here.
    /// </summary>
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Object {
        string m_Name = "";
        [NonSerialized] internal bool destroyed;
        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }

        static bool IsNull (Object o) => ReferenceEquals (o, null) || o.destroyed;
        public static implicit operator bool (Object o) => !IsNull (o);
        public static bool operator == (Object a, Object b) => IsNull (a) ? IsNull (b) : !IsNull (b) && ReferenceEquals (a, b);
        public static bool operator != (Object a, Object b) => !(a == b);
        // As in Unity, a destroyed object equals null.
        public override bool Equals (object other) => other == null ? destroyed : other is Object o && this == o;
        public override int GetHashCode () => base.GetHashCode ();
        public override string ToString () => name;

        public static T Instantiate<T> (T original) where T : Object => Engine.Instantiate (original, null, false);
        public static T Instantiate<T> (T original, Transform parent) where T : Object => Engine.Instantiate (original, parent, true);
        public static void Destroy (Object obj) => Destroy (obj, 0f);
        public static void Destroy (Object obj, float t) {
            if (!IsNull (obj)) Engine.ScheduleDestroy (obj, t);
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component> ();
        bool m_Active = true;
        [NonSerialized] internal bool isAsset;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";

        public GameObject (string name = "New Game Object") {
            this.name = name;
            transform = new Transform ();
            Attach (transform);
            Engine.objects.Add (this);
        }
        internal void Attach (Component c) {
            c.gameObject = this;
            components.Add (c);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive (bool value) {
            if (m_Active == value) return;
            m_Active = value;
            if (value) Engine.AwakeTree (this);
            else Engine.StopInactiveCoroutines ();
        }
        public bool CompareTag (string t) => tag == t;

        public T AddComponent<T> () where T : Component, new () => (T) AddComponent (typeof (T));
        public Component AddComponent (Type type) {
            var c = (Component) Activator.CreateInstance (type);
            Attach (c);
            Engine.AwakeTree (this);
            return c;
        }
        public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
        public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();
        public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();
        // As in Unity, objects inactive in the hierarchy are left out.
        public T[] GetComponentsInChildren<T> () {
            var found = new List<T> ();
            Collect (transform, found);
            return found.ToArray ();
        }
        static void Collect<T> (Transform t, List<T> found) {
            if (!t.gameObject.activeInHierarchy) return;
            found.AddRange (t.gameObject.components.OfType<T> ());
            foreach (Transform child in t.children) Collect (child, found);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag (string t) => gameObject.CompareTag (t);
        public T GetComponent<T> () => gameObject.GetComponent<T> ();
        public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T> ();
        /// <summary>
        /// Unity by default returns only components on active GameObjects; this walk also returns a
        /// match from an inactive object.
        /// </summary>
        public T GetComponentInParent<T> () {
            for (Transform t = transform; t != null; t = t.parent) {
                T found = t.gameObject.GetComponent<T> ();
                if (found != null) return found;
            }
            return default;
        }
    }

    /// <summary>Positions add up along the parent chain; rotation is kept as state only.</summary>
    public class Transform : Component {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform> ();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }

        public Vector3 position {
            // Unlike Unity, the parent's rotation and scale play no part: the world position is
            // only the sum of local positions up the chain.
            get => m_Parent == null ? localPosition : m_Parent.position + localPosition;
            set => localPosition = m_Parent == null ? value : value - m_Parent.position;
        }
        /// <summary>Setting the parent keeps the world position, as in Unity.</summary>
        public Transform parent {
            get => m_Parent;
            set {
                Vector3 world = position;
                SetParentKeepLocal (value);
                position = world;
            }
        }
        internal void SetParentKeepLocal (Transform value) {
            m_Parent?.children.Remove (this);
            m_Parent = value;
            value?.children.Add (this);
        }
        public Transform GetChild (int index) => children[index];
        public void Translate (Vector3 translation) => position += translation;
        public void Rotate (Vector3 eulers) => eulerAngles += eulers;
        public void LookAt (Transform target) {
            Vector3 d = target.position - position;
            float flat = Mathf.Sqrt (d.x * d.x + d.z * d.z);
            eulerAngles = new Vector3 (-Mathf.Atan2 (d.y, flat) * Mathf.Rad2Deg, Mathf.Atan2 (d.x, d.z) * Mathf.Rad2Deg, 0f);
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// Setting enabled only stores the flag here; Unity also calls OnEnable or OnDisable on the
        /// behaviour.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken, started;
        public Coroutine StartCoroutine (IEnumerator routine) => Engine.StartCoroutine (this, routine);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double resumeTime;
        internal bool atEndOfFrame;
    }
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds (float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage (AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage (AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute {
        public readonly string header;
        public HeaderAttribute (string header) { this.header = header; }
    }
}
