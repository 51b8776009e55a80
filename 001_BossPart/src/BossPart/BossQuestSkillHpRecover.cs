/*
 * Runs the HP-recovery skill as a per-frame state machine. INIT waits for the cut-in, then shows
 * the effect, plays the sound, shows a floating recovery number and refreshes the player's HP
 * gauge. WAIT_CAMERA waits for quest_camera to become null, and WAIT lasts about one more frame.
 * END restores enemy opacity and HP gauges, finishes the skill and removes the component. The
 * healed amount is worked out earlier by PreRecoverHP, which BossQuestSkillManager calls right
 * after Init.
 */
using UnityEngine;
using BossPart;


namespace BossPart
{
	/// <summary>
	/// HP回復・攻撃力UP.
	/// </summary>
	public class BossQuestSkillHpRecover : BossQuestSkillBase
	{
		private enum STEP
		{
			INIT,
			WAIT_CAMERA,
			WAIT,
			END
		}
		private STEP step;
		private float timer;
		/// <summary>
		/// Set only by PreRecoverHP; if that call never happens it stays 0, and the INIT step then
		/// displays 0.
		/// </summary>
		private int recover_hp;

		public override void Awake()
		{
			base.Awake();
			
			step = STEP.INIT;
		}
		
		public override void Start()
		{
			base.Start();
			
			StartCutin();
		}

		public override void Update()
		{
			base.Update();
			switch( step )
			{
			case STEP.INIT:
				if( IsFinishCutin() )
				{
					// 全ステ
					GameObject effect_obj = GameObject.Instantiate( BossEffectManager.Instance.prf_skill_c_nr00 ) as GameObject;
					effect_obj.transform.localScale = Vector3.one;
					effect_obj.transform.position = Camera.main.transform.position;
					effect_obj.transform.parent = BossQuestBattleManager.Instance.stage.transform;
					GameObject.Destroy(effect_obj, 3f);
					
					SoundManager.Play3DSound("se_1001", BossQuestCameraManager.Instance.sub_camera.transform.position, true );

					BossShipControl ship_control =BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>();
					Vector3 screen_pos = BossQuestCameraManager.Instance.WorldToScreenPoint(ship_control .GetCollisionCenter(),false);
					// The amount shown here is the one PreRecoverHP already applied through
					// PreRecoveryHp. This step only displays it at the ship's on-screen position
					// and redraws the gauge from NowHP.
					var skillhr = base.gameObject.AddComponent<RecoverSprite>();
					skillhr.Init( screen_pos, recover_hp );

					//HPゲージの更新
					ship_control.SetGaugeHp(ship_control.NowHP);

					step = STEP.WAIT_CAMERA;
				}
				break;
			
			case STEP.WAIT_CAMERA:
				if( quest_camera == null )
				{
					step = STEP.WAIT;
				}
				break;
			
			case STEP.WAIT:
				timer += Time.deltaTime;
				// timer starts at 0 and only grows, so this check passes on the first frame with a
				// positive deltaTime.
				if( timer > 0.0f )
				{
					step = STEP.END;
				}
				break;
				
			case STEP.END:
				// Full opacity is above SetAllEnemyAlpha's threshold, so this also turns the
				// enemies' HP gauges back on.
				SetAllEnemyAlpha(1);
				
				FinishSkill();
				Destroy(this);
				break;

			}
		}
		
		private void SetAllEnemyAlpha(float alpha)
		{
			// An alpha at or below 0.01 counts as hidden and turns each enemy's HP gauge off; any
			// higher value turns it on.
			foreach( var work in BossEnemyShipManager2.Instance.EnemyShipList )
			{
				var control = work.ship.GetComponent<BossEnemyShipControl>();
				control.battle_ship_info.SetAlpha( alpha );
				//不透明度を0にした時点で、HPゲージOffにする
				//   BossHpGaugeが別オブジェクトにいるため、
				//BossShipControwlBase.csにある[visible = false;]がうまく発動しない
				//応急処置
				if( alpha <= 0.01f ) //アルファ値は、沸いてきた時にとりあえずゲージ見えないように移動後
				{
					control.HpGaugeDisable ();
				}
				else
				{
					control.HpGaugeEnable ();
				}
			}
		}

		public void PreRecoverHP()
		{
			BossShipControl ship_control =BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>();
			int skill_hp = battle_party_data.quest_skill_data.value_1;
			int skill_value = battle_party_data.quest_skill_data.value_2;
			// The heal is a flat value_1 plus value_2 percent of MaxHP, truncated. For example,
			// value_1 100, value_2 20 and MaxHP 5000 give 100 + 1000 = 1100.
			int recover_hp = skill_hp + (int)(ship_control.MaxHP * (skill_value * 0.01f));
			this.recover_hp = recover_hp;
			BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().PreRecoveryHp(recover_hp);
		}
	}
}
