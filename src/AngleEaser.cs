/// <summary>
/// A FloatEaser for angles in degrees: it turns the short way round, so the end value may lie a
/// whole turn away from the given one (90 to 0 goes down to 0, 270 to 0 goes up to 360).
/// </summary>
public class AngleEaser : FloatEaser
{
	public AngleEaser(EasingFunctions.EaseType easeType) : base(easeType)
	{
	}

	public override void Start(float from, float to, float duration, float delay = 0f)
	{
		float delta = (to - from) % 360f;
		if (delta > 180f)
			delta -= 360f;
		else if (delta < -180f)
			delta += 360f;
		base.Start(from, from + delta, duration, delay);
	}
}
