/*
 * Eases a number from 0 to the given end value over AnimationTime and writes it to the Text with
 * one decimal every frame until the easer finishes; disabling resets the text to "0.0" and stops
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeTextAnimator : MonoBehaviour {

	public EasingFunctions.EaseType AnimationEaseMethod;
	public float AnimationTime;

	private Text textToAnimate;
	private FloatEaser TextEaser;
	private bool started;

	void Awake() {
		TextEaser = new FloatEaser(AnimationEaseMethod);
		textToAnimate = GetComponent<Text>();
	}

	public void StartAnimation(float endValue) {
		TextEaser.Start(0,endValue,AnimationTime);
		started = true;
	}

	public void ForceStop() {
		started = false;
	}

	void OnDisable() {
		textToAnimate.text = "0.0";
		ForceStop();
	}

	void LateUpdate() {
		if (!started) return;
		textToAnimate.text = TextEaser.GetCurrentValue().ToString("0.0");
		if (TextEaser.Finished) {
			started = false;
		}



	}

}
