/*
 * Plays a close-up of the player ship on the sub camera while an effect runs. Awake switches to
 * the sub camera, saves its local pose, hides the enemies and aims the camera at the ship. Start
 * spawns the effect from the prefab given to Init. Update waits for the effect's particles to end,
 * waits one more second, then sets the player ship's alpha to 0, shows the enemies, restores the
 * saved camera pose, returns to the main camera and removes this component. Init must be called
 * before Start, because Start instantiates prf_effect.
 */
using UnityEngine;
using BossPart;

namespace BossPart
{
	/// <summary>
	/// カメラのワープ演出.
	/// </summary>
	public class BossQuestSkillMyShipCamera : MonoBehaviour
	{
		float timer = 0.0f;
		
		Vector3 cam_local_pos;
		Quaternion cam_local_quat;
		
		GameObject prf_effect;
		GameObject effect_obj;
		
		private enum STEP
		{
			INIT,
			WAIT_EFFECT,
			WAIT,
			END
		}
		
		STEP step;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		void Awake()
		{
			// サブカメラに切り替え
			BossQuestCameraManager.Instance.ChangeSubCamera(true);
			
			GameObject sub_cam = BossQuestCameraManager.Instance.sub_camera;
			
			// デフォルトの位置、向きを保存する
			cam_local_pos = sub_cam.transform.localPosition;
			// The END step writes this local pose back, so the camera returns to where it was
			// before the close-up.
			cam_local_quat = sub_cam.transform.localRotation;
			
			// プレイヤーシップを見る
			GameObject player_ship = BossQuestBattleManager.Instance.player_ship;
			
			// 敵をすべて見えなくする
			
			// カメラワーク
			{
				BossShipControl ship_control = player_ship.GetComponent<BossShipControl>();
				ship_control.battle_ship_info.SetAlpha(1.0f);
				// The bounds are recomputed after the ship is made opaque, and their size becomes
				// the camera offset below.
				ship_control.battle_ship_info.CalcBounds();
				
				Vector3 bounds_size = ship_control.battle_ship_info.bounds.size;
				// 0.00001 is below SetAllEnemyAlpha's 0.01 threshold, so the enemies also lose
				// their HP gauges while hidden.
				SetAllEnemyAlpha(0.00001f);
				{
					// Offsetting by the full bounds size places the camera one ship-size away
					// along each axis. For example, bounds of 4×2×6 put it at the center plus (4,
					// 2, 6).
					sub_cam.transform.position = ship_control.GetCollisionCenter() + bounds_size;
					CameraControl sub_cam_control = sub_cam.GetComponent<CameraControl>();
					sub_cam_control.SetLookAt(ship_control.GetCollisionCenter(), false);
				}
				
			}

			step = STEP.INIT;
		}
		
		/// <summary>
		/// Init the specified prf_effect.
		/// </summary>
		/// <param name="prf_effect">Prf effect.</param>
		public void Init( GameObject prf_effect )
		{
			this.prf_effect = prf_effect;
		}
		
		/// <summary>
		/// レイヤー指定
		/// </summary>
		void ChangeLayer( GameObject go, int layer )
		{
			// Sets the layer on go and then, recursively and depth first, on every descendant.
			go.layer = layer;
			for( int i=0; i<go.transform.childCount; i++ )
			{
				GameObject child = go.transform.GetChild(i).gameObject;
				ChangeLayer(child, layer);
			}
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			GameObject player_ship = BossQuestBattleManager.Instance.player_ship;
			BossShipControl ship_control = player_ship.GetComponent<BossShipControl>();
			effect_obj = GameObject.Instantiate( prf_effect ) as GameObject;
			effect_obj.transform.parent = BossQuestBattleManager.Instance.stage.transform;
			effect_obj.transform.position = ship_control.GetCollisionCenter();
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			GameObject sub_cam = BossQuestCameraManager.Instance.sub_camera;
			
			switch( step )
			{
			case STEP.INIT:
				// INIT only uses up one frame before the wait for the effect begins.
				step = STEP.WAIT_EFFECT;
				break;
			
			// ビームエフェクト終了待ち
			case STEP.WAIT_EFFECT:
				// エフェクトが終了したら消す
				if( !BossEffectManager.Instance.IsAliveParticle( effect_obj ) )
				{
					GameObject.Destroy( effect_obj );
					
					// The timer is reset here, so the WAIT step measures time from the moment the
					// effect is gone.
					timer = 0.0f;
					step = STEP.WAIT;
				}
				break;
			
			case STEP.WAIT:
				timer += Time.deltaTime;
				// The close-up therefore lasts slightly more than 1 second after the effect has
				// ended.
				if( timer > 1.0f )
				{
					step = STEP.END;
				}
				break;
			
			case STEP.END:
				GameObject player_ship = BossQuestBattleManager.Instance.player_ship;
				BossShipControl ship_control = player_ship.GetComponent<BossShipControl>();
				// The player ship, set to alpha 1.0 in Awake, is made fully transparent again.
				ship_control.battle_ship_info.SetAlpha(0);
				// 敵を見えるようにする
				SetAllEnemyAlpha(1);

				// メインカメラに戻す
				sub_cam.transform.localPosition = cam_local_pos;
				sub_cam.transform.localRotation = cam_local_quat;
				BossQuestCameraManager.Instance.ChangeSubCamera(false);
				Destroy(this);
				break;
			}
		}
		/// <summary>
		/// 敵すべて艦の設定
		/// </summary>
		/// <param name="alpha">Alpha.</param>
		private void SetAllEnemyAlpha(float alpha)
		{
			foreach( var work in BossEnemyShipManager2.Instance.EnemyShipList )
			{
				var control = work.ship.GetComponent<BossEnemyShipControl>();
				control.battle_ship_info.SetAlpha( alpha );
				// Same 0.01 threshold as the HP skill: at or below it the HP gauge is hidden,
				// otherwise it is shown.
				if( alpha <= 0.01f )
				{
					control.SetDispHpGauge(false);
				}
				else
				{
					control.SetDispHpGauge(true);
				}
			}
		}
	}
}
