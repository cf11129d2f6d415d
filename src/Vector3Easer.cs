using UnityEngine;

/// <summary>
/// Eases a Vector3 like FloatEaser eases a float: all three axes follow the same curve.
/// </summary>
public class Vector3Easer
{
	private FloatEaser progress;
	private Vector3 startValue;
	private Vector3 endValue;

	public Vector3Easer(EasingFunctions.EaseType easeType)
	{
		progress = new FloatEaser(easeType);
	}

	public void Start(Vector3 from, Vector3 to, float duration, float delay = 0f)
	{
		startValue = from;
		endValue = to;
		progress.Start(0f, 1f, duration, delay);
	}

	public void Stop()
	{
		progress.Stop();
	}

	public bool Finished
	{
		get { return progress.Finished; }
	}

	public Vector3 GetCurrentValue()
	{
		return startValue + (endValue - startValue) * progress.GetCurrentValue();
	}
}
