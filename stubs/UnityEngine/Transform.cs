// Stand-in for Unity's Transform: parent and ordered children, local position/rotation/scale and
// the world values derived from them (translate-rotate-scale down the hierarchy, lossyScale as
// Unity approximates it). Setting parent keeps the world position, rotation and scale.
// eulerAngles and up can be set, not read (the game only sets them).
// Not done: Space.World rotations, sibling-index calls, change notifications.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (value == mParent)
                    return;
                Vector3 position = this.position, scale = lossyScale;
                Quaternion rotation = this.rotation;
                if (mParent != null)
                    mParent.mChildren.Remove(this);
                mParent = value;
                if (value != null)
                    value.mChildren.Add(this);
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = value != null ? value.lossyScale : new Vector3(1f, 1f, 1f);
                mLocalScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
                Engine.RefreshTree(gameObject);
            }
        }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        /// <summary>A descendant by name or by "child/grandchild" path (inactive ones too), else null.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.mChildren)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : Quaternion.Multiply(mParent.rotation, mLocalRotation); }
            set { mLocalRotation = mParent == null ? value : Quaternion.Multiply(Quaternion.Inverse(mParent.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            set { rotation = Quaternion.FromEuler(value); }
        }

        public Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        public Vector3 up
        {
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        /// <summary>Rotates by the Euler angles (degrees) about the object's own axes.</summary>
        public void Rotate(Vector3 eulerAngles)
        {
            mLocalRotation = Quaternion.Multiply(mLocalRotation, Quaternion.FromEuler(eulerAngles));
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = mLocalPosition + Quaternion.Rotate(mLocalRotation, Vector3.Scale(mLocalScale, point));
            return mParent == null ? local : mParent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (mParent != null)
                point = mParent.InverseTransformPoint(point);
            Vector3 p = Quaternion.Rotate(Quaternion.Inverse(mLocalRotation), point - mLocalPosition);
            return new Vector3(Divide(p.x, mLocalScale.x), Divide(p.y, mLocalScale.y), Divide(p.z, mLocalScale.z));
        }

        static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }
    }
}
