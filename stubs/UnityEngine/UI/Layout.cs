// Stand-in for the Unity UI's layout components (UnityEngine.UI), for running the game's scripts without Unity.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredHeight = -1f;

        // Negative means unset. A change lays out the parent's layout group again.
        public float preferredHeight
        {
            get { return m_PreferredHeight; }
            set
            {
                if (m_PreferredHeight == value)
                    return;
                m_PreferredHeight = value;
                LayoutGroup group = transform.parent != null ? transform.parent.GetComponent<LayoutGroup>() : null;
                if (group != null)
                    group.SetDirty();
            }
        }
    }

    // Lays out its children at the end of the frame in which it was enabled or marked dirty:
    // horizontal input, horizontal layout, vertical input, vertical layout, as Unity's rebuild does.
    public abstract class LayoutGroup : UIBehaviour
    {
        List<RectTransform> m_RectChildren = new List<RectTransform>();
        bool rebuildPending;

        // The RectTransform children on active objects, gathered by CalculateLayoutInputHorizontal.
        protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform child in transform)
            {
                RectTransform rect = child.GetComponent<RectTransform>();
                if (rect != null && child.gameObject.activeInHierarchy)
                    m_RectChildren.Add(rect);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            rebuildPending = false;
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange() { SetDirty(); }
        protected virtual void OnTransformChildrenChanged() { SetDirty(); }
        protected override void OnTransformParentChanged() { SetDirty(); }

        protected internal void SetDirty()
        {
            if (!IsActive() || rebuildPending)
                return;
            rebuildPending = true;
            StartCoroutine(RebuildAtEndOfFrame());
        }

        IEnumerator RebuildAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            rebuildPending = false;
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    // Stacks the children from the top edge down, each as tall as its LayoutElement's preferred
    // height or else its own rect; the horizontal placement is left as it is.
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }

        public override void SetLayoutVertical()
        {
            float top = 0f;
            foreach (RectTransform child in rectChildren)
            {
                LayoutElement element = child.GetComponent<LayoutElement>();
                float height = element != null && element.preferredHeight >= 0f ? element.preferredHeight : child.rect.height;
                child.anchorMin = new Vector2(child.anchorMin.x, 1f);
                child.anchorMax = new Vector2(child.anchorMax.x, 1f);
                child.sizeDelta = new Vector2(child.sizeDelta.x, height);
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, -top - height * (1f - child.pivot.y));
                top += height;
            }
        }
    }
}
