// Stand-in for Unity's engine (UnityEngine): physics kept as plain state. Nothing moves by itself;
// forces change the velocity, and the host delivers contacts (Host.Collide, Host.Trigger).
using System;

namespace UnityEngine {
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionY = 4 }

    public class Rigidbody : Component {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change (force, mode);
        /// <summary>Local axes are taken as the world's: rotation is not simulated.</summary>
        public void AddRelativeTorque (Vector3 torque, ForceMode mode = ForceMode.Force) =>
            angularVelocity = Vector3.ClampMagnitude (angularVelocity + Change (torque, mode), maxAngularVelocity);
        Vector3 Change (Vector3 amount, ForceMode mode) => mode switch {
            ForceMode.Force => amount * Time.deltaTime / mass,
            ForceMode.Acceleration => amount * Time.deltaTime,
            ForceMode.Impulse => amount / mass,
            _ => amount,
        };
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public struct ContactPoint {
        public Vector3 point;
    }

    /// <summary>What a behaviour is told of the other object in a contact; relativeVelocity is its own velocity less the other's.</summary>
    public class Collision {
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
        internal Collision (GameObject other, Vector3 point, Vector3 relativeVelocity) {
            gameObject = other;
            contacts = new[] { new ContactPoint { point = point } };
            this.relativeVelocity = relativeVelocity;
        }
    }
}
