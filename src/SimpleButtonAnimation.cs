/*
 * Eases a RectTransform's anchored position, or the transform's local scale, from StartPosition to
 * EndPosition over AnimationTime after waiting DelayTime. It uses real time, so it does not depend
 * on Time.timeScale. StartButtonAnimation arms the animation, and targetReached ends it. With
 * ReverseOnEnd it plays once backwards after reaching the end, with its own delay, and then stops.
 */
using UnityEngine;

public class SimpleButtonAnimation : MonoBehaviour
{
    public enum BAnimationType
    {
        Scale,
        Position,
        Rotation
    }

    public BAnimationType AnimationType = BAnimationType.Position;

    /// <summary>
    /// With the default of float.Epsilon, the first started frame already passes AnimationTime and
    /// jumps straight to the end value.
    /// </summary>
    public float AnimationTime = float.Epsilon;

    public bool AnimateOnEnable = true;
    public bool InitValOnEnable = true;

    public EasingFunctions.EaseType AnimationEaseMethod;

    public Vector3 EndPosition;
    public Vector3 StartPosition;

    public float DelayTime;

    public bool ReverseOnEnd;
    private bool targetReached;
    private bool started;

    private float startTime;
    private float frameDelay;
    private float constantTime;

    private EasingFunctions.Ease easeMethod;

    private bool reversed;

    private RectTransform mRect;

    /// <summary>
    /// ePos and sPos swap the two endpoints while reversed, so Update can ease back without copying
    /// any positions.
    /// </summary>
    private Vector3 ePos
    {
        get
        {
            if (reversed)
            {
                return StartPosition;
            }
            return EndPosition;
        }
    }

    private Vector3 sPos
    {
        get
        {
            if (reversed)
            {
                return EndPosition;
            }
            return StartPosition;
        }
    }

    void Awake()
    {
        mRect = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        easeMethod = EasingFunctions.EaseFunction[AnimationEaseMethod];
        targetReached = true;
        reversed = false;
        if (AnimateOnEnable)
        {
            StartButtonAnimation();
        }
        // With both flags set, the animation is armed first and the start value is written
        // immediately, so the element sits at StartPosition during the delay.
        if (InitValOnEnable)
        {
            UpdateValue(sPos);
        }
    }

    public void StartButtonAnimation()
    {
        started = false;
        targetReached = false;
        startTime = Time.realtimeSinceStartup;
        easeMethod = EasingFunctions.EaseFunction[AnimationEaseMethod];
    }

    void UpdateValue(Vector3 Value)
    {
        switch (AnimationType)
        {
            case BAnimationType.Scale:
                transform.localScale = Value;
                break;
            case BAnimationType.Position:
                mRect.anchoredPosition = Value;
                break;
            case BAnimationType.Rotation:
                break;
            default:
                break;
        }
    }

    void Update()
    {
        if (targetReached)
        {
            return;
        }

        constantTime = Time.realtimeSinceStartup;

        if (!started && constantTime - startTime >= DelayTime)
        {
            started = true;
            // Carries the time by which this frame overshot DelayTime into the animation. With
            // DelayTime 0.5 and the first check at 0.52 s, the ease starts at 0.02 s.
            frameDelay = (constantTime - startTime) - DelayTime;
            startTime = constantTime;
        }

        if (!started)
        {
            return;
        }

        float currentTime = (constantTime - startTime) + frameDelay;

        if (currentTime >= AnimationTime)
        {
            targetReached = true;
            // Clamped so that the last frame evaluates the ease at its full duration.
            currentTime = AnimationTime;
        }

        // Each axis is eased separately with the arguments (time, start, change, duration).
        float newX = easeMethod(currentTime, sPos.x, ePos.x - sPos.x, AnimationTime);
        float newY = easeMethod(currentTime, sPos.y, ePos.y - sPos.y, AnimationTime);
        float newZ = easeMethod(currentTime, sPos.z, ePos.z - sPos.z, AnimationTime);

        UpdateValue(new Vector3(newX, newY, newZ));

        if (targetReached && ReverseOnEnd)
        {
            if (reversed)
            {
                reversed = false;
                return;
            }
            reversed = true;
            StartButtonAnimation();
        }
    }
}
