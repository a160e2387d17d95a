// Stand-in for UnityEngine.Rigidbody, RigidbodyConstraints, ForceMode, Joint and FixedJoint: bodies keep their values; there is no physics simulation.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        // The stand-in's colliders have no shape: the centre of mass is the body's position.
        public Vector3 worldCenterOfMass => transform.position;
        public Quaternion rotation => transform.rotation;

        // There is no simulation: the force changes the velocity as one physics step would, and nothing moves.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            float step = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
            velocity += force * (step / (mode == ForceMode.Force || mode == ForceMode.Impulse ? mass : 1f));
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = FreezePositionX | FreezePositionY | FreezePositionZ
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class FixedJoint : Joint
    {
    }
}
