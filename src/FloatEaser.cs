using UnityEngine;

/// <summary>
/// Eases a value from start to end over duration, beginning after delay, on the real-time clock;
/// the owner polls GetCurrentValue each frame until Finished, which turns true once the end value
/// has been given. An easer never started counts as finished.
/// </summary>
public class FloatEaser
{
	private EasingFunctions.Ease easeMethod;
	private float startValue;
	private float endValue;
	private float duration;
	private float startTime;
	private bool stopped = true;

	public FloatEaser(EasingFunctions.EaseType easeType)
	{
		easeMethod = EasingFunctions.EaseFunction[easeType];
	}

	public virtual void Start(float from, float to, float duration, float delay = 0f)
	{
		startValue = from;
		endValue = to;
		this.duration = duration;
		startTime = Time.realtimeSinceStartup + delay;
		stopped = false;
	}

	public void Stop()
	{
		stopped = true;
	}

	public bool Finished
	{
		get { return stopped; }
	}

	/// <summary>
	/// The start value until the delay has passed, the end value once the duration has passed.
	/// </summary>
	public float GetCurrentValue()
	{
		float t = Time.realtimeSinceStartup - startTime;
		if (t <= 0f)
			return startValue;
		if (t >= duration)
		{
			stopped = true;
			return endValue;
		}
		return easeMethod(t, startValue, endValue - startValue, duration);
	}
}
