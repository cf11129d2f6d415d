/*
 * Pulses and spins a UI element: three easers in a coroutine scale it from startScale to endScale
 * and back down, while it spins through a number of full turns across both phases. A start
 * requested while the object is inactive is deferred until OnEnable. Disabling stops the animation
 * and resets scale and Z rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MpGemAnimation : MonoBehaviour {

    public EasingFunctions.EaseType AnimationUpEaseMethod;			// The easing method fpr scale up
    public EasingFunctions.EaseType AnimationDownEaseMethod;			// The easing method fpr scale down
    public EasingFunctions.EaseType AnimationSpinEaseMethod;			// The easing method for spin


    public float AnimationUpTime;			// The time for the scaling from start to end
    public float AnimationDownTime;			// The time for the scaling from end to start
    public float AnimationDelay;			// The delay
    public int GemAnimationSpins;

    public float startScale;				// The starting scale
    public float endScale;					// The ending scale

    private FloatEaser upEaser;				// Up method
    private FloatEaser downEaser;			// down method
    private FloatEaser spinEaser;			// spin method

    private RectTransform rTrans;	
    
    public bool debugTest;

    private bool playOnEnable;
    private bool isInit;

    void Awake() {
        upEaser = new FloatEaser(AnimationUpEaseMethod);
        downEaser = new FloatEaser(AnimationDownEaseMethod);
        spinEaser = new FloatEaser(AnimationSpinEaseMethod);
        rTrans = GetComponent<RectTransform>();
        isInit = true; 
    }

    void OnEnable() {
        if (playOnEnable) {
            playOnEnable = false;
            StartAnimation();
        }
    }

    public void StartAnimation() {
        // Coroutines can't start on an inactive object, so the request is remembered and replayed
        // in OnEnable.
        if (!this.isActiveAndEnabled) {
            playOnEnable = true;
            return;
        }
        StopAllCoroutines();
        StartCoroutine(AnimationCoroutine());
    }

    public void StartAnimation(float delay) {
        AnimationDelay = delay;
        StartAnimation();
    }

    public void StopAnimation() {
        // Skips the reset until Awake has cached the RectTransform.
        if (!isInit)
            return;

        StopAllCoroutines();
        rTrans.localScale = new Vector3(startScale, startScale, startScale);
        rTrans.localEulerAngles = new Vector3(rTrans.localEulerAngles.x, rTrans.localEulerAngles.y, 0f);
    }

    IEnumerator AnimationCoroutine() {

        upEaser.Start(startScale, endScale, AnimationUpTime, AnimationDelay);
        // The down phase is delayed by the up time plus the delay so it begins as the up phase
        // ends, and the spin spans both phases. For example, delay 0.2, up 0.3 and down 0.5 make
        // the down phase start at 0.5 and the spin last 0.8 from 0.2.
        downEaser.Start(endScale, startScale, AnimationDownTime, AnimationUpTime + AnimationDelay);
        spinEaser.Start(0f, 360f*GemAnimationSpins, AnimationUpTime + AnimationDownTime, AnimationDelay);

        float nScale = 0f;
        float nRot = 0f;

        while (true) {

            if (upEaser.Finished) {
                nScale = downEaser.GetCurrentValue();
            } else {
                nScale = upEaser.GetCurrentValue();
            }

            nRot = spinEaser.GetCurrentValue();

            rTrans.localScale = new Vector3(nScale, nScale, nScale);
            rTrans.localEulerAngles = new Vector3(rTrans.localEulerAngles.x, rTrans.localEulerAngles.y, nRot);

            // The loop ends once the down easer finishes, after its final value has been applied.
            if (downEaser.Finished)
                break;

            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    
    void Update(){
        // Setting debugTest in the inspector rebuilds the easers and replays the animation once.
        if (debugTest) {
            debugTest = false;
            Awake();
            StartAnimation();
        } 
    }

    void OnDisable() {
        StopAnimation();
    }


    
}
