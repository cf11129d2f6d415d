/*
 * Makes an object pulse by easing its scale up to pulseMax and back down to pulseStart, in a loop,
 * while pulsing is on. Synchronized objects share the static MasterSync. The first synchronized
 * pulser that finds no active master becomes the master and runs the easing. The others copy its
 * CurrentValue to their own scale each frame. A Pulse request made while the object is inactive is
 * stored and replayed from Update once the object is active. Disabling the object stops the loop
 * and resets the scale.
 */
using UnityEngine;
using System.Collections;

public class PulseButtonAnimation : MonoBehaviour
{

    public bool IsPulsing
    {
        get;
        private set;
    }

    public float CurrentValue
    {
        get;
        private set;
    }

    public EasingFunctions.EaseType AnimationPulseUpEaseMethod;
    public EasingFunctions.EaseType AnimationPulseDownEaseMethod;

    public float pulseUpTime = 0.2f;
    public float pulseDownTime = 0.15f;

    public float pulseStart = 1.0f;
    public float pulseMax = 1.3f;

    public bool Synchronized;

    /// <summary>
    /// Shared across all instances and cleared when its owner stops pulsing. A synchronized
    /// follower then takes the role on its next loop check.
    /// </summary>
    public static PulseButtonAnimation MasterSync;

    private FloatEaser upEaser;
    private FloatEaser downEaser;

    private Coroutine pulseRoutine;

    private bool pulseOnEnable;
    private bool pulseOnEnableVal;

    // Use this for initialization
    void Awake()
    {
        upEaser = new FloatEaser(AnimationPulseUpEaseMethod);
        downEaser = new FloatEaser(AnimationPulseDownEaseMethod);
        IsPulsing = false;
    }

    public void Pulse(bool val)
    {
        // A coroutine can't be started on an inactive object, so the request is remembered. Only
        // the latest request is kept.
        if (!gameObject.activeInHierarchy)
        {
            pulseOnEnable = true;
            pulseOnEnableVal = val;
            return;
        }

        pulseOnEnable = false;

        // Asking for the current state does nothing, so a cycle that is already running is not
        // restarted.
        if (IsPulsing == val)
        {
            return;
        }
        IsPulsing = val;

        if (val)
        {
            if (pulseRoutine != null)
            {
                StopCoroutine(pulseRoutine);
                pulseRoutine = null;
            }
            if (pulseRoutine == null)
            {
                pulseRoutine = StartCoroutine(PulseCycle());
            }
        }
        else
        {
            // Switching off does not stop the coroutine. The loop ends when it next checks
            // IsPulsing: a master finishes its current up and down ease first, while a follower
            // stops after one frame. The loop then resets the scale.
            if (MasterSync == this)
            {
                MasterSync = null;
            }
        }
    }

    private IEnumerator PulseCycle()
    {
        while (IsPulsing)
        {
            // A master that has stopped pulsing counts as absent, so any synchronized pulser can
            // claim the role.
            if (MasterSync == null || MasterSync.IsPulsing == false)
            {
                if (Synchronized)
                {
                    MasterSync = this;
                }
            }
            // Followers do no easing of their own; they mirror the master's value once per frame.
            if (Synchronized && MasterSync != this)
            {
                transform.localScale = new Vector3(MasterSync.CurrentValue, MasterSync.CurrentValue, MasterSync.CurrentValue);
                yield return new WaitForEndOfFrame();
            }
            else
            {
                upEaser.Start(pulseStart, pulseMax, pulseUpTime);
                while (!upEaser.Finished)
                {
                    CurrentValue = upEaser.GetCurrentValue();
                    transform.localScale = new Vector3(CurrentValue, CurrentValue, CurrentValue);
                    yield return new WaitForEndOfFrame();
                }

                downEaser.Start(pulseMax, pulseStart, pulseDownTime);
                while (!downEaser.Finished)
                {
                    CurrentValue = downEaser.GetCurrentValue();
                    transform.localScale = new Vector3(CurrentValue, CurrentValue, CurrentValue);
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        // A follower stops with the master's scale, so the start scale is set back here.
        transform.localScale = new Vector3(pulseStart, pulseStart, pulseStart);
        if (MasterSync == this)
        {
            MasterSync = null;
        }
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (pulseOnEnable)
        {
            Pulse(pulseOnEnableVal);
            pulseOnEnable = false;
        }
    }

    void OnDisable()
    {
        // Stopping the coroutine here skips the reset after its loop, so the scale is set back to
        // pulseStart directly. Clearing IsPulsing lets a later Pulse(true) start a new cycle.
        if (pulseRoutine != null)
        {
            StopCoroutine(pulseRoutine);
            pulseRoutine = null;
            transform.localScale = new Vector3(pulseStart, pulseStart, pulseStart);
        }
        IsPulsing = false;
    }
}
