/*
 * Draws a boss-battle enemy HP bar with a main bar and a trailing damage bar, and also fronts the
 * shared timer gauge and an alert-level badge. Init attaches it to the HUD top anchor, uses one
 * base sprite tinted by the enemy's element and hides it; Start looks up the timer gauge under the
 * UI frame. While active, Update compares displayed and current HP each frame and runs LeanTween
 * value tweens that set fill amounts as HP / max HP: a quick main-bar drop and a delayed
 * damage-bar drop on damage, and both bars together on recovery. Timer and alert methods forward
 * to the timer gauge or recolour and animate the badge and play a sound.
 */
using UnityEngine;
using MissionBattle.UI;

namespace BossPart
{
	public class BossHpGaugeBarEnemy2 : MonoBehaviour
	{

		public UISprite hp_main_sp;
		public UISprite hp_damage_sp;
		/// <summary>
		/// Found by path in Start; the timer methods below need Start to have run first.
		/// </summary>
		private BossTimeGaugeViewController timerGauge;
		public UILabel alert_level_label;
		public UISprite alert_level_sprite;
		public UISprite alert_lavel_color_sp;
		public DefineEnemyHpGaugeColor define_gauge_color;

		//---------------------------------------------------------
		private BossEnemyShipControl enemy_ship_con;
		private float now_hp;
		private float max_hp;
		/// <summary>
		/// Badge sprite names are this prefix plus the level number, e.g. level 3 gives
		/// "num_chain_3".
		/// </summary>
		private string prefixSpriteName = "num_chain_";
		private float gauge_posY = -154f; // ゲージ表示のオフセット
		//---------------------------------------------------------
		private float disp_main_hp; // ゲージ表示
		private float disp_damage_hp; // ダメージゲージ表示
		//---------------------------------------------------------
		private int  prev_tween_id;
		//---------------------------------------------------------

		/// <summary>
		/// アラートレベルカラー
		/// </summary>
		private static readonly Color alertLV1 = new Color(0.878f, 0.878f, 0.878f);
		private static readonly Color alertLV2 = new Color(0.608f, 0.89f, 0.99f);
		private static readonly Color alertLV3 = new Color(0, 0.53f, 0.835f);
		private static readonly Color alertLV4 = new Color(0.31f, 0.75f, 0.094f);
		private static readonly Color alertLV5 = new Color(0.812f, 0.866f, 0.215f);
		private static readonly Color alertLV6 = new Color(0.968f, 0.725f, 0.145f);
		private static readonly Color alertLV7 = new Color(0.968f, 0.474f, 0.145f);
		private static readonly Color alertLV8 = new Color(0.968f, 0.145f, 0.145f);
		private static readonly Color alertLV9 = new Color(0.627f, 0.145f, 0.968f);

		//属性カラーの定義
		private static readonly Color colorRed = new Color(250/255f, 15/255f, 65/255f);
		private static readonly Color colorGreen = new Color(0, 180/255f, 50/255f);
		private static readonly Color colorBlue = new Color(0, 135/255f, 255/255f);


		public bool activityFlag{
			get; set;
		}

		// Use this for initialization
		private void Awake()
		{

			// The badge starts hidden at level 1 and is shown later by SetAlertLevel.
			if(this.alert_level_sprite != null)
			{
				this.alert_level_sprite.gameObject.SetActive(false);
				this.alert_level_sprite.spriteName = this.prefixSpriteName + "1";
			}

			this.activityFlag = true;
			
			// Zero scale hides the bar until Init or OnEnable sets it back to one.
			transform.localScale = Vector3.zero;

		}
		private void Start()
		{
			if(timerGauge == null){
				timerGauge = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/AnchorTop").transform.FindChild("TimerGauge").GetComponent<BossTimeGaugeViewController>();
			}
		}
		
