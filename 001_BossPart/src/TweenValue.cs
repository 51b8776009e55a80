using UnityEngine;
using portwebview;

/// <summary>
/// Tweens a Vector3 value (nothing else moves) from "from" to "to" along an Easing curve; the
/// owner reads value each frame. param holds the curve's start, change and duration.
/// </summary>
public class TweenValue : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public Vector3 value;

	// The easing chosen for the tween, and the one applied with param (callers set both alike).
	public Easing.Type EMethod = Easing.Type.Linear;
	public Easing.Type EMethodParam = Easing.Type.Linear;
	public Easing.Param param = new Easing.Param();

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float k = factor;
		if (param.c != 0f)
		{
			k = (Easing.Evaluate(EMethodParam, factor * param.d, param) - param.b) / param.c;
		}
		value = from + (to - from) * k;
	}
}
