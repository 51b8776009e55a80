// Stand-in for the tween plug-ins (iTween, LeanTween): the easing curves and value interpolation they share.
using System;
using UnityEngine;

internal static class TweenEasing
{
	/// <summary>The curve named like "linear", "easeInQuad", "easeOutBounce", "easeInOutSine"; unknown names are linear.</summary>
	public static Func<float, float> Get(string name)
	{
		// A name that does not begin with "ease", such as iTween's "spring" or "punch", gets the
		// linear curve in this stub, unlike iTween, which has its own curves for those.
		if (string.IsNullOrEmpty(name) || !name.StartsWith("ease", StringComparison.OrdinalIgnoreCase)) return t => t;
		string rest = name.Substring(4);
		int mode; // 0 in, 1 out, 2 in-out
		if (rest.StartsWith("InOut", StringComparison.OrdinalIgnoreCase)) { mode = 2; rest = rest.Substring(5); }
		else if (rest.StartsWith("In", StringComparison.OrdinalIgnoreCase)) { mode = 0; rest = rest.Substring(2); }
		else if (rest.StartsWith("Out", StringComparison.OrdinalIgnoreCase)) { mode = 1; rest = rest.Substring(3); }
		else return t => t;
		Func<float, float> f = In(rest.ToLowerInvariant());
		if (mode == 0) return f;
		if (mode == 1) return t => 1f - f(1f - t);
		return t => t < 0.5f ? f(2f * t) / 2f : 1f - f(2f - 2f * t) / 2f;
	}

	static Func<float, float> In(string family)
	{
		switch (family)
		{
			case "quad": return t => t * t;
			case "cubic": return t => t * t * t;
			case "quart": return t => t * t * t * t;
			case "quint": return t => t * t * t * t * t;
			case "sine": return t => 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case "expo": return t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case "circ": return t => 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
			case "back": return t => t * t * (2.70158f * t - 1.70158f);
			case "elastic": return t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
			case "bounce": return t => 1f - BounceOut(1f - t);
			default: return t => t;
		}
	}

	static float BounceOut(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f) return k * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	/// <summary>from + (to - from) * k for float, Vector2, Vector3 and Color; k of 1 gives exactly to.</summary>
	public static object Lerp(object from, object to, float k)
	{
		switch (from)
		{
			case Vector3 a: { var b = (Vector3)to; return k >= 1f ? b : a + (b - a) * k; }
			case Vector2 a: { var b = (Vector2)to; return k >= 1f ? b : a + (b - a) * k; }
			case Color a: { var b = (Color)to; return k >= 1f ? b : new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k); }
			default:
				float x = Convert.ToSingle(from), y = Convert.ToSingle(to);
				return k >= 1f ? y : x + (y - x) * k;
		}
	}
}
