/*
 * Awake places frequency times items.Length copies of the item prefabs at even parameter steps
 * along the spline, parents each under this object, and can turn each to face along the spline.
 */
using UnityEngine;

public class SplineDecorator : MonoBehaviour {

	public BezierSpline spline;

	public int frequency;

	public bool lookForward;

	public Transform[] items;

	private void Awake () {
		if (frequency <= 0 || items == null || items.Length == 0) {
			return;
		}
		float stepSize = frequency * items.Length;
		// Open splines divide by the count minus one so the last copy lands at 1; two rounds of
		// two items give steps of 1/3.
		if (spline.Loop || stepSize == 1f) {
			stepSize = 1f / stepSize;
		}
		else {
			stepSize = 1f / (stepSize - 1f);
		}
		int splineTransNum = 0;
		for (int i = 0; i < frequency; ++i) {
			for (int j = 0; j < items.Length; ++j) {
				Transform item = Instantiate(items[j]);
				Vector3 position = spline.GetPoint(splineTransNum * stepSize);
				item.transform.localPosition = position;
				if (lookForward) {
					item.transform.LookAt(position + spline.GetDirection(splineTransNum * stepSize));
				}
				item.transform.parent = transform;
				splineTransNum++;
			}
		}
	}
}
