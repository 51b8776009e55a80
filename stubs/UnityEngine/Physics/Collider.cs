// Stand-in for the Unity engine: colliders, collisions and contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        internal Rigidbody attachedRigidbody => go == null ? null : GetComponentInParent<Rigidbody>();
        /// What a collision or a ray hit reports: the rigidbody the collider belongs to, else the collider.
        internal Component body => attachedRigidbody ?? (Component)this;
        public Bounds bounds => go == null ? new Bounds() : WorldShape().WorldBounds();

        internal bool Live => enabled && Alive(this) && go != null && go.Live;
        internal virtual Shape WorldShape() => new Shape { kind = Shape.Point, a = transform.position };

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Live || !Geo.Ray(WorldShape(), ray.origin, ray.direction, out float t) || t > maxDistance) return false;
            // Only point, distance and collider are filled in here, while Unity's RaycastHit also
            // reports the surface normal and more.
            hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = this };
            return true;
        }

        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Shape WorldShape()
        {
            Transform t = transform;
            return new Shape { kind = Shape.Box, a = t.TransformPoint(center), q = t.rotation, e = Vector3.Scale(size, Abs(t.lossyScale)) * 0.5f };
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Shape WorldShape()
        {
            Transform t = transform;
            return new Shape { kind = Shape.Point, a = t.TransformPoint(center), r = radius * MaxAbs(t.lossyScale) };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Shape WorldShape()
        {
            Transform t = transform;
            Vector3 s = Abs(t.lossyScale), axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(0f, height * s[direction] * 0.5f - r);
            Vector3 c = t.TransformPoint(center), w = t.rotation * axis * half;
            return new Shape { kind = Shape.Segment, a = c - w, b = c + w, r = r };
        }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial(string name) { this.name = name; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject => collider == null ? null : collider.body.gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.body.transform;
    }
}
