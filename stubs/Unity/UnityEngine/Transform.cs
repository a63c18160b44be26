// Stand-in for Unity's UnityEngine.Transform: local pose, parent chain and world conversions (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            int oldScene = go.Root.sceneHandle;
            bool wasActive = go.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p == null) go.sceneHandle = oldScene;
            Engine.HierarchyChanged(go, wasActive);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                return parentTransform == null ? s : Vector3.Scale(parentTransform.lossyScale, s);
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform) if (t == p) return true;
            return false;
        }
    }
}
