/*
 * Slides a UI element's anchored position between a hidden and a visible point with easing, and
 * after showing it waits and then slides back out by itself. Show and Hide each stop any running
 * coroutine first, so a new call cancels the animation in progress. Each animation starts from
 * wherever the element is at that moment. Setting DebugTestAnimation in the inspector triggers a
 * single Show from Update.
 */
using UnityEngine;
using System.Collections;

public class PopupAnimation : MonoBehaviour
{
    public bool Visible { get; private set; }

    public float AnimationTimeShow = 0.5f;
    public float AnimationTimeHide = 0.3f;

    public EasingFunctions.EaseType PopupShowEaseType;
    public EasingFunctions.EaseType PopupHideEaseType;

    public float AnimationHideDelay = 2f;

    public Vector3 HiddenPosition;
    public Vector3 VisiblePosition;

    public bool DebugTestAnimation;

    private Vector3Easer ShowEaser;
    private Vector3Easer HideEaser;

    private RectTransform myRectTransform;

    // Use this for initialization
    void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
        ShowEaser = new Vector3Easer(PopupShowEaseType);
        HideEaser = new Vector3Easer(PopupHideEaseType);
        Visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (DebugTestAnimation)
        {
            DebugTestAnimation = false;
            Show();
        }
    }

    public void Show()
    {
        StopAllCoroutines();
        StartCoroutine(ShowRoutine());
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(HideRoutine());
    }


    private IEnumerator ShowRoutine()
    {
        // Starting from the current position rather than HiddenPosition means a Show that
        // interrupts a Hide eases on from the midway point.
        ShowEaser.Start(myRectTransform.anchoredPosition, VisiblePosition, AnimationTimeShow);
        while (!ShowEaser.Finished)
        {
            myRectTransform.anchoredPosition = ShowEaser.GetCurrentValue();
            yield return new WaitForEndOfFrame();
        }

        // The popup stays for AnimationHideDelay seconds (2 by default) and then hides itself.
        // Calling Show or Hide during this wait stops the routine, so the scheduled hide is
        // dropped.
        yield return new WaitForSeconds(AnimationHideDelay);
        StartCoroutine(HideRoutine());

        yield return null;
    }

    private IEnumerator HideRoutine()
    {
        HideEaser.Start(myRectTransform.anchoredPosition, HiddenPosition, AnimationTimeHide);
        while (!HideEaser.Finished)
        {
            myRectTransform.anchoredPosition = HideEaser.GetCurrentValue();
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

}
