/*
 * Coroutine helpers for Unity's Animation component. Each one starts a clip, checks once per frame
 * until the component reports nothing playing, and then runs an optional callback. They only
 * advance when passed to StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public static class AnimationExtension {
	
	public static IEnumerator PlayWithOptions(this Animation animation,
	                                          System.Action onComplete = null)
	{
		animation.Play();

		while (animation.isPlaying)
		{
			yield return null;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	public static IEnumerator PlayWithOptions(this Animation animation,
	                                          string animName,
	                                          System.Action onComplete = null)
	{
		animation.Play(animName);
		
		while (animation.isPlaying)
		{
			yield return null;
		}
		
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public static IEnumerator PlayWithOptions(this Animation animation,
	                                          string animName,
	                                          float waitTime,
	                                          System.Action onComplete = null)
	{
		// The delay runs before Play, so during waitTime the component keeps whatever state it
		// already had.
		yield return new WaitForSeconds(waitTime);
		animation.Play(animName);

		while (animation.isPlaying)
		{
			yield return null;
		}
		
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 最初から再生し直す
	/// </summary>
	public static void Restart(this Animation animation, string animName)
	{
		// Stop comes first because Play on a clip that is already playing does not rewind it to
		// the beginning.
		animation.Stop(animName);
		animation.Play(animName);
	}
}
