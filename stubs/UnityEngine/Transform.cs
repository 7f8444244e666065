// Stand-in for Unity's UnityEngine.Transform and RectTransform (Unity is not available on this machine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentT == null ? this : parentT.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            // Scales by lossyScale and then turns by the world rotation. This gives the same point
            // as Unity's localToWorldMatrix only where no ancestor has non-uniform scale under a
            // rotated descendant, because Unity's matrix product keeps the shear that this formula
            // leaves out.
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                localScale = parent == null ? s : Divide(s, parent.lossyScale);
            }
            Host.Wake(gameObject);
        }

        public void SetAsFirstSibling()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT.children.Insert(0, this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A child by name, or a path "A/B" below this; inactive children too.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal bool IsUnder(Transform ancestor)
        {
            return ReferenceEquals(this, ancestor) || parentT != null && parentT.IsUnder(ancestor);
        }

        // AddComponent<RectTransform>: the object's Transform becomes a RectTransform, children and place kept.
        internal RectTransform ToRect()
        {
            RectTransform r = this as RectTransform;
            if (r != null)
            {
                return r;
            }
            r = new RectTransform();
            r.go = go;
            r.awoken = true;
            r.localPosition = localPosition;
            r.localRotation = localRotation;
            r.localScale = localScale;
            r.parentT = parentT;
            r.children = children;
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(this)] = r;
            }
            foreach (Transform c in children)
            {
                c.parentT = r;
            }
            go.components[0] = r;
            destroyed = true;
            return r;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
