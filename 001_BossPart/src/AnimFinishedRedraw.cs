using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Redraws the widgets under its targets on the first frame and whenever the animation of its
/// object finishes, so widgets that the animation moved are laid out again.
/// </summary>
public class AnimFinishedRedraw : MonoBehaviour
{
	private List<GameObject> targets = new List<GameObject>();
	private bool wasPlaying = true;

	public void AddRedrawTarget(GameObject target)
	{
		targets.Add(target);
	}

	void LateUpdate()
	{
		Animation anim = GetComponent<Animation>();
		bool playing = anim != null && anim.isPlaying;
		if (wasPlaying && !playing)
		{
			foreach (GameObject target in targets)
			{
				if (target == null)
				{
					continue;
				}
				foreach (UIWidget widget in target.GetComponentsInChildren<UIWidget>(true))
				{
					widget.MarkAsChanged();
				}
			}
		}
		wasPlaying = playing;
	}
}
