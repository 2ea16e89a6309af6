// Stand-in for LivingParticleController, from a particle-effect package (outside code): the
// particles that follow an affector are not drawn here; it only keeps the affector it is given.
using UnityEngine;

public class LivingParticleController : MonoBehaviour {
    public Transform affector;
}
