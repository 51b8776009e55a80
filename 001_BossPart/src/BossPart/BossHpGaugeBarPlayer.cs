/*
 * Drives the player ship's HP gauge by polling the ship's current and max HP each frame and
 * animating the gauge fills with LeanTween. When HP drops, the main fill slides down quickly and a
 * second damage fill follows after a delay, so the lost part stays visible for a moment. When HP
 * rises, both fills slide up together. disp_main_hp and disp_damage_hp hold what the gauge
 * currently shows, prev_tween_id lets a new change cancel the pending delayed tween, and the fill
 * color is picked from the remaining HP ratio.
 */
using UnityEngine;
using MissionBattle.UI;

namespace BossPart{
	public class BossHpGaugeBarPlayer : MonoBehaviour {
	
		private MissionBattleHPGaugeHandler hpHandler = null;

		private BossShipControl ship_con;

		/// <summary>
		/// Update stage: 0 skips the frame, 1 fetches the ship control and resets the gauge before
		/// polling, and 2 polls directly.
		/// </summary>
		private int isWait = 0;

		//　HP値
		private float now_hp = 0;
		private float max_hp = 0;
		/// <summary>
		/// HP the main fill is heading to; compared with now_hp each frame to tell damage from
		/// recovery.
		/// </summary>
		private float disp_main_hp = 0;
		/// <summary>
		/// Value the damage fill shows, written by its tween callback so the next damage tween
		/// starts from it.
		/// </summary>
		private float disp_damage_hp = 0;


		/// <summary>
		/// Id of the last delayed damage-fill tween; 0 means none was started.
		/// </summary>
		private int prev_tween_id = 0;

		// 残HP割合数値でメーターの色を変える用
		public Color color_full = Color.white;
		public Color color_normal = Color.green;
		public Color color_warning = Color.yellow;
		public Color color_danger = Color.red;

		void Start () {
		}

		void Update () {

			switch (isWait) {

			case 0:
				{
					return;
				}

			case 1:
				{
					ship_con = BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>();

					//HPゲージ初期化
					hpHandler.spriteGaugeHP.fillAmount = 1f;
					hpHandler.labelCountHP.text = string.Empty;
				}
				break;

			case 2:
				{

				}
				break;
			}



			now_hp = ship_con.NowHP;
			max_hp = ship_con.MaxHP;

			// Example with max 1000 and HP falling from 1000 to 700: the main fill tweens 1.0 to
			// 0.7 in 0.2s, and the damage fill holds at 1.0 for 0.8s, then falls to 0.7 in 0.3s.
			if (disp_main_hp > now_hp) {
				// ダメージ表示

				// 赤ゲージ
				LeanTween.value(
					gameObject,
					(float newvalue) => {
						OnUpdateHpMainGauge(newvalue);
					},
					disp_main_hp,
					now_hp,
					0.2f
				);

				// 白ゲージ
				if(prev_tween_id != 0 ) {
					// Cancelling the older delayed tween stops two tweens from driving the damage
					// fill at once.
					LeanTween.cancel( gameObject, prev_tween_id);
				}
				LTDescr desc = LeanTween.value(
					gameObject,
					(float newvalue) => {
						OnUpdateHpDamageGauge(newvalue);
					},
					disp_damage_hp,
					now_hp,
					0.3f
				).setDelay(0.8f);
				prev_tween_id = desc.id;

				hpHandler.labelCountHP.text = now_hp+"/"+max_hp;

				//　値更新
				disp_main_hp = now_hp;

			} else if (disp_main_hp < now_hp) {

				// 回復演出(白ゲージを使った演出)
				if(prev_tween_id != 0 ) {
					LeanTween.cancel( gameObject, prev_tween_id);
				}
				// Recovery does not use the damage-fill delay, so both fills rise together over
				// 0.3s.
				LeanTween.value(
					gameObject,
					(float newvalue) => {
						OnUpdateHpGaugeRecover(newvalue);
					},
					disp_main_hp,
					now_hp,
					0.3f
				);

				hpHandler.labelCountHP.text = now_hp+"/"+max_hp;

				//　値更新
				disp_main_hp = now_hp;
				// Keeps the damage fill level with the new HP, so a later damage tween starts from
				// the recovered value.
				disp_damage_hp = now_hp;

				// 色チェック
				CheckGaugeColorState(now_hp/max_hp);
			}
		}

		/***********************************************/
		/********       ここからメソッド群        *********/
		/***********************************************/
		private void OnUpdateHpMainGauge(float newvalue) {
			// With max_hp at 0, the float division gives infinity or NaN instead of throwing.
			float new_ratio = newvalue / max_hp;
			hpHandler.spriteGaugeHP.fillAmount = new_ratio;

			// 残HP割合数値によるゲージの色を変える処理
			CheckGaugeColorState(new_ratio);
		}
		
		private void OnUpdateHpDamageGauge(float newvalue) {
			disp_damage_hp = newvalue;
			
			float new_ratio = newvalue / max_hp;
			// Clamping keeps the main fill from being drawn above the shrinking damage fill.
			hpHandler.spriteGaugeHP.fillAmount = Mathf.Min(hpHandler.spriteGaugeHP.fillAmount, new_ratio);
			hpHandler.spriteDamageGaugeHP.fillAmount = new_ratio;
		}

		private void OnUpdateHpGaugeRecover(float newvalue) {
			float new_ratio = newvalue / max_hp;
			hpHandler.spriteGaugeHP.fillAmount = new_ratio;
			hpHandler.spriteDamageGaugeHP.fillAmount = new_ratio;
			hpHandler.spriteGaugeHP.fillAmount = new_ratio;
		}

		/// <summary>
		/// Bands: exactly 1 is full, 0.5 up to 1 is normal, 0.25 up to 0.5 is warning, and below
		/// 0.25 is danger; 0.3 gives warning. A ratio above 1 or NaN matches no band and leaves the
		/// color as it was.
		/// </summary>
		private void CheckGaugeColorState(float check_ratio){
			if( check_ratio == 1 ){
				hpHandler.spriteGaugeHP.color = color_full;
				hpHandler.spriteGaugeHP.color = color_full;
			} else if ( check_ratio < 1 && check_ratio >= 0.5f ) {
				hpHandler.spriteGaugeHP.color = color_normal;
				hpHandler.spriteGaugeHP.color = color_normal;
			} else if ( check_ratio < 0.5f && check_ratio >= 0.25f ) {
				hpHandler.spriteGaugeHP.color = color_warning;
				hpHandler.spriteGaugeHP.color = color_warning;
			} else if ( check_ratio < 0.25f ) {
				hpHandler.spriteGaugeHP.color = color_danger;
				hpHandler.spriteGaugeHP.color = color_danger;
			}
		}

		void OnDestroy(){
		}
	}
}
