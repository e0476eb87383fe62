// Part of a plain stand-in for the Unity engine: Transform, a real hierarchy of local poses whose
// world matrix is parent world * T * R * S.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        /// <summary>Bumped by every pose or parent change; cached world matrices older than it are recomputed.</summary>
        static int version;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] int cachedVersion = -1;
        [NonSerialized] Affine cachedWorld;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set { localPos = value; version++; } }
        public Quaternion localRotation { get => localRot; set { localRot = value; version++; } }
        public Vector3 localScale { get => localScl; set { localScl = value; version++; } }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        internal Affine World
        {
            get
            {
                if (cachedVersion != version)
                {
                    var local = Affine.TRS(localPos, localRot, localScl);
                    cachedWorld = parentT is null ? local : parentT.World * local;
                    cachedVersion = version;
                }
                return cachedWorld;
            }
        }

        public Vector3 position
        {
            get => parentT is null ? localPos : World.t;
            set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT is null ? localRot : parentT.rotation * localRot;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT is null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        /// <summary>Setting the parent keeps the world pose; null makes the transform a root.</summary>
        public Transform parent
        {
            get => parentT;
            set
            {
                if (ReferenceEquals(value, parentT)) return;
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                bool was = go.activeInHierarchy;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                version++;
                position = pos;
                rotation = rot;
                localScale = value is null ? scale : Divide(scale, value.lossyScale);
                EngineHost.ActiveChanged(go, was);
            }
        }
        public int childCount => children.Count;
        /// <summary>
        /// An index outside 0..childCount-1 throws ArgumentOutOfRangeException from the list in
        /// this stub, whereas Unity throws a UnityException reporting the transform child out of
        /// bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public Vector3 TransformPoint(Vector3 p) => World.Point(p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRot) * (p - localPos), localScl);
        }

        /// <summary>Rotates in local space: rotation = rotation * Euler(x, y, z).</summary>
        public void Rotate(float x, float y, float z) => localRotation = localRot * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
