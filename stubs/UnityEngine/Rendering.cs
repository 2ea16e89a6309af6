// Stand-in for Unity's engine (UnityEngine): renderers, materials, shaders, the camera and particle
// systems, kept as state; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Rendering kept as state: a shader exists only once the host makes it, property IDs are
    /// numbered from 1 in order of first use, and a renderer copies its material on the first read.
    /// </summary>
    public class Shader : Object {
        internal static readonly List<Shader> loaded = new List<Shader> ();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int> ();
        internal Shader () { }
        /// <summary>Finds a shader among those the scene has (Host.MakeShader); null where there is none.</summary>
        public static Shader Find (string name) => loaded.LastOrDefault (s => s && s.name == name);
        public static int PropertyToID (string name) {
            if (!ids.TryGetValue (name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object {
        readonly Dictionary<int, float> floats = new Dictionary<int, float> ();
        public Shader shader { get; set; }
        public Color color { get; set; } = new Color (1, 1, 1);
        public Material (Shader shader) { this.shader = shader; }
        public Material (Material source) {
            shader = source.shader;
            color = source.color;
            name = source.name;
            floats = new Dictionary<int, float> (source.floats);
        }
        public void SetFloat (string name, float value) => SetFloat (Shader.PropertyToID (name), value);
        public void SetFloat (int nameID, float value) => floats[nameID] = value;
        public float GetFloat (string name) => GetFloat (Shader.PropertyToID (name));
        public float GetFloat (int nameID) => floats.TryGetValue (nameID, out float v) ? v : 0f;
    }

    public class Renderer : Component {
        Material[] m_Materials = new Material[1];
        bool m_Instanced;
        public Material sharedMaterial { get => m_Materials[0]; set => m_Materials[0] = value; }
        /// <summary>The first read gives the renderer its own copy of its material, as in Unity.</summary>
        public Material material {
            get {
                if (!m_Instanced && m_Materials[0] != null) m_Materials[0] = new Material (m_Materials[0]) { name = m_Materials[0].name + " (Instance)" };
                m_Instanced = true;
                return m_Materials[0];
            }
            set {
                m_Materials[0] = value;
                m_Instanced = true;
            }
        }
        /// <summary>
        /// Unlike Unity, reading materials copies only the array; the materials in it are not
        /// instanced.
        /// </summary>
        public Material[] materials { get => (Material[]) m_Materials.Clone (); set => m_Materials = (Material[]) value.Clone (); }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class Camera : Behaviour {
        /// <summary>The first enabled camera on a live object tagged "MainCamera".</summary>
        public static Camera main => Engine.objects.Where (go => go.CompareTag ("MainCamera") && go.activeInHierarchy && Engine.IsLive (go))
            .Select (go => go.GetComponent<Camera> ()).FirstOrDefault (c => c && c.enabled);
    }

    public class ParticleSystem : Component {
        float m_Duration = 1f;
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public MainModule main => new MainModule (this);
        public void Play (bool withChildren = true) {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem> () : new[] { this }) ps.isPlaying = true;
        }
        /// <summary>
        /// Emit only adds to a count; particles never expire here, and isPlaying never turns false.
        /// </summary>
        public void Emit (int count) => particleCount += count;

        public struct MainModule {
            readonly ParticleSystem system;
            internal MainModule (ParticleSystem system) { this.system = system; }
            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
        }
    }
}
