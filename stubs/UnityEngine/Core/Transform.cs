// Stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Matrix4x4 localToWorldMatrix => parentT == null ? Matrix4x4.TRS(lp, lr, ls) : parentT.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lr * Vector3.Scale(ls, p) + lp;
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentT == null ? p : parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        internal static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public void LookAt(Transform target) { if (target) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo) =>
            position += relativeTo ? relativeTo.TransformDirection(translation) : translation;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            bool was = go.Live;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = parentT == null ? wsc : Div(wsc, parentT.lossyScale);
            }
            if (p != null && p.go.isAsset != go.isAsset) Engine.SetAsset(go, p.go.isAsset);
            bool now = go.Live;
            if (was != now) Engine.HierarchyActiveChanged(go, now);
        }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// On a placeholder, an index past the end adds placeholder children, up to 64, instead of
        /// throwing. Unity throws for any index out of range.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (go.isPlaceholder && index >= children.Count && index < 64) Engine.NewPlaceholderChild(this, "Child" + children.Count);
            return children[index];
        }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT) if ((object)t == p) return true;
            return false;
        }
        public int GetSiblingIndex() => parentT == null ? Engine.RootIndex(this) : parentT.children.IndexOf(this);
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part && !c.destroyed) { next = c; break; }
                if (next == null)
                {
                    // A copy made at run time ("(Clone)") is never part of the missing asset.
                    if (!t.go.isPlaceholder || part.EndsWith("(Clone)")) return null;
                    // Unity's Find returns null when a name on the path matches no child. Under a
                    // placeholder this creates that child instead.
                    next = Engine.NewPlaceholderChild(t, part);
                }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