		// Update is called once per frame
		private void Update()
		{
			this.CheckEnemyHp();
			// Clearing activityFlag hides the bar at the end of the next frame it runs.
			if( this.activityFlag == false )
				this.gameObject.SetActive(false);
		}
		
		
		public void Init( BossEnemyShipControl esc )
		{
			this.enemy_ship_con = esc;

			this.transform.parent = BossHudManager.Instance.anchor_top.transform;
			this.transform.localPosition = new Vector3(0, this.gauge_posY, 0);
			// Boss bars sit 5 units lower than the -154 offset.
			if(esc.IsBoss) this.transform.localPosition += new Vector3(0, -5, 0);
			this.transform.localScale = Vector3.one;

			this.hp_main_sp.spriteName = "CooldownGauge_Base";

			// Only the tint changes per element; an unlisted element uses the red tint.
			switch( this.enemy_ship_con.enemy_ship_info.element )
			{
			case Element.ELEMENT.RED :
				this.hp_main_sp.color = colorRed;
				break;
			case Element.ELEMENT.GREEN :
				this.hp_main_sp.color = colorGreen;
				break;
			case Element.ELEMENT.BLUE :
				this.hp_main_sp.color = colorBlue;
				break;
			default :
				this.hp_main_sp.color = colorRed;
				this.hp_main_sp.spriteName = "CooldownGauge_Base";
				break;
			};
			
			this.gameObject.SetActive(false);
		}


		/*-----------------------------------------------*
		 * 
		 * タイマー開始時スフィアをスケールアップ
		 * 
		 *-----------------------------------------------*/
		public void PlayTimerAnimation(){
			// Needs a "TimerGauge_Effect" child under the timer gauge.
			this.timerGauge.transform.FindChild("TimerGauge_Effect").GetComponent<Animation>().Play();
		}
		
		
		public void PlayCautionAnim(float time){
			// A caution request is dropped while the timer gauge's own animation is still playing.
			if(this.timerGauge.GetComponent<Animation>().isPlaying){
				return;
			}
			this.timerGauge.PlayCautionAnim(time);
		}
		
		public void SetResetTimeColor(){
			this.timerGauge.SetResetTimeColor();
		}

		public void SetAttackTime(int time , float rate){
			// rate is used directly as the fill amount, so callers pass a 0 to 1 value.
			this.timerGauge.CreateDigit(time);
			this.timerGauge.spriteGaugeTimer.fillAmount = rate;
		}
		
		/*-----------------------------------------------*
		 * 
		 * アラートレベルセット
		 * 
		 *-----------------------------------------------*/
		public void SetAlertLevel(int lv_num){
			// The badge is only made visible while the enemy manager allows updates; the colour,
			// effect and sound below still apply either way.
			if(BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit)
			{
				this.alert_level_sprite.gameObject.SetActive(true);
			}
			
			// Levels 1 to 9 each have a colour and any other value uses level 1's, but the sprite
			// name below still takes the raw number, e.g. 12 gives "num_chain_12".
			switch(lv_num)
			{
			case 1:
				this.alert_lavel_color_sp.color = alertLV1;
				break;
			case 2:
				this.alert_lavel_color_sp.color = alertLV2;
				break;
			case 3:
				this.alert_lavel_color_sp.color = alertLV3;
				break;
			case 4:
				this.alert_lavel_color_sp.color = alertLV4;
				break;
			case 5:
				this.alert_lavel_color_sp.color = alertLV5;
				break;
			case 6:
				this.alert_lavel_color_sp.color = alertLV6;
				break;
			case 7:
				this.alert_lavel_color_sp.color = alertLV7;
				break;
			case 8:
				this.alert_lavel_color_sp.color = alertLV8;
				break;
			case 9:
				this.alert_lavel_color_sp.color = alertLV9;
				break;
			default:
				this.alert_lavel_color_sp.color = alertLV1;
				break;
			};
			
			
			
			// Needs an "Alert_Effect" child on this bar.
			this.transform.FindChild("Alert_Effect").GetComponent<Animation>().Play();
			this.alert_level_sprite.spriteName = this.prefixSpriteName + lv_num;
			SoundManager.PlaySound("se_1045", true);
		}
		
