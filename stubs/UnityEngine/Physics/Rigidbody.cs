// Stand-in for the Unity engine: Rigidbody, ConstantForce and SpringJoint.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Rigidbody() { all.Add(this); }

        Vector3 vel, angVel;
        /// <summary>
        /// A body sleeps here only after Sleep(). Unity also puts a slow-moving body to sleep on
        /// its own.
        /// </summary>
        bool sleeping;
        public Vector3 velocity { get => vel; set { vel = value; sleeping = false; } }
        public Vector3 angularVelocity { get => angVel; set { angVel = value; sleeping = false; } }
        public void Sleep() { vel = angVel = Vector3.zero; sleeping = true; }
        public void WakeUp() => sleeping = false;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        /// <summary>
        /// Only stored. Physics.Step sweeps any fast sphere whatever this is set to.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        internal bool Live => Alive(this) && go != null && go.Live;

        internal void Step(float dt)
        {
            if (sleeping) return;
            Vector3 v = velocity;
            if (useGravity) v += Physics.gravity * dt;
            foreach (ConstantForce cf in go.GetComponents<ConstantForce>())
                if (cf.enabled) v += cf.force * (dt / mass);
            v *= 1f / (1f + drag * dt);
            velocity = v;
            if (v != Vector3.zero) transform.position += v * dt;
            Vector3 w = angularVelocity * (1f / (1f + angularDrag * dt));
            angularVelocity = w;
            if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 2f;
        public float damper { get; set; } = 0.2f;
        public float maxDistance { get; set; }
    }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
}
