using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a callback on a behaviour's coroutine after a wait.
/// </summary>
public static class CoroutineExtensions
{
	public static Coroutine WaitThenCallbackRoutine(this MonoBehaviour behaviour, float wait, Action callback)
	{
		return behaviour.StartCoroutine(WaitThenCallback(wait, callback));
	}

	private static IEnumerator WaitThenCallback(float wait, Action callback)
	{
		// A zero wait still defers the callback to the next frame.
		yield return wait > 0 ? new WaitForSeconds(wait) : null;
		callback();
	}
}
