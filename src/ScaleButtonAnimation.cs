/*
 * Scales a button toward sPressed while the pointer is down, and back to sNormal when the pointer
 * is released or leaves. Both are skipped when the Button component is not interactable. Each new
 * animation stops the previous one and starts from the current scale. Its duration is scaled by
 * the ratio of the current x scale to the target x scale. isUp and pointerOut defer a release that
 * comes before the press animation has finished: LateUpdate runs the scale-down once the press
 * completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class ScaleButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public EasingFunctions.EaseType AnimationEnterEaseMethod = EasingFunctions.EaseType.ExpoEaseOut;
    public EasingFunctions.EaseType AnimationExitEaseMethod = EasingFunctions.EaseType.ExpoEaseOut;

    public Vector3 sNormal;
    public Vector3 sPressed;

    public float AnimationDuration = 0.15f;

    private Vector3Easer V3Easer;

    private Coroutine currentCoroutine;

    private Button buttonRef;

    private float normalizedTime;

    private bool pointerOut;

    private bool isUp;

    // Use this for initialization
    void Awake()
    {
        transform.localScale = sNormal;
        V3Easer = new Vector3Easer(AnimationEnterEaseMethod);

        isUp = true;
        pointerOut = true;
    }

    void Start()
    {
        buttonRef = GetComponent<Button>();
    }

    void OnDisable()
    {
        transform.localScale = sNormal;
    }

    public void OnPointerDown(PointerEventData pEventData)
    {
        isUp = false;
        pointerOut = false;

        if (buttonRef != null && !buttonRef.IsInteractable())
        {
            return;
        }

        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        // With sNormal x = 1, sPressed x = 1.2 and a duration of 0.15, pressing from rest gives a
        // ratio of 1 / 1.2 ≈ 0.83, so the press takes about 0.125 seconds.
        normalizedTime = transform.localScale.x / sPressed.x;
        currentCoroutine = StartCoroutine(StartAnimation(transform.localScale, sPressed, AnimationDuration * normalizedTime, true));
    }

    public void OnPointerUp(PointerEventData pEventData)
    {
        ScaleDown(pEventData);
    }


    public void OnPointerExit(PointerEventData pEventData)
    {
        ScaleDown(pEventData);
    }

    private void ScaleDown(PointerEventData pEventData)
    {
        pointerOut = true;

        if (buttonRef != null && !buttonRef.IsInteractable())
        {
            return;
        }

        if (!isUp)
        {
            return;
        }

        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        // Here the ratio is the current scale over the normal scale, so releasing at 1.2 against 1
        // takes 1.2 × 0.15 = 0.18 seconds.
        normalizedTime = transform.localScale.x / sNormal.x;
        currentCoroutine = StartCoroutine(StartAnimation(transform.localScale, sNormal, AnimationDuration * normalizedTime, false));
    }

    private IEnumerator StartAnimation(Vector3 vStart, Vector3 vEnd, float nTime, bool direction)
    {

        if (direction)
        {
            V3Easer = new Vector3Easer(AnimationEnterEaseMethod);
        }
        else
        {
            V3Easer = new Vector3Easer(AnimationExitEaseMethod);
        }
        V3Easer.Start(vStart, vEnd, nTime);

        if (!direction)
        {
            // Clearing isUp as a shrink begins makes ScaleDown ignore further up and exit events
            // until the next press animation completes.
            isUp = false;
        }

        while (!V3Easer.Finished)
        {
            transform.localScale = V3Easer.GetCurrentValue();
            yield return new WaitForEndOfFrame();
        }

        if (direction)
        {
            isUp = true;
        }

        yield return null;
    }

    void LateUpdate()
    {
        if (isUp && pointerOut)
        {
            OnPointerUp(null);
            // Cleared after the deferred release so that it runs only once.
            pointerOut = false;
        }
    }

}
