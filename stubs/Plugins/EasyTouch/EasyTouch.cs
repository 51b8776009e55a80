// Stand-in for EasyTouch: EasyTouch and Gesture, gesture events raised each frame from the engine's Input touches.
using System;
using UnityEngine;

public class Gesture
{
	public int touchCount;
	public Vector2 position;
	public Vector2 deltaPosition;
	/// <summary>Change of the distance between two fingers this frame (pixels, positive).</summary>
	public float deltaPinch;
}

/// <summary>
/// One finger: moving beyond SwipeThreshold pixels starts a swipe (On_SwipeStart, On_Swipe while it moves,
/// On_SwipeEnd on release); two releases without a swipe within DoubleTapTime make On_DoubleTap.
/// Two fingers: a change of their distance is a pinch, a common move is On_Swipe2Fingers.
/// The driver object ("EasyTouch") is created when the first handler is added.
/// </summary>
public class EasyTouch : MonoBehaviour
{
	public const float SwipeThreshold = 10f, DoubleTapTime = 0.3f;

	static event Action<Gesture> swipeStart, swipe, swipeEnd, swipe2Fingers, pinchIn, pinchOut, doubleTap;
	public static event Action<Gesture> On_SwipeStart { add { Ensure(); swipeStart += value; } remove { swipeStart -= value; } }
	public static event Action<Gesture> On_Swipe { add { Ensure(); swipe += value; } remove { swipe -= value; } }
	public static event Action<Gesture> On_SwipeEnd { add { Ensure(); swipeEnd += value; } remove { swipeEnd -= value; } }
	public static event Action<Gesture> On_Swipe2Fingers { add { Ensure(); swipe2Fingers += value; } remove { swipe2Fingers -= value; } }
	public static event Action<Gesture> On_PinchIn { add { Ensure(); pinchIn += value; } remove { pinchIn -= value; } }
	public static event Action<Gesture> On_PinchOut { add { Ensure(); pinchOut += value; } remove { pinchOut -= value; } }
	public static event Action<Gesture> On_DoubleTap { add { Ensure(); doubleTap += value; } remove { doubleTap -= value; } }

	static EasyTouch instance;

	static EasyTouch()
	{
		// A reset engine has no objects left, so their handlers go too.
		Engine.OnReset += () => swipeStart = swipe = swipeEnd = swipe2Fingers = pinchIn = pinchOut = doubleTap = null;
	}

	Vector2 startPos;
	bool swiping;
	float lastTapTime = -1f;
	float lastDistance = -1f;

	static void Ensure()
	{
		if (instance != null) return;
		instance = FindObjectOfType<EasyTouch>();
		if (instance != null) return;
		var go = new GameObject("EasyTouch");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<EasyTouch>();
	}

	static void Raise(Action<Gesture> handler, int count, Vector2 pos, Vector2 delta, float pinch = 0f)
	{
		handler?.Invoke(new Gesture { touchCount = count, position = pos, deltaPosition = delta, deltaPinch = pinch });
	}

	void Update()
	{
		int n = Input.touchCount;
		if (n == 1) OneFinger(Input.GetTouch(0));
		else if (n >= 2) TwoFingers(Input.GetTouch(0), Input.GetTouch(1));
		if (n < 2) lastDistance = -1f;
	}

	void OneFinger(Touch t)
	{
		switch (t.phase)
		{
			case TouchPhase.Began:
				startPos = t.position;
				swiping = false;
				break;
			case TouchPhase.Moved:
				if (!swiping && (t.position - startPos).magnitude > SwipeThreshold)
				{
					swiping = true;
					Raise(swipeStart, 1, t.position, t.position - startPos);
				}
				if (swiping) Raise(swipe, 1, t.position, t.deltaPosition);
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if (swiping)
				{
					swiping = false;
					Raise(swipeEnd, 1, t.position, t.deltaPosition);
				}
				else if (lastTapTime >= 0f && Time.unscaledTime - lastTapTime <= DoubleTapTime)
				{
					lastTapTime = -1f;
					Raise(doubleTap, 1, t.position, Vector2.zero);
				}
				else lastTapTime = Time.unscaledTime;
				break;
		}
	}

	void TwoFingers(Touch a, Touch b)
	{
		swiping = false;
		float distance = (a.position - b.position).magnitude;
		float change = lastDistance < 0f ? 0f : distance - lastDistance;
		lastDistance = distance;
		if (a.phase != TouchPhase.Moved && b.phase != TouchPhase.Moved) return;
		Vector2 center = (a.position + b.position) / 2f;
		if (Mathf.Abs(change) > 1f)
			Raise(change < 0f ? pinchIn : pinchOut, 2, center, (a.deltaPosition + b.deltaPosition) / 2f, Mathf.Abs(change));
		else
			Raise(swipe2Fingers, 2, center, (a.deltaPosition + b.deltaPosition) / 2f);
	}
}
