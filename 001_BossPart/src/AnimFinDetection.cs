using UnityEngine;

/// <summary>
/// Calls back once when the animation of its object has finished playing.
/// </summary>
public class AnimFinDetection : MonoBehaviour
{
	public delegate void OnFinish();

	private OnFinish callback;

	public void SetCallback(OnFinish callback)
	{
		this.callback = callback;
	}

	void Update()
	{
		if (callback == null)
		{
			return;
		}
		Animation anim = GetComponent<Animation>();
		Animator animator = GetComponent<Animator>();
		bool playing = (anim != null && anim.isPlaying)
			|| (animator != null && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		if (!playing)
		{
			OnFinish finished = callback;
			callback = null;
			finished();
		}
	}
}
