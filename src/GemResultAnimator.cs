using UnityEngine;

/// <summary>
/// A gem of the solo result screen: it stays hidden for Delay seconds, then scales up from nothing
/// to its own size.
/// </summary>
public class GemResultAnimator : MonoBehaviour
{
	public float Delay;
	public float AnimationTime = 0.4f;
	public EasingFunctions.EaseType AnimationEaseMethod = EasingFunctions.EaseType.BackEaseOut;

	private Vector3Easer scaleEaser;
	private Vector3 originalScale;
	private bool animating;

	void Awake()
	{
		originalScale = transform.localScale;
		scaleEaser = new Vector3Easer(AnimationEaseMethod);
	}

	public void StartAnimation()
	{
		transform.localScale = Vector3.zero;
		scaleEaser.Start(Vector3.zero, originalScale, AnimationTime, Delay);
		animating = true;
	}

	void Update()
	{
		if (!animating)
			return;
		transform.localScale = scaleEaser.GetCurrentValue();
		animating = !scaleEaser.Finished;
	}
}
