/*
 * Drives the player HP bar: a main fill, a damage fill that trails behind it, a recover fill, and
 * a "now/max" label. SetMaxHP and SetNowHP store targets and snap the main and recover fills and
 * the label at once. Each frame, Update compares the last handled value mainCountHP with the
 * target and starts LeanTween value tweens. On a drop, the main fill tweens down in 0.2 s and the
 * damage fill follows after a 0.5 s delay over 0.3 s; on a rise, the fills tween up over 0.3 s.
 * The tween callbacks set the fills, raise a low-HP flag below 10%, and record the last tweened
 * value.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleHPGaugeHandler : MonoBehaviour
	{
		public UILabel labelCountHP;
		public UISprite spriteGaugeHP;
		public UISprite spriteDamageGaugeHP;
		public UISprite spriteRecoverGaugeHP;
		public TweenAlpha tweenDamageGaugeHP;
		public TweenAlpha tweenRecoverGaugeHP;
		public Animation animChainRecover;

		/// <summary>
		/// mainCountHP is the value already handed to a tween and damagedCountHP is where the
		/// damage fill currently stands.
		/// </summary>
		private float mainCountHP;
		private float damagedCountHP;

		/// <summary>
		/// Ids of the running damage and recover tweens; 0 means none is tracked.
		/// </summary>
		private int prev_tween_id;
		private int prev_tween_id_recover;

		//体力危険フラグ
		private bool IsHpWarring;

		private int nowCountHP {
			get;
			set;
		}
		
		private int prevCountHP {
			get;
			set;
		}

		private int totalCountHP {
			get;
			set;
		}

		private int newValueHP {
			get;
			set;
		}
		
		void Update () {
			CheckPlayerHP();
		}

		public void SetNowHP(long hp) {
			if(newValueHP != nowCountHP)
			{
				// When the last tweened value differs from the current HP, the damage fill first
				// snaps to the HP held before this update.
				float ratio = (float)nowCountHP / (float)totalCountHP;
				spriteDamageGaugeHP.fillAmount = ratio;
			}

			// Clamps to 0..max, e.g. 1200 with max 1000 becomes 1000 and -5 becomes 0.
			nowCountHP = (int)Mathf.Clamp(hp, 0.0f, (float)totalCountHP);

			UpdateHP();
		}

		public void SetMaxHP(long hp) {
			totalCountHP = (int)hp;
			
			UpdateHP();
		}

		private void UpdateHP() {
			
			spriteGaugeHP.fillAmount = (float)nowCountHP / (float)totalCountHP;
			spriteRecoverGaugeHP.fillAmount = (float)nowCountHP / (float)totalCountHP;
			// "D4" pads both numbers, e.g. 850 of 1000 reads 0850/1000.
			labelCountHP.text = nowCountHP.ToString("D4") + "/" + totalCountHP.ToString("D4");
		}

		public void CheckPlayerHP() {

			//減少時
			if(mainCountHP > nowCountHP) {
				LeanTween.value(gameObject, OnUpdateHpMainGauge, mainCountHP, (float)nowCountHP, 0.2f);
				// Cancels any earlier damage or recover tween so only the new damage tween moves
				// that fill.
				if(prev_tween_id != 0)
				{
					LeanTween.cancel(gameObject, prev_tween_id);
					prev_tween_id = 0;
				}
				if(prev_tween_id_recover != 0)
				{
					LeanTween.cancel(gameObject, prev_tween_id_recover);
					prev_tween_id_recover = 0;
				}
				// The 0.5 s delay keeps the old level visible behind the main fill before it
				// drains.
				LTDescr descr = LeanTween.value(gameObject, OnUpdateHpDamageGauge, damagedCountHP, (float)nowCountHP, 0.3f).setDelay(0.5f);
				prev_tween_id = descr.id;
				tweenDamageGaugeHP.enabled = true;
				spriteRecoverGaugeHP.enabled = false;
				tweenRecoverGaugeHP.enabled = false;
				
				// Recording the target at once makes this branch fire only once per HP change, not
				// every frame.
				mainCountHP = nowCountHP;
			}
			//回復時
			else if(mainCountHP < nowCountHP) {

				LTDescr descr = LeanTween.value(gameObject, OnUpdateHpGaugeRecover, mainCountHP, (float)nowCountHP, 0.3f);
				prev_tween_id_recover = descr.id;
				tweenDamageGaugeHP.enabled = false;
				spriteRecoverGaugeHP.enabled = true;
				tweenRecoverGaugeHP.enabled = true;
				
				mainCountHP = nowCountHP;
				// Moving the damage start to the recovered HP makes the next drop trail from the
				// new level.
				damagedCountHP = nowCountHP;
			}
		}
		
		private void OnUpdateHpMainGauge(float newvalue) {
			float ratio = newvalue / totalCountHP;
			spriteGaugeHP.fillAmount = ratio;
			spriteRecoverGaugeHP.fillAmount = ratio;
			// 体力危険
			if (spriteGaugeHP.fillAmount < 0.1f && !this.IsHpWarring) {
				this.IsHpWarring = true;
				SoundManager.PlaySound("se_1034", true);
			}
			else if (spriteGaugeHP.fillAmount > 0.1f && this.IsHpWarring) {
				this.IsHpWarring = false;
			}
		}
		
		private void OnUpdateHpDamageGauge(float newvalue) {
			damagedCountHP = newvalue;
			float ratio = newvalue / totalCountHP;
			spriteDamageGaugeHP.fillAmount = ratio;
			
			// When the damage tween reaches the current HP, the alpha tween on the damage fill is
			// switched off.
			if(newvalue == nowCountHP) {
				tweenDamageGaugeHP.enabled = false;
			}
			
			// The truncated value is what SetNowHP compares with nowCountHP on the next update.
			newValueHP = (int)newvalue;
		}
		
		private void OnUpdateHpGaugeRecover(float newvalue) {
			
			float ratio = newvalue / totalCountHP;
			spriteGaugeHP.fillAmount = ratio;
			spriteRecoverGaugeHP.fillAmount = ratio;
			// On recovery all three fills move together, so no damage trail shows.
			spriteDamageGaugeHP.fillAmount = ratio;
			
			if(newvalue == nowCountHP) {
				spriteRecoverGaugeHP.enabled = false;
				tweenRecoverGaugeHP.enabled = false;
			}
			
			newValueHP = (int)newvalue;
		}
		
		public void StartChainRecoverAnimation() {
			// Plays the chain-recover animation and sound only; the HP values are not changed
			// here.
			animChainRecover.Play("HP_Recover_10Chain");
			SoundManager.PlaySound("se_1043", true);
		}
	}
}
