using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines shared by the screens.
/// </summary>
public static class CoroutineCommon
{
	public static IEnumerator DoCallWaitForSeconds(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
