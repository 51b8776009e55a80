// Stand-in for the Unity engine: Camera (perspective and orthographic projection math, no drawing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public Camera() { all.Add(this); }

        static List<Camera> Live()
        {
            all.RemoveAll(c => !Alive(c));
            return all.FindAll(c => c.isActiveAndEnabled);
        }
        public static Camera main
        {
            get
            {
                var live = Live();
                // With no live camera tagged MainCamera, this stub falls back to the first live
                // camera, whereas Unity returns null.
                return live.Find(c => c.go.tag == "MainCamera") ?? (live.Count > 0 ? live[0] : null);
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float aspect => (float)Screen.width * rect.width / (Screen.height * rect.height);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
        }

        // Half the view height at distance 1 (perspective) or in world units (orthographic).
        float HalfH => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
            float h = HalfH, d = orthographic ? 1f : l.z;
            return new Vector3(0.5f + l.x / (d * h * aspect) * 0.5f, 0.5f + l.y / (d * h) * 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Transform t = transform;
            float h = HalfH, d = orthographic ? 1f : v.z;
            Vector3 l = new Vector3((2f * v.x - 1f) * h * aspect * d, (2f * v.y - 1f) * h * d, v.z);
            return t.position + t.rotation * l;
        }
        Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }
        Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 v = ScreenToViewportPoint(s), o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
    }
}
