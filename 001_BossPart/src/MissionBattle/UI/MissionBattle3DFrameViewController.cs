/*
 * Forwards enemy-ship marker calls to one EnemyUI instance: setup, showing the marker at a ship's
 * transform, alerts, and HP updates.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattle3DFrameViewController : MonoBehaviour
	{
		/// <summary>
		/// 敵のマーカー
		/// </summary>
		public MissionBattle.Follower.EnemyUI e_ui;

		public void InitEnemyUI(MissionBattle.Follower.FollowerEnemyShipControl enemyShipControl)
		{
			e_ui.InitEnemyData(enemyShipControl);
		}

		/// <summary>
		/// 艦影に付きまとうUIを表示
		/// </summary>
		public void OpenEnemyUI(Transform enemyTransform)
		{
			e_ui.SetEnemyData(enemyTransform);
		}

		/// <summary>
		/// 艦影に付きまとうUIを非表示
		/// </summary>
		public void CloseEnemyUI(MissionBattle.Follower.FollowerEnemyShipControl fes)
		{
			// The ship's marker is handed back to EnemyUI's queue only after its close finishes,
			// inside the callback.
			fes.marker.Close(()=>
				{
					e_ui.MarkerEnqueue(fes.gameObject);
				});
		}

		public void AlertEnemyUI(MissionBattle.Follower.FollowerEnemyShipControl fes)
		{
			fes.marker.Alert();
		}

		/// <summary>
		/// 艦船のHP設定
		/// </summary>
		public void SetEnemyHp(MissionBattle.Follower.FollowerEnemyShipControl shipControl)
		{
			e_ui.SetHp(shipControl);
		}

		public void SetEnemyMaxHp(long hp)
		{
			e_ui.SetMaxHp(hp);
		}
	}
}
