using UnityEngine;

/// <summary>
/// Chain of cubic Bezier curves sharing their end points: points 0-3 are the first curve, 3-6
/// the second, and so on. Points are local to this transform; positions come back in world space.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	public Vector3[] points;
	public bool Loop;

	private int CurveCount
	{
		get { return (points.Length - 1) / 3; }
	}

	public void Reset()
	{
		points = new Vector3[] {
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f)
		};
	}

	/// <summary>Appends a curve continuing straight on from the last point.</summary>
	public void AddCurve()
	{
		Vector3 last = points[points.Length - 1];
		System.Array.Resize(ref points, points.Length + 3);
		for (int i = 1; i <= 3; i++)
		{
			last.x += 1f;
			points[points.Length - 4 + i] = last;
		}
	}

	public Vector3 GetControlPoint(int index)
	{
		return points[index];
	}

	/// <summary>Moving an anchor (every third point) carries its handles along by the same offset.</summary>
	public void SetControlPoint(int index, Vector3 point)
	{
		if (index % 3 == 0)
		{
			Vector3 delta = point - points[index];
			if (index > 0)
			{
				points[index - 1] += delta;
			}
			if (index + 1 < points.Length)
			{
				points[index + 1] += delta;
			}
		}
		points[index] = point;
	}

	public Vector3 GetPoint(float t)
	{
		int i = CurveIndex(ref t);
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	private Vector3 GetVelocity(float t)
	{
		int i = CurveIndex(ref t);
		return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
	}

	public Vector3 GetDirection(float t)
	{
		return GetVelocity(t).normalized;
	}

	// Index of the curve's first point for spline position t (0..1), and t made local to it.
	private int CurveIndex(ref float t)
	{
		if (t >= 1f)
		{
			t = 1f;
			return points.Length - 4;
		}
		t = Mathf.Clamp01(t) * CurveCount;
		int curve = (int)t;
		t -= curve;
		return curve * 3;
	}
}
