// Stand-in for the Unity engine: Physics (queries, ignore rules and the fixed-step simulation).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        /// <summary>
        /// Gravity here is a fixed internal value equal to Unity's default, which nothing can
        /// change, unlike Unity's Physics.gravity, which is a settable property.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly uint[] layerIgnore = new uint[32];
        static readonly HashSet<(int, int)> pairIgnore = new HashSet<(int, int)>();
        static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        [ModuleInitializer]
        internal static void Hook()
        {
            Engine.FixedStep += () => Step(Time.fixedDeltaTime);
            Engine.OnReset += () =>
            {
                Array.Clear(layerIgnore); pairIgnore.Clear(); contacts.Clear();
                Collider.all.Clear(); Rigidbody.all.Clear();
                Input.ClearTouches();
            };
        }

        class Contact { public Collider a, b; public Vector3 point, normal; }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if ((uint)layer1 >= 32 || (uint)layer2 >= 32) throw new ArgumentException("layer numbers must be between 0 and 31");
            if (ignore) { layerIgnore[layer1] |= 1u << layer2; layerIgnore[layer2] |= 1u << layer1; }
            else { layerIgnore[layer1] &= ~(1u << layer2); layerIgnore[layer2] &= ~(1u << layer1); }
        }
        static bool GetIgnoreLayerCollision(int layer1, int layer2) => (layerIgnore[layer1 & 31] & (1u << (layer2 & 31))) != 0;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) throw new NullReferenceException("IgnoreCollision needs two colliders");
            if (ignore) pairIgnore.Add(Key(collider1, collider2)); else pairIgnore.Remove(Key(collider1, collider2));
        }

        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, bool all)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Collider.all.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!Geo.Ray(c.WorldShape(), ray.origin, ray.direction, out float t) || t > maxDistance) continue;
                var h = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
                if (all || hits.Count == 0) hits.Add(h);
                else if (t < hits[0].distance) hits[0] = h;
            }
            return hits;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, maxDistance, layerMask, true).ToArray();

        // One fixed step: move the rigidbodies, then find the overlapping pairs and raise the callbacks.
        internal static void Step(float dt)
        {
            Rigidbody.all.RemoveAll(r => !Object.Alive(r));
            Collider.all.RemoveAll(c => !Object.Alive(c));
            var moved = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody rb in Rigidbody.all.ToArray())
                if (rb.Live && !rb.isKinematic)
                {
                    Vector3 before = rb.transform.position;
                    rb.Step(dt);
                    moved[rb] = rb.transform.position - before;
                }

            var live = new List<(Collider c, Rigidbody rb, Shape s, Bounds b, bool ui)>();
            foreach (Collider c in Collider.all)
            {
                if (!c.Live) continue;
                Shape s = c.WorldShape();
                // A sphere that moved more than its radius sweeps its path (continuous detection),
                // so a fast shot meets what lies on its way instead of passing through it.
                if (s.kind == Shape.Point && c.attachedRigidbody != null && moved.TryGetValue(c.attachedRigidbody, out Vector3 d) && d.magnitude > s.r)
                    s = new Shape { kind = Shape.Segment, a = s.a - d, b = s.a, r = s.r };
                live.Add((c, c.attachedRigidbody, s, s.WorldBounds(), UnderUiRoot(c.transform)));
            }

            var now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var x = live[i]; var y = live[j];
                    if (x.rb == null && y.rb == null || x.rb != null && x.rb == y.rb) continue;
                    bool trigger = x.c.isTrigger || y.c.isTrigger;
                    if (!trigger && (x.rb == null || x.rb.isKinematic) && (y.rb == null || y.rb.isKinematic)) continue;
                    if (GetIgnoreLayerCollision(x.c.gameObject.layer, y.c.gameObject.layer)) continue;
                    // The screen's UI (under an NGUI root, in the game's UI layers, which its layer
                    // matrix keeps apart from the world's) and the 3D world do not touch.
                    if (x.ui != y.ui) continue;
                    var key = Key(x.c, y.c);
                    if (pairIgnore.Contains(key) || !x.b.Intersects(y.b)) continue;
                    if (!Geo.Overlap(x.s, y.s, out Vector3 p, out Vector3 n)) continue;
                    // Overlapping solid bodies are only recorded for the callbacks. Unlike Unity,
                    // no contact response pushes them apart or changes their velocities, so they
                    // keep moving through each other.
                    now[key] = new Contact { a = x.c, b = y.c, point = p, normal = n };
                }

            var prev = contacts;
            contacts = now;
            foreach (var kv in now)
                Raise(kv.Value, prev.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in prev)
                if (!now.ContainsKey(kv.Key) && kv.Value.a.Live && kv.Value.b.Live) Raise(kv.Value, "Exit");
        }

        static bool UnderUiRoot(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c != null && c.GetType().Name == "UIRoot") return true;
            return false;
        }

        static void Raise(Contact k, string phase)
        {
            if (k.a.isTrigger || k.b.isTrigger)
            {
                Send(k.a, "OnTrigger" + phase, k.b);
                Send(k.b, "OnTrigger" + phase, k.a);
                return;
            }
            Send(k.a, "OnCollision" + phase, MakeCollision(k.b, k, k.normal));
            Send(k.b, "OnCollision" + phase, MakeCollision(k.a, k, -k.normal));
        }

        static Collision MakeCollision(Collider other, Contact k, Vector3 normal) => new Collision
        {
            collider = other,
            contacts = new[] { new ContactPoint { point = k.point, normal = normal } }
        };

        static void Send(Collider target, string message, object arg)
        {
            if (!Object.Alive(target) || target.gameObject == null) return;
            GameObject g = target.gameObject;
            g.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = target.attachedRigidbody;
            if (rb != null && rb.gameObject != g && Object.Alive(rb)) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
