// Stand-in for Unity's engine (UnityEngine): audio sources and clips, animators and animation
// clips, kept as state; nothing is heard or animated.
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioClip : Object {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play () => isPlaying = true;
    }

    public class AnimationClip : Object {
        public float length { get; internal set; }
    }

    /// <summary>Keeps its parameters; a trigger reads as a bool until it is reset.</summary>
    public class Animator : Behaviour {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool> ();
        public void SetBool (string name, bool value) => parameters[name] = value;
        public bool GetBool (string name) => parameters.TryGetValue (name, out bool v) && v;
        public void SetTrigger (string name) => parameters[name] = true;
        public void ResetTrigger (string name) => parameters[name] = false;
    }
}
