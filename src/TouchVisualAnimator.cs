/*
 * Plays a short pop effect at a world position. Animate puts the image over that point on the
 * canvas, then a coroutine grows it from MinScale to MaxScale while fading it in, shrinks it back
 * while fading it out, and hides it. Fresh easers and StopAllCoroutines on every call make a new
 * touch restart the effect from the beginning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class TouchVisualAnimator : MonoBehaviour {
	public float StartAnimationTime = 0.1f;
	public float EndAnimationTime = 0.1f;
	public float StartAlphaAnimationTime = 0.1f;
	public float EndAlphaAnimationTime = 0.1f;
	public float MaxScale = 1.0f;

	public Camera mCam;
	public RectTransform ToScale;
	public RectTransform canvasRectT;

	public EasingFunctions.EaseType AnimationStartEaseMethod;
	public EasingFunctions.EaseType AnimationEndEaseMethod;
	public EasingFunctions.EaseType AlphaEaseMethod;

	public float MinScale;

	private FloatEaser TVScaleEaserStart;
	private FloatEaser TVScaleEaserEnd;
	private FloatEaser AlphaEaser;

	private Image helperImage;

	/// <summary>
	/// ForceStop hides the image until the first Animate call.
	/// </summary>
	void Awake() {
		helperImage = ToScale.GetComponent<Image>();
		StopAllCoroutines();
		TVScaleEaserStart = new FloatEaser(AnimationStartEaseMethod);
		TVScaleEaserEnd = new FloatEaser(AnimationEndEaseMethod);
		AlphaEaser = new FloatEaser(AlphaEaseMethod);
		ForceStop();
	}

	public void Animate(Vector3 nPosition, Sprite changeTo) {
		StopAllCoroutines();
		TVScaleEaserStart = new FloatEaser(AnimationStartEaseMethod);
		TVScaleEaserEnd = new FloatEaser(AnimationEndEaseMethod);
		AlphaEaser = new FloatEaser(AlphaEaseMethod);


		helperImage.sprite = changeTo;



		Vector3 viewportPosition = mCam.WorldToViewportPoint(nPosition);

		// Maps viewport coordinates (0 to 1) to an offset from the canvas centre. Example: canvas
		// width 1000 and viewport x 0.75 give 750 - 500 = 250.
		ToScale.anchoredPosition = new Vector3(viewportPosition.x * canvasRectT.sizeDelta.x - (canvasRectT.sizeDelta.x * 0.5f),
															  viewportPosition.y * canvasRectT.sizeDelta.y - (canvasRectT.sizeDelta.y * 0.5f));
		StartCoroutine(StartAnimate());



	}

	public void ForceStop() {
		StopAllCoroutines();
		helperImage.enabled = false;
	}

	IEnumerator StartAnimate() {
		helperImage.enabled = true; 
		// Alpha and scale start at zero so nothing appears before the first eased frame.
		helperImage.color = new Color(helperImage.color.r, helperImage.color.g, helperImage.color.b, 0.0f);
		ToScale.localScale = new Vector3(0, 0, 0);
		TVScaleEaserStart.Start(MinScale,MaxScale, StartAnimationTime);
		AlphaEaser.Start(0.0f, 1.0f, StartAlphaAnimationTime);
		// Waits a frame before each read; each phase ends when its scale easer finishes, whatever
		// the state of the alpha easer.
		do {
			yield return new WaitForEndOfFrame();
			float nVal = TVScaleEaserStart.GetCurrentValue();
			ToScale.localScale = new Vector3(nVal, nVal, 1);
			helperImage.color = new Color(helperImage.color.r, helperImage.color.g, helperImage.color.b, AlphaEaser.GetCurrentValue());
		} while (!(TVScaleEaserStart.Finished));

		TVScaleEaserEnd.Start(MaxScale, MinScale, EndAnimationTime);
		AlphaEaser.Start(1.0f, 0.0f, EndAlphaAnimationTime);
		do {
			yield return new WaitForEndOfFrame();
			float nVal = TVScaleEaserEnd.GetCurrentValue();
			ToScale.localScale = new Vector3(nVal, nVal, 1);
			helperImage.color = new Color(helperImage.color.r, helperImage.color.g, helperImage.color.b, AlphaEaser.GetCurrentValue());
		} while (!(TVScaleEaserEnd.Finished));
		helperImage.enabled = false;
		yield return null;
	}
}
