/*
 * Shows a treasure count taken from the public rewardPoint field, refreshed every frame in Update.
 * Values up to 9 appear as they are. Values of 10 or more show 9 with the plus label enabled, and
 * only Init turns that label off again.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class BossTreasureHandler : MonoBehaviour
	{
		private int minRewardPoint = 0;
		private int maxRewardPoint = 9;

		public UILabel labelCountTreasure;
		public UILabel labelCountTreasure_plus;

		public int rewardPoint;



		#region System

		public void Init()
		{
			this.labelCountTreasure.text = this.minRewardPoint.ToString("D1");
			(this.labelCountTreasure_plus.enabled) = false;
		}
		#endregion System


		#region MonoBehavior
		private void Awake()
		{
			this.Init ();
		}

		private void Update()
		{
			this.UpdatePoint();
		}


		#endregion MonoBehavior
		public void UpdatePoint()
		{		
			if(rewardPoint >= 10)
			{
				labelCountTreasure_plus.enabled = true;
				labelCountTreasure.text = maxRewardPoint.ToString("D1");
				return;
			}
			
			labelCountTreasure.text = rewardPoint.ToString("D1");
		}
	}
}
