/*
 * Holds one static queue shared by every follower task's AddTask. Clear empties it, and the setter
 * replaces the queue as a whole.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MissionBattle.Follower
{
	//敵機を倒したときのイベントを積む
	public class FollowerEvent
	{
		private static Queue<IFollowerTask> followerEventQueue = new Queue<IFollowerTask>();

		public static Queue<IFollowerTask> FollowerEventQueue {
			get{ return followerEventQueue;}
			set{ followerEventQueue = value;}
		}

		public static void Clear() {
			followerEventQueue.Clear();
		}
	}
}
