// Stand-in for the engine's Transform: local and world position, rotation and scale in a hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> enfants = new List<Transform>();
        private Transform parent_;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parent_;
            set => SetParent(value, true);
        }

        public Transform root => parent_ == null ? this : parent_.root;
        public int childCount => enfants.Count;
        public IEnumerator GetEnumerator() => enfants.ToArray().GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            SetParentSansCycle(p, worldPositionStays);
            Cycle.Actualiser(gameObject);
        }

        internal void SetParentSansCycle(Transform p, bool mondeGarde)
        {
            Vector3 position = this.position, echelle = lossyScale;
            Quaternion rotation = this.rotation;
            parent_?.enfants.Remove(this);
            parent_ = p;
            p?.enfants.Add(this);
            if (!mondeGarde) return;
            this.position = position;
            this.rotation = rotation;
            var s = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(echelle.x / s.x, echelle.y / s.y, echelle.z / s.z);
        }

        public Transform Find(string n)
        {
            foreach (var e in enfants)
                if (e.name == n) return e;
            return null;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parent_ == null ? local : parent_.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => parent_ == null ? localPosition : parent_.TransformPoint(localPosition);
            set => localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent_ == null ? localRotation : parent_.rotation * localRotation;
            set => localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }

        public Vector3 lossyScale => parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

        public void LookAt(Vector3 worldPosition)
        {
            var vers = worldPosition - position;
            if (vers.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(vers);
        }
    }
}
