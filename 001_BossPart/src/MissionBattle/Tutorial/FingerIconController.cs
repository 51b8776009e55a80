/*
 * While WorldTimeManager reports a stop, sets the clip's time from real time so the animation
 * keeps looping.
 */
using UnityEngine;

namespace MissionBattle.Tutorial
{
	public class FingerIconController : MonoBehaviour {

		public Animation animationData;

		void Update()
		{
			if(WorldTimeManager.Instance != null && WorldTimeManager.Instance.IsStop)
			{
				animationData[animationData.clip.name].time = Time.realtimeSinceStartup % animationData[animationData.clip.name].length;
			}
		}
	}
}
