/*
 * Draws an enemy's HP bar on the boss HUD with a main bar and a trailing damage bar. Init attaches
 * it to the HUD top anchor, picks a sprite by the enemy's element and hides it. While active,
 * Update compares the displayed HP with the ship's current HP each frame and starts LeanTween
 * value tweens whose callbacks set the sprite fill amounts as HP / max HP. On damage the main bar
 * drops quickly and the damage bar follows after a delay while blinking; on recovery both rise
 * together.
 */
using UnityEngine;
using DG.Tweening;

namespace BossPart
{
	public class BossHpGaugeBarEnemy : MonoBehaviour {

		public UISprite hp_main_sp;
		public UISprite hp_damage_sp;
		public UISprite hp_top_sp;
		public DefineEnemyHpGaugeColor define_gauge_color;

		/// <summary>
		/// Enabled when damage starts and disabled once the damage bar catches up or HP recovers.
		/// </summary>
		public Animator hp_damage_blinking_anim;

		//---------------------------------------------------------
		private BossEnemyShipControl enemy_ship_con;
		private float now_hp;
		private float max_hp;
		private float gauge_posY = -154f; // ゲージ表示のオフセット
		//---------------------------------------------------------
		private float disp_main_hp; // ゲージ表示
		private float disp_damage_hp; // ダメージゲージ表示
		//---------------------------------------------------------
		private int  prev_tween_id;
		//---------------------------------------------------------

		// Use this for initialization
		private void Awake()
		{
			this.hp_top_sp.fillAmount = 1.0f;
			this.activityFlag = true;
			
			// Zero scale hides the bar until Init sets it back to one.
			transform.localScale = Vector3.zero;
		}
		private void Start()
		{
			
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

			switch( this.enemy_ship_con.enemy_ship_info.element )
			{
			case Element.ELEMENT.RED :
				this.hp_main_sp.spriteName = "gauge_skill_red";
				break;
			case Element.ELEMENT.GREEN :
				this.hp_main_sp.spriteName = "gauge_skill_green";
				break;
			case Element.ELEMENT.BLUE :
				this.hp_main_sp.spriteName = "gauge_skill_blue";
				break;
			default :
				this.hp_main_sp.spriteName = "gauge_skill";
				break;
			};
			
			// The bar starts hidden; OnEnable positions it when it is shown.
			this.gameObject.SetActive(false);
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

				this.hp_damage_blinking_anim.enabled = true;
				// Updated at once so the next frame does not start the same tween again.
				this.disp_main_hp = this.now_hp;
			}
			else if( this.disp_main_hp < this.now_hp )
			{
				// HP回復演出
				LeanTween.value( this.gameObject, this.OnUpdateHpGaugeRecover, this.disp_main_hp, this.now_hp, 0.3f );
				this.hp_damage_blinking_anim.enabled = false;
				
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
			
			if( newvalue == this.now_hp )
			{
				this.hp_damage_blinking_anim.enabled = false;
			}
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


		public bool activityFlag{
			get; set;
		}

		//----------------------------------------------------------------
		private void DetectHpGaugePosition()
		{
			if( this.enemy_ship_con != null )
			{
				if(!this.enemy_ship_con.IsBoss)
				{
					// Non-boss bars follow the ship horizontally using its collision centre
					// converted to screen coordinates; boss bars keep the Init position.
					Vector3 scrpos = this.enemy_ship_con.GetCollisionCenter();
					Vector3 temp =  BossQuestCameraManager.Instance.WorldToScreenPoint( scrpos ,false);
					this.transform.localPosition = new Vector3(temp.x, this.gauge_posY,0);
					this.transform.localScale = Vector3.one;
				}
			}
		}
		
		void OnEnable()
		{
			this.DetectHpGaugePosition();
		}

		private void OnDestroy()
		{
		}
	}
}
