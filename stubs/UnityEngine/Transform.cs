// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine), for running the game's scripts without Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // World values are composed down the tree from each level's local position, rotation and scale.
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
        internal virtual void SetLocalPosition(Vector3 value) { m_LocalPosition = value; }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        // Ignores the skew that rotated non-uniform scales give, as Unity's lossyScale does.
        public Vector3 lossyScale { get { return parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale); } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return parentT == null ? p : parentT.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentT != null)
                point = parentT.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(m_LocalRotation) * (point - localPosition);
            return new Vector3(p.x / m_LocalScale.x, p.y / m_LocalScale.y, p.z / m_LocalScale.z);
        }

        // Around the local axes.
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Transform parent { get { return parentT; } set { SetParent(value); } }

        internal Transform root { get { return parentT == null ? this : parentT.root; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        // worldPositionStays keeps the world position, rotation and scale; otherwise the local
        // values (for a RectTransform its anchored layout values) are kept.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Unlike Unity, which refuses to make a Transform a child of its own descendant, this
            // stub has no check against that, so such a call would link a loop into the tree.
            if ((object)p == parentT)
                return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Transform old = parentT;
            if (old != null)
                old.children.Remove(this);
            parentT = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p != null)
                {
                    Vector3 ps = p.lossyScale;
                    scale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
                }
                m_LocalScale = scale;
            }
            EngineHost.ParentChanged(this, old);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        // A root counts as 0.
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root object stays where it is. In Unity a root's sibling index orders it among the
            // scene's root objects.
            if (parentT == null)
                return;
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
            EngineHost.SendToObject(parentT.gameObject, "OnTransformChildrenChanged");
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        // Walks the children by index, as Unity does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        // The same place in the tree, as a RectTransform (GameObject.AddComponent<RectTransform>).
        internal RectTransform ReplaceWithRectTransform()
        {
            RectTransform rt = new RectTransform();
            rt.gameObject = gameObject;
            rt.parentT = parentT;
            rt.children = children;
            foreach (Transform c in children)
                c.parentT = rt;
            if (parentT != null)
                parentT.children[parentT.children.IndexOf(this)] = rt;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.localPosition = m_LocalPosition;
            destroyed = true;
            return rt;
        }
    }

    // The rect is sizeDelta plus the anchors' share of the parent rect; the local position is the
    // anchor reference point (the pivot's spot between the anchors) plus anchoredPosition.
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchoredPosition;
        [SerializeField] float m_Z;

        internal RectTransform() { }

        public Rect rect
        {
            get
            {
                float w = sizeDelta.x, h = sizeDelta.y;
                RectTransform p = parentT as RectTransform;
                if (p != null)
                {
                    Rect pr = p.rect;
                    w += pr.width * (anchorMax.x - anchorMin.x);
                    h += pr.height * (anchorMax.y - anchorMin.y);
                }
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        Vector2 AnchorReference()
        {
            RectTransform p = parentT as RectTransform;
            if (p == null)
                return Vector2.zero;
            Rect pr = p.rect;
            return new Vector2(pr.x + pr.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                pr.y + pr.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 a = AnchorReference();
            return new Vector3(a.x + anchoredPosition.x, a.y + anchoredPosition.y, m_Z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 a = AnchorReference();
            anchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
            m_Z = value.z;
        }
    }
}
