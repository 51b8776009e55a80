/*
 * Shows a boss battle timer: a fill gauge, two digit sprites for the remaining seconds, a title
 * image and a boss icon, plus a caution animation. Awake runs Init to empty the gauge and give any
 * unnamed digit sprite the zero sprite. It then looks up the title and icon children by name when
 * they were not assigned. CreateDigit sets the digits, while PlayCautionAnim and SetResetTimeColor
 * both end by stopping the caution clip and restoring white colours.
 */
using UnityEngine;


namespace MissionBattle.UI
{
	public class BossTimeGaugeViewController : MonoBehaviour
	{
		/// <summary>
		/// Digit sprite names are this prefix followed by a single digit.
		/// </summary>
		private string prefixSpriteName = "num_chain_";

		public UISprite spriteGaugeTimer; // 残り時間の変わるスプライト
		public UILabel	labelCountTimer; //残り時間の値

		public UISprite textTitle;//ボス討伐戦タイトル画像
		public UISprite iconBoss;//ボスアイコン

		public UISprite spriteCountTimer_01;//１の位スプライト
		public UISprite spriteCountTimer_10;//１０の位スプライト
		
		/// <summary>
		/// 最大カウントダウン時間
		/// </summary>
		/// <value>The max count time.</value>
		private int maxCountTime{ get; set; }
		
		/// <summary>
		/// 現在のカウントダウン時間
		/// </summary>
		/// <value>The now count time.</value>
		private int nowCountTime{ get; set; }

		//-------------------------------------------------------------------------------------
		// システムメソッド
		//-------------------------------------------------------------------------------------
		private void OnEnable()
		{
		}

		//-------------------------------------------------------------------------------------
		// ユーザメソッド
		//-------------------------------------------------------------------------------------

		private void Init()
		{

			// 時間を初期化
			spriteGaugeTimer.fillAmount = 0f;


			// Only unset names are filled, so names set in the inspector are kept.
			if (spriteCountTimer_01.spriteName == null)
			{
				spriteCountTimer_01.spriteName = prefixSpriteName + "0";
			}
			
			if (spriteCountTimer_10.spriteName == null)
			{
				spriteCountTimer_10.spriteName = prefixSpriteName + "0";
			}

		}


		//-------------------------------------------------------------------------------------
		// システムメソッド
		//-------------------------------------------------------------------------------------
		private void Awake()
		{
			Init();
			
			if(iconBoss == null)
			{
				// FindChild with a plain name searches direct children only, so these objects must
				// sit right under this transform.
				iconBoss = transform.FindChild("Icon_Boss").GetComponent<UISprite>();
			}

			if(textTitle == null)
			{
				textTitle = transform.FindChild("Text_Title").GetComponent<UISprite>();
			}
		}

		/// <summary>
		///  渡された値で残り時間の数字を表示する
		/// </summary>
		/// <param name="num">Number.</param>
		public void CreateDigit( int num)
		{		
			// The case is picked by the number of decimal characters. 7 gives tens 0 and ones 7,
			// 42 gives 4 and 2, and three or more characters leave both sprites unchanged.
			int digit = num.ToString().Length;
			
			switch (digit)
			{
				case 1:// 10の位を作る必要なし
				{
					spriteCountTimer_10.spriteName = prefixSpriteName + "0";
					spriteCountTimer_01.spriteName = prefixSpriteName + num % 10;
					
					break;
				}
				case 2:
				{

					spriteCountTimer_01.spriteName = prefixSpriteName + num % 10;
					spriteCountTimer_10.spriteName = prefixSpriteName + (num / 10) % 10;
					
					break;
				}
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// 30秒切った場合の表示（ボスイラストボードで使用（ボススキルゲージではない））
		/// </summary>
		/// <param name="time">Time.</param>
		public void PlayCautionAnim(float time = 0f)
		{

			Animation anim = GetComponent<Animation>();

			// The wait defaults to the clip length; a non-zero time overrides it.
			float clipTimeBossCount = anim.GetClip("TimerGaugeCaution").length;
			
			if(time != 0f)
			{
				clipTimeBossCount = time;
			}

			//アニメーション開始
			anim.Play("TimerGaugeCaution");
			
			// After the wait, the clip is stopped and the digit, title and icon colours are set
			// back to white.
			CoroutineExtensions.WaitThenCallbackRoutine(this, clipTimeBossCount,()=>
			{
				anim.Stop("TimerGaugeCaution");

				spriteCountTimer_01.color = Color.white;
				spriteCountTimer_10.color = Color.white;
				
				textTitle.color = Color.white;
				iconBoss.color = Color.white;
				
			});

		}
		/// <summary>
		/// Performs the same reset as the end of PlayCautionAnim, but immediately. A wait already
		/// started by that method still runs its reset later.
		/// </summary>
		public void SetResetTimeColor()
		{
			Animation anim = GetComponent<Animation>();
			anim.Stop("TimerGaugeCaution");
			
			spriteCountTimer_01.color = Color.white;
			spriteCountTimer_10.color = Color.white;
			
			textTitle.color = Color.white;
			iconBoss.color = Color.white;

		}
	}
}
