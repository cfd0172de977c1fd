// Stand-in for the game engine's Transform: a hierarchy with local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform mParent;
        readonly List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's Transform.SetParent is public, so code outside
        /// these classes can reparent only through the parent setter.
        /// </summary>
        internal void SetParent(Transform value, bool worldPositionStays)
        {
            if (ReferenceEquals(mParent, value)) return;
            Vector3 lPosition = position;
            Quaternion lRotation = rotation;
            bool lWas = gameObject.activeInHierarchy;
            if (!(mParent is null)) mParent.mChildren.Remove(this);
            mParent = value;
            if (!(value is null)) value.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = lPosition;
                rotation = lRotation;
            }
            if (lWas != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !lWas);
        }

        public Transform root { get { return mParent is null ? this : mParent.root; } }
        public int childCount { get { return mChildren.Count; } }
        public int GetChildCount() { return mChildren.Count; }
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
        /// unlike Unity, which throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return mChildren[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(mChildren).GetEnumerator(); }
        internal List<Transform> Children { get { return mChildren; } }

        /// <summary>Finds a descendant by name or "A/B" path, inactive ones included.</summary>
        public Transform Find(string name)
        {
            Transform lCurrent = this;
            foreach (string lPart in name.Split('/'))
            {
                lCurrent = lCurrent.mChildren.Find(c => c.name == lPart);
                if (lCurrent is null) return null;
            }
            return lCurrent;
        }

        public Quaternion rotation
        {
            get { return mParent is null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent is null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 position
        {
            get { return mParent is null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent is null ? value : mParent.InverseTransformPoint(value); }
        }
        public Vector3 lossyScale { get { return mParent is null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 lLocal = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return mParent is null ? lLocal : mParent.TransformPoint(lLocal);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 lLocal = mParent is null ? p : mParent.InverseTransformPoint(p);
            Vector3 lUnrotated = Quaternion.Inverse(localRotation) * (lLocal - localPosition);
            return new Vector3(Divide(lUnrotated.x, localScale.x), Divide(lUnrotated.y, localScale.y), Divide(lUnrotated.z, localScale.z));
        }

        /// <summary>A zero scale maps every point to the origin; there is no inverse, so 0 stands for it.</summary>
        static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 lForward = worldPosition - position;
            if (lForward.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(lForward, worldUp);
        }
        public void LookAt(Transform target) { LookAt(target.position); }
    }
}
