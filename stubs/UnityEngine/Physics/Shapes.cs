// Stand-in for the Unity engine: collision geometry (spheres, capsules, oriented boxes) in world space.
using System;

namespace UnityEngine
{
    // A core (point, segment or box) swept by a radius: spheres, capsules and boxes.
    internal struct Shape
    {
        public const int Point = 0, Segment = 1, Box = 2;
        public int kind;
        public Vector3 a, b;      // point / segment ends; box centre in a
        public Quaternion q;      // box rotation
        public Vector3 e;         // box half extents
        public float r;

        public Vector3 Center => kind == Segment ? (a + b) * 0.5f : a;

        public Vector3 ClosestCore(Vector3 p)
        {
            if (kind == Point) return a;
            if (kind == Segment) return Geo.OnSegment(p, a, b);
            Vector3 l = Quaternion.Inverse(q) * (p - a);
            l = new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z));
            return a + q * l;
        }

        public Bounds WorldBounds()
        {
            if (kind == Box)
            {
                Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
                Vector3 h = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(a, h * 2f);
            }
            var bb = new Bounds(a, Vector3.zero);
            if (kind == Segment) bb.Encapsulate(b);
            bb.Expand(r * 2f);
            return bb;
        }
    }

    internal static class Geo
    {
        public static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float d = ab.sqrMagnitude;
            if (d < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / d);
        }

        static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r), s, t;
            if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a < 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-12f ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        // Closest points between the two cores (exact for points and segments, alternating projections otherwise).
        static void Closest(in Shape x, in Shape y, out Vector3 px, out Vector3 py)
        {
            if (x.kind == Shape.Point) { px = x.a; py = y.ClosestCore(px); return; }
            if (y.kind == Shape.Point) { py = y.a; px = x.ClosestCore(py); return; }
            if (x.kind == Shape.Segment && y.kind == Shape.Segment) { SegmentSegment(x.a, x.b, y.a, y.b, out px, out py); return; }
            px = x.ClosestCore(y.Center);
            py = y.ClosestCore(px);
            for (int i = 0; i < 32; i++)
            {
                Vector3 nx = x.ClosestCore(py), ny = y.ClosestCore(nx);
                bool done = (nx - px).sqrMagnitude < 1e-10f && (ny - py).sqrMagnitude < 1e-10f;
                px = nx; py = ny;
                if (done || (px - py).sqrMagnitude < 1e-10f) break;
            }
        }

        public static bool Overlap(in Shape x, in Shape y, out Vector3 point, out Vector3 normal)
        {
            Closest(x, y, out Vector3 px, out Vector3 py);
            Vector3 d = px - py;
            float dist = d.magnitude;
            float separation = dist - x.r - y.r;
            normal = dist > 1e-5f ? d / dist : (x.Center - y.Center).normalized;
            if (normal.sqrMagnitude < 0.5f) normal = Vector3.up;
            point = ((px - normal * x.r) + (py + normal * y.r)) * 0.5f;
            return separation <= 1e-4f;
        }

        // First hit of a ray (unit direction) on the shape; a ray starting inside hits nothing.
        public static bool Ray(in Shape s, Vector3 o, Vector3 d, out float t)
        {
            t = float.PositiveInfinity;
            if (s.kind == Shape.Box)
            {
                Quaternion inv = Quaternion.Inverse(s.q);
                Vector3 lo = inv * (o - s.a), ld = inv * d;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(ld[i]) < 1e-12f) { if (Math.Abs(lo[i]) > s.e[i]) return false; continue; }
                    float t1 = (-s.e[i] - lo[i]) / ld[i], t2 = (s.e[i] - lo[i]) / ld[i];
                    tmin = Math.Max(tmin, Math.Min(t1, t2));
                    tmax = Math.Min(tmax, Math.Max(t1, t2));
                    if (tmin > tmax) return false;
                }
                t = tmin;
                return tmin >= 0f;
            }
            if ((s.ClosestCore(o) - o).sqrMagnitude <= s.r * s.r) return false;
            Sphere(s.a, s.r, o, d, ref t);
            if (s.kind == Shape.Segment)
            {
                Sphere(s.b, s.r, o, d, ref t);
                Vector3 axis = s.b - s.a;
                float len = axis.magnitude;
                if (len > 1e-6f)
                {
                    // The side of the cylinder between the two end spheres.
                    Vector3 u = axis / len, m = o - s.a;
                    Vector3 mp = m - Vector3.Dot(m, u) * u, dp = d - Vector3.Dot(d, u) * u;
                    float A = dp.sqrMagnitude, B = 2f * Vector3.Dot(mp, dp), C = mp.sqrMagnitude - s.r * s.r, disc = B * B - 4f * A * C;
                    if (A > 1e-12f && disc >= 0f)
                    {
                        float tc = (-B - (float)Math.Sqrt(disc)) / (2f * A), h = Vector3.Dot(m + d * tc, u);
                        if (tc >= 0f && h >= 0f && h <= len && tc < t) t = tc;
                    }
                }
            }
            return t < float.PositiveInfinity;
        }

        static void Sphere(Vector3 c, float r, Vector3 o, Vector3 d, ref float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), disc = b * b - (m.sqrMagnitude - r * r);
            if (disc < 0f) return;
            float ts = -b - (float)Math.Sqrt(disc);
            if (ts >= 0f && ts < t) t = ts;
        }
    }
}
