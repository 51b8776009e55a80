/*
 * Computes eased values for animation. Evaluate clamps the time to the span of the move and scales
 * it to a fraction x from 0 to 1. It maps x through the chosen curve, multiplies by the change and
 * adds the start. Each curve family is written once as an ease-in function, and Out and InOut
 * build the other two shapes from it by mirroring. Param defaults to a start of 0, a change of 0,
 * a duration of 1 and a Back value of 1.70158.
 */
using System;

namespace portwebview
{
	/// <summary>
	/// Easing curves: the value at time t of a move that starts at b, changes by c and lasts d
	/// (Back overshoots by s).
	/// </summary>
	public static class Easing
	{
		public enum Type
		{
			Linear,
			EaseInQuad, EaseOutQuad, EaseInOutQuad,
			EaseInCubic, EaseOutCubic, EaseInOutCubic,
			EaseInQuart, EaseOutQuart, EaseInOutQuart,
			EaseInQuint, EaseOutQuint, EaseInOutQuint,
			EaseInSine, EaseOutSine, EaseInOutSine,
			EaseInExpo, EaseOutExpo, EaseInOutExpo,
			EaseInCirc, EaseOutCirc, EaseInOutCirc,
			EaseInElastic, EaseOutElastic, EaseInOutElastic,
			EaseInBack, EaseOutBack, EaseInOutBack,
			EaseInBounce, EaseOutBounce, EaseInOutBounce
		}

		public class Param
		{
			public float b;
			public float c;
			public float d = 1f;
			public float s = 1.70158f;
		}

		public static float Evaluate(Type type, float t, Param p)
		{
			float b = p.b, c = p.c, d = p.d;
			// A duration of zero or less returns the end value at once, which also keeps t / d
			// from dividing by zero; any t at or past d ends exactly at b + c.
			if (d <= 0f || t >= d)
			{
				return b + c;
			}
			if (t <= 0f)
			{
				return b;
			}
			// Example: b = 10, c = 20, d = 2 and t = 0.5 give x = 0.25; EaseInQuad maps that to
			// 0.0625, so the result is 10 + 20 × 0.0625 = 11.25.
			float x = t / d;
			return b + c * Curve(type, x, p.s);
		}

		// The curve over x in 0..1, from 0 to 1.
		private static float Curve(Type type, float x, float s)
		{
			switch (type)
			{
			case Type.EaseInQuad: return x * x;
			case Type.EaseOutQuad: return 1f - (1f - x) * (1f - x);
			case Type.EaseInOutQuad: return InOut(x, v => v * v);
			case Type.EaseInCubic: return x * x * x;
			case Type.EaseOutCubic: return Out(x, v => v * v * v);
			case Type.EaseInOutCubic: return InOut(x, v => v * v * v);
			case Type.EaseInQuart: return x * x * x * x;
			case Type.EaseOutQuart: return Out(x, v => v * v * v * v);
			case Type.EaseInOutQuart: return InOut(x, v => v * v * v * v);
			case Type.EaseInQuint: return x * x * x * x * x;
			case Type.EaseOutQuint: return Out(x, v => v * v * v * v * v);
			case Type.EaseInOutQuint: return InOut(x, v => v * v * v * v * v);
			case Type.EaseInSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
			case Type.EaseOutSine: return (float)Math.Sin(x * Math.PI / 2);
			case Type.EaseInOutSine: return (float)(1 - Math.Cos(x * Math.PI)) / 2f;
			case Type.EaseInExpo: return ExpoIn(x);
			case Type.EaseOutExpo: return Out(x, ExpoIn);
			case Type.EaseInOutExpo: return InOut(x, ExpoIn);
			case Type.EaseInCirc: return CircIn(x);
			case Type.EaseOutCirc: return Out(x, CircIn);
			case Type.EaseInOutCirc: return InOut(x, CircIn);
			case Type.EaseInElastic: return ElasticIn(x);
			case Type.EaseOutElastic: return Out(x, ElasticIn);
			case Type.EaseInOutElastic: return InOut(x, ElasticIn);
			case Type.EaseInBack: return BackIn(x, s);
			case Type.EaseOutBack: return Out(x, v => BackIn(v, s));
			// The in-out form uses s × 1.525, which is about 2.5949 with the default s.
			case Type.EaseInOutBack: return InOut(x, v => BackIn(v, s * 1.525f));
			// Ease-in bounce is BounceOut mirrored in both time and value.
			case Type.EaseInBounce: return 1f - BounceOut(1f - x);
			case Type.EaseOutBounce: return BounceOut(x);
			case Type.EaseInOutBounce: return InOut(x, v => 1f - BounceOut(1f - v));
			// Linear, and any value outside the enum, land here and return x unchanged.
			default: return x;
			}
		}

		private static float Out(float x, Func<float, float> easeIn)
		{
			// Mirrors the ease-in curve through the point (0.5, 0.5); for cubic at x = 0.25 this
			// gives 1 − 0.75³ = 0.578125.
			return 1f - easeIn(1f - x);
		}

		private static float InOut(float x, Func<float, float> easeIn)
		{
			// The first half runs the ease-in at double speed, scaled into 0..0.5, and the second
			// half runs its mirror from 0.5 to 1, so both halves meet at 0.5. For quad at x = 0.25
			// the value is 0.5² / 2 = 0.125.
			return x < 0.5f ? easeIn(x * 2f) / 2f : 1f - easeIn((1f - x) * 2f) / 2f;
		}

		private static float ExpoIn(float x)
		{
			// At x = 0 the power would give 2^-10 ≈ 0.00098 rather than 0, so that end is forced
			// to exactly 0; at x = 1 the power is exactly 1.
			return x <= 0f ? 0f : (float)Math.Pow(2, 10 * (x - 1));
		}

		private static float CircIn(float x)
		{
			// x stays within 0..1 here, so 1 − x² is never negative.
			return 1f - (float)Math.Sqrt(1 - x * x);
		}

		private static float ElasticIn(float x)
		{
			// Both ends are fixed at exactly 0 and 1, so the formula, which gives a small nonzero
			// value at x = 0, runs only strictly inside the range.
			if (x <= 0f || x >= 1f)
			{
				return x <= 0f ? 0f : 1f;
			}
			// Subtracting period / 4 makes the sine −1 at x = 1, so the curve ends exactly at 1.
			const float period = 0.3f;
			return -(float)(Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1 - period / 4) * (2 * Math.PI) / period));
		}

		private static float BackIn(float x, float s)
		{
			// Dips below 0 before it rises. With the default s = 1.70158 the lowest point is near
			// x ≈ 0.42, at about −0.1.
			return x * x * ((s + 1) * x - s);
		}

		private static float BounceOut(float x)
		{
			// Four parabolas share the curvature 7.5625 (2.75²) and break at 1/2.75, 2/2.75 and
			// 2.5/2.75. Each later bounce is centred in its segment and lifted to 0.75, 0.9375 and
			// 0.984375. At x = 1 the last piece gives 7.5625 × (0.125/2.75)² + 0.984375 = 1.
			if (x < 1 / 2.75f) return 7.5625f * x * x;
			if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
			if (x < 2.5 / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
			x -= 2.625f / 2.75f;
			return 7.5625f * x * x + 0.984375f;
		}
	}
}
