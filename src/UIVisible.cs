/*
 * Shifts each row sideways by a sine of its sibling index plus the parent ScrollRect's scroll
 * position, so rows sway as the list scrolls. The scroll position and canvas height are static:
 * the first Update in a frame samples them for every instance, and LateUpdate clears cached so the
 * next frame samples them again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVisible : MonoBehaviour {
    public int index { get; private set; }

    public RectTransform canvasRect;
    public RectTransform panel;

    public bool trip;

    private float rowBottom;
    private float rowTop;
    private const float MaxSkew = 90f;
    private const float PeriodMultiplier = 0.4f;
    private const float DrugTrippingFactor = 1.5f;
    private static bool cached = false;
    private float xstartPos;

    private float offset;

    private ScrollRect pScroll;
    private RectTransform rectTrans;

    private float nOffset;

    private static float pscrollNormalizedPos;
    private static float canvasRectHeight;

    void Start() {
        nOffset = 825.0f;
        index = transform.GetSiblingIndex();
        rectTrans = GetComponent<RectTransform>();
        // The row bounds are fixed in Start from the anchored y minus a constant offset; later
        // layout changes are not reflected.
        rowTop = (rectTrans.anchoredPosition.y - 72.88f);
        rowBottom = (rectTrans.anchoredPosition.y - 72.88f - rectTrans.rect.height);
        pScroll = GetComponentInParent<ScrollRect>();
        xstartPos = rectTrans.anchoredPosition.x;
    }

    public bool IsVisibleInScrollRect(float verticalAnchoredPos) {
        float top = rowTop + verticalAnchoredPos;
        float bottom = rowBottom + verticalAnchoredPos;

        // Example: with canvas height 1000, a row is hidden when its top is below -1256 or its
        // bottom is above 0.
        if (top < -canvasRectHeight - 256.0f || bottom > 0.0f) {
            return false;
        }

        return true;
    }

    void Update() {
        if (!cached) {
            pscrollNormalizedPos = pScroll.verticalNormalizedPosition;
            canvasRectHeight = canvasRect.rect.height;
            cached = true;
        }
    }

    void LateUpdate() {
        offset = pscrollNormalizedPos * nOffset;

        // Example: index 2 at scroll 0 gives sin(0.8)·90 ≈ 64.6, so the row moves 64.6 left; a
        // 0.01 scroll change shifts the phase by 3.3 radians.
        float panelskew = Mathf.Sin((index + offset) * PeriodMultiplier) * MaxSkew;
        rectTrans.anchoredPosition = new Vector2(xstartPos - panelskew, rectTrans.anchoredPosition.y);
        
        cached = false;
    }
}