		/*-----------------------------------------------*
		 * Enemyの体力チェック
		 * 
		 *-----------------------------------------------*/
		private void CheckEnemyHp()
		{
			this.now_hp = this.enemy_ship_con.NowHP;
			this.max_hp = this.enemy_ship_con.MaxHP;
			
			// disp_main_hp starts at 0, so the first check with HP above 0 takes the recovery
			// branch and fills both bars from empty over 0.3 s.
			if( this.disp_main_hp > this.now_hp )
			{
				// 被ダメージ(左から伸びる)演出
				// メインゲージ
				LeanTween.value( this.gameObject, this.OnUpdateHpMainGauge, this.disp_main_hp, this.now_hp, 0.2f );
				// ダメージゲージ
				if( this.prev_tween_id != 0 ) LeanTween.cancel( this.gameObject, this.prev_tween_id );
				// Cancelling the previous damage tween lets a new hit restart the delay, e.g. HP
				// 100 to 70: the main bar falls to 0.7 in 0.2 s, and the damage bar waits 0.8 s
				// then falls from 1.0 to 0.7 over 0.3 s.
				LTDescr descr = LeanTween.value( this.gameObject, this.OnUpdateHpDamageGauge, this.disp_damage_hp, this.now_hp, 0.3f ).setDelay( 0.8f );
				this.prev_tween_id = descr.id;
				
				// Updated at once so the next frame does not start the same tween again.
				this.disp_main_hp = this.now_hp;
			}
			else if( this.disp_main_hp < this.now_hp )
			{
				// HP回復演出
				LeanTween.value( this.gameObject, this.OnUpdateHpGaugeRecover, this.disp_main_hp, this.now_hp, 0.3f );
				
				this.disp_main_hp = this.now_hp;
				// Recovery snaps the damage value too, so a later hit trails from the healed
				// amount.
				this.disp_damage_hp = this.now_hp;
			}
			
		}
		
		
		
		/////////////////////////////////////////////////////////////////////////
		// HPゲージ更新処理（メインゲージ）
		/////////////////////////////////////////////////////////////////////////
		private void OnUpdateHpMainGauge( float newvalue )
		{
			float fill_rate = newvalue / this.max_hp;
			this.hp_main_sp.fillAmount = fill_rate;
		}
		
		/////////////////////////////////////////////////////////////////////////
		// HPゲージ更新処理（ダメージゲージ）
		/////////////////////////////////////////////////////////////////////////
		private void OnUpdateHpDamageGauge( float newvalue )
		{
			// Stored on every step so a cancelling hit continues from where the damage bar
			// currently is.
			this.disp_damage_hp = newvalue;
			float fill_rate = newvalue / this.max_hp;
			this.hp_damage_sp.fillAmount = fill_rate;
		}
		
		/////////////////////////////////////////////////////////////////////////
		// HPゲージ回復演出
		/////////////////////////////////////////////////////////////////////////
		private void OnUpdateHpGaugeRecover( float newvalue )
		{
			float fill_rate = newvalue / this.max_hp;
			this.hp_main_sp.fillAmount = fill_rate;
			this.hp_damage_sp.fillAmount = fill_rate;
		}
		
		//----------------------------------------------------------------
		private void DetectHpGaugePosition()
		{
			if( this.enemy_ship_con != null )
			{
				if(!this.enemy_ship_con.IsBoss)
				{
					// The ship's arrival point x is used as the local x directly, with no screen
					// conversion.
					Vector3 scrpos = this.enemy_ship_con.Arrival_point;
					this.transform.localPosition = new Vector3(scrpos.x, this.gauge_posY,0);
				}
			}

			// Every bar, boss or not, is set back to full scale when shown.
			this.transform.localScale = Vector3.one;
		}
		
		void OnEnable()
		{
			this.DetectHpGaugePosition();
		}
	}	
}
