/*
 * Holds a table from EaseType to a tween curve. A caller looks a curve up in EaseFunction and
 * calls it with the elapsed time t, start b, change c and duration d, getting b at t = 0 and b + c
 * at t = d. t is not clamped, so times outside 0..d extend the formula, and d must be non-zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Easing curves in Penner's form: t time since start, b begin value, c change, d duration.
/// </summary>
public class EasingFunctions
{
	public enum EaseType
	{
		Linear,
		QuadEaseIn,
		QuadEaseOut,
		CubicEaseOut,
		ExpoEaseIn,
		ExpoEaseOut,
		SineEaseInOut,
		BackEaseOut,
		BounceEaseOut
	}

	public delegate float Ease(float t, float b, float c, float d);

	public static Dictionary<EaseType, Ease> EaseFunction = new Dictionary<EaseType, Ease>
	{
		{ EaseType.Linear, (t, b, c, d) => c * t / d + b },
		{ EaseType.QuadEaseIn, (t, b, c, d) => { t /= d; return c * t * t + b; } },
		{ EaseType.QuadEaseOut, (t, b, c, d) => { t /= d; return -c * t * (t - 2f) + b; } },
		{ EaseType.CubicEaseOut, (t, b, c, d) => { t = t / d - 1f; return c * (t * t * t + 1f) + b; } },
		{ EaseType.ExpoEaseIn, (t, b, c, d) => t == 0f ? b : c * (float)Math.Pow(2.0, 10.0 * (t / d - 1f)) + b },
		{ EaseType.ExpoEaseOut, (t, b, c, d) => t == d ? b + c : c * (1f - (float)Math.Pow(2.0, -10.0 * t / d)) + b },
		{ EaseType.SineEaseInOut, (t, b, c, d) => -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b },
		// Overshoots the end by about 10% before settling.
		{ EaseType.BackEaseOut, (t, b, c, d) => { t = t / d - 1f; return c * (t * t * (2.70158f * t + 1.70158f) + 1f) + b; } },
		{ EaseType.BounceEaseOut, BounceEaseOut }
	};

	static float BounceEaseOut(float t, float b, float c, float d)
	{
		t /= d;
		// The branches are parabolas scaled by 7.5625 (2.75 squared). Each one touches 1 at its
		// ends and dips to 0.75, 0.9375 and 0.984375 between them. For t/d = 0.5 the second branch
		// gives 0.75 + 7.5625 × 0.0455² ≈ 0.766, so b + 0.766c.
		if (t < 1f / 2.75f)
			return c * (7.5625f * t * t) + b;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}
}
