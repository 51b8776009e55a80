/*
 * Drives a boss skill gauge made of a fill sprite, its outline and an Animation, and raises
 * Complete when the value reaches maxValueSkillGauge. AddSkillPoint and SetSkillPoint feed
 * SetSkillGauge, which clamps the value, sets the fill to value over max and plays the clips.
 * SetSkillDecreaseTime and CancelSkillDecreaseTime tween only the fill. While their isDecreasing
 * flag is set, SetSkillGauge does nothing, so points added meanwhile pile up in
 * targetValueSkillGauge and are applied when the tweens end.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class BossSkillGaugeHandler : MonoBehaviour
	{
		/// <summary>
		/// シルエットゲージスプライト
		/// </summary>
		public UISprite spriteGaugeSkillBar;

		/// <summary>
		/// ゲージ縁取りスプライト
		/// </summary>
		public UISprite spriteGaugeSkillOutline;

		/// <summary>
		/// スキルゲージアニメーション
		/// </summary>
		public Animation animSkillGauge;
		
		/// <summary>
		/// 必要スキルポイント最大値
		/// </summary>
		public float maxValueSkillGauge;
		
		/// <summary>
		/// 目標値
		/// </summary>
		public float targetValueSkillGauge;
		
		/// <summary>
		/// 現在値
		/// </summary>
		public float valueSkillGauge;
		
		/// <summary>
		/// 100％の時の基準値
		/// </summary>
		public float baseSkillGauge;
		
		/// <summary>
		/// ゲージ100%フラグ
		/// </summary>
		public bool isComplete;

		/// <summary>
		/// Clip names played on animSkillGauge: the Init clip resets the look, the OneTime clip
		/// plays on each value change, and the MAX clip plays once the gauge is full.
		/// </summary>
		private string animSkillgaugeOneTime = "SkillGauge_OneTime";
		private string animSkillGaugeMAX = "SkillGauge_MAX";
		private string animSkillGaugeInit = "SkillGauge_Init";

		public delegate void CompleteDelegate();
		
		/// <summary>
		/// Raised by SetSkillGauge on reaching the maximum and by SetSkillEnable for a gauge that
		/// is already full, in both cases only while isSkillEnabled is true.
		/// </summary>
		public event BossSkillGaugeHandler.CompleteDelegate Complete;

		/// <summary>
		/// ゲージを初期化し、白でゲージを表示する
		/// </summary>
		public void Init()
		{
			this.spriteGaugeSkillBar.color = Color.white;
			this.spriteGaugeSkillOutline.color = Color.white;

			// Reset also clears isComplete, so a later full gauge fires Complete again.
			Reset();
		}

		/// <summary>
		/// スキルゲージを0にする
		/// </summary>
		public void Reset()
		{
			this.spriteGaugeSkillBar.fillAmount = 0f;
			this.targetValueSkillGauge = 0f;
			this.isComplete = false;

			animSkillGauge.Play(animSkillGaugeInit);
		}

		/// <summary>
		/// クールタイム・スキルゲージの色を一新
		/// </summary>
		public void SetColor(Color coolColor, Color color, string str)
		{
			this.spriteGaugeSkillBar.color = color;
			this.spriteGaugeSkillOutline.color = color;
		}

		/// <summary>
		/// スキルポイントを直接設定する（一瞬で値が変わる）
		/// </summary>
		/// <param name="point">Point.</param>
		public void SetSkillPoint(long point)
		{
			// The point is stored as a float without bounds; SetSkillGauge clamps it to 0..max.
			this.targetValueSkillGauge = point;
			SetSkillGauge (this.targetValueSkillGauge);
		}

		/// <summary>
		/// スキルポイント減少（ボスレイドバージョン）
		/// </summary>
		/// <param name="time"> ｽｷﾙｹﾞｰｼﾞ減少にかかる時間</param>
		/// <param name="basePoint">減少後のスキルゲージ</param>
		public void SetSkillDecreaseTime(float time,long basePoint = 0)
		{
			// Raising isDecreasing first makes SetSkillGauge ignore every call until the second
			// tween below completes.
			this.isDecreasing = true;
			this.isComplete = false;
			this.targetValueSkillGauge = basePoint;

			// This tween only drives the fill through OnUpdateSkillGauge, and valueSkillGauge
			// keeps its old value until it completes. Only this first tween is kept in descr for
			// cancelling.
			this.descr = LeanTween.value(this.gameObject,OnUpdateSkillGauge,this.valueSkillGauge,basePoint,time).setOnComplete(() =>
			{
				this.valueSkillGauge = basePoint;
				// targetValueSkillGauge may have grown through AddSkillPoint during the first
				// tween, so this half-second tween climbs from basePoint back to it. For example,
				// basePoint 0 with 20 points added meanwhile ends at 20.
				LeanTween.value(this.gameObject,OnUpdateSkillGauge,this.valueSkillGauge,this.targetValueSkillGauge,0.5f).setOnComplete(() =>
				{
					this.isDecreasing = false;

					//デクリメント前のTweenに渡す分
					SetSkillGauge(this.targetValueSkillGauge);

				});
			});
		}

		/// <summary>
		/// ダメージを受けたとき時のゲージ減少をキャンセル
		/// </summary>
		public void CancelSkillDecreaseTime()
		{
			this.isDecreasing = true;
			if(descr != null)
			{
				descr.cancel();
				descr = null;
			}
			
			//未だ減少中
			this.descr = LeanTween.value(this.gameObject,OnUpdateSkillGauge,this.valueSkillGauge,0.0f,0.25f).setOnComplete(() =>
			                             {
				this.valueSkillGauge = 0f;
				LeanTween.value(this.gameObject,OnUpdateSkillGauge,this.valueSkillGauge,this.targetValueSkillGauge,0.25f).setOnComplete(() =>
				                                                                                                                         {
					this.isDecreasing = false;
					
					//デクリメント前のTweenに渡す分
					SetSkillGauge(this.targetValueSkillGauge);
					
				});
			});
		}


		/// <summary>
		/// ダメージなどでスキルゲージを減少 (旧)
		/// </summary>
		/// <param name="point">加算/減算するポイント</param>
		public void AddSkillPoint(int point)
		{
			this.targetValueSkillGauge += point;
			// Example with max 100: a target of 80 plus 30 gives 110, which clamps to 100, so
			// SetSkillGauge receives exactly the maximum. A target of 20 minus 50 clamps to 0.
			this.targetValueSkillGauge = Mathf.Clamp(this.targetValueSkillGauge, 0, maxValueSkillGauge);
			SetSkillGauge (this.targetValueSkillGauge);
		}

		/// <summary>
		/// 渡されたスキルポイントでスキルゲージを伸ばす （旧)
		/// </summary>
		/// <param name="value">設定するポイント</param>
		private void SetSkillGauge(float value)
		{
			if(!isDecreasing)
			{
				// Values below the maximum always pass. A full value passes only while the gauge
				// is not yet complete, so repeated full values neither replay the MAX clip nor
				// raise Complete twice. Dropping below the maximum or calling Reset re-arms it.
				if (value < maxValueSkillGauge || (value >= maxValueSkillGauge && valueSkillGauge <= maxValueSkillGauge && !isComplete))
				{
					this.targetValueSkillGauge = Mathf.Clamp(value, 0f, maxValueSkillGauge);

					if(this.valueSkillGauge != targetValueSkillGauge)
					{
						// When leaving a full gauge, the Init clip is replayed first to clear the
						// MAX look, and then the OneTime clip is queued.
						if(this.valueSkillGauge >= maxValueSkillGauge)
						{
							animSkillGauge.Play(animSkillGaugeInit);
							animSkillGauge.PlayQueued(animSkillgaugeOneTime);
						}
						else
						{
							animSkillGauge.Play(animSkillgaugeOneTime);
						}
					}

					// valueSkillGauge jumps straight to the target; only the decrease methods
					// animate the fill gradually.
					this.valueSkillGauge = this.targetValueSkillGauge;
					this.spriteGaugeSkillBar.fillAmount = this.valueSkillGauge / this.maxValueSkillGauge;

					if (value >= this.maxValueSkillGauge) 
					{
						this.isComplete = true;

						animSkillGauge.Play(animSkillGaugeMAX);
						
						// With skills disabled, isComplete still becomes true, and a later
						// SetSkillEnable(true) raises Complete.
						if (this.Complete != null && this.isSkillEnabled)
						{
							this.Complete();
						}
					} 
					else 
					{
						this.isComplete = false;
					}
				}
			}
		}

		/// <summary>
		/// 必殺技ゲージ100%時に必殺技を発動するかどうか
		/// falseの場合、必殺技を行っている最中にゲージが溜まったとしても溜まったままになる
		/// </summary>
		/// <param name="enable"></param>
		public void SetSkillEnable(bool enable)
		{
			this.isSkillEnabled = enable;

			if (this.isComplete && this.Complete != null && this.isSkillEnabled) 
			{
				this.Complete();
			}
		}
		
		//必殺技ゲージ発動できるかどうか
		private bool isSkillEnabled = false;

		/// <summary>
		/// True from the start of a decrease tween until its last tween completes; SetSkillGauge is
		/// blocked meanwhile.
		/// </summary>
		private bool isDecreasing = false;

		/// <summary>
		/// スキルゲージが段々減るときの更新
		/// </summary>
		/// <param name="value">Value.</param>
		private void OnUpdateSkillGauge(float value)
		{
			//デクリメント中
			this.spriteGaugeSkillBar.fillAmount = value / this.maxValueSkillGauge;
		}

		/// <summary>
		/// Handle of the first tween started by either decrease method, cancelled by
		/// CancelSkillDecreaseTime.
		/// </summary>
		private LTDescr descr;
	}
}
