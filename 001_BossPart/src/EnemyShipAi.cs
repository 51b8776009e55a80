/*
 * Drives one enemy ship through a single animation run. StartAi records a clip name and schedules
 * RealStart after a delay. RealStart plays the clip once and enters STEP_00, and Update watches
 * that step until the ship dies or the clip stops, then sets END, which IsFinish reports. Boss
 * ships also fire every three seconds once a Start*Shot method has set is_boss and a shot type.
 * The inherited m_pEnemyShipCtrl and m_pBattleMng fire the shots and supply the player ship as
 * target, and ChangeAnim crossfades to another clip and re-enters STEP_00.
 */
using UnityEngine;

public class EnemyShipAi : EnemyShipAiBase {


	public void StopAnim()
	{
		this.anim.Stop();
	}
	private enum STEP
	{
		INIT,
		STEP_00,
		STEP_01,
		STEP_02,
		STEP_03,
		STEP_04,
		STEP_05,
		END,
	}

	private enum SHOT_TYPE
	{
		SIDE,
		UPPER,
		LOWER,
	}

	/// <summary>
	/// INIT idles until RealStart runs, STEP_00 is the active phase, and END holds until ChangeAnim
	/// sets STEP_00 again.
	/// </summary>
	private STEP step = STEP.INIT;

	private Animation anim;
	private string anime_name;

	private float start_timer = 0.0f;

	private bool is_boss = false;
	private SHOT_TYPE shot_type = SHOT_TYPE.SIDE;
	private float shot_timer = 0.0f;


	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		this.anim = this.gameObject.GetComponent<Animation>();
		if(this.anim != null)
		{
			// With automatic play off, the ship stays still until RealStart starts the chosen
			// clip.
			this.anim.playAutomatically = false;
		}

		{
			AnimationManager anim_mng = AnimationManager.Instance;

			// Clips are registered under these names so StartAi and ChangeAnim can pick them by
			// string.
			this.anim.AddClip( anim_mng.move00, "ship_move_00" );
			this.anim.AddClip( anim_mng.move01, "ship_move_01" );
			this.anim.AddClip( anim_mng.move02, "ship_move_02" );
			this.anim.AddClip( anim_mng.move03, "ship_move_03" );

			this.anim.AddClip( anim_mng.boss_00, "ship_boss_00" );
			this.anim.AddClip( anim_mng.boss_01, "ship_boss_01" );
		}

		this.step = STEP.INIT;
	}

	// Update is called once per frame
	void Update ()
	{
		switch(this.step)
		{
			case STEP.INIT:
			break;

			case STEP.STEP_00:
			{
				if(this.is_boss)
				{
					this.UpdateBossShot();
				}

				// Both checks run in the same frame: a dead ship ends at once with its animation
				// stopped, otherwise the step ends when the one-shot clip finishes by itself.
				if(this.m_pEnemyShipCtrl.IsDead())
				{
					this.anim.Stop();
					this.step = STEP.END;

				}

				if(!anim.isPlaying)
				{
					this.step = STEP.END;
				}
			}
			break;

			case STEP.END:
			break;
		}
	}

	private void UpdateBossShot()
	{
		this.shot_timer += Time.deltaTime;

		// The timer is reset to zero rather than reduced by three, so any excess is dropped; at 60
		// fps a shot comes about every 180 frames.
		if(this.shot_timer < 3.0f)
		{//3秒に一回
			return;
		}

		this.shot_timer = 0.0f;

		// The timer is already reset here, so a dead ship goes through a full interval before the
		// next check.
		if(this.m_pEnemyShipCtrl.IsDead())
		{
			return;
		}

		switch(this.shot_type)
		{
			case SHOT_TYPE.SIDE:
			//ねらい撃つ
			this.m_pEnemyShipCtrl.ShotTargetBullet(
				1,
				this.m_pBattleMng.player_ship,
				AttackObject.TYPE.BULLET_NORMAL,
				TargetBulletBase.GetRandomColor(),
				3,
				0,
				string.Empty,
				1.0f);
			break;
			
			case SHOT_TYPE.UPPER:
			//ねらい撃つ
			this.m_pEnemyShipCtrl.ShotTargetMissile(
				1,
				this.m_pBattleMng.player_ship,
				AttackObject.TYPE.MISSILE_NORMAL,
				TargetBulletBase.GetRandomColor(),
				true,
				0);
			break;
			
			case SHOT_TYPE.LOWER:
			//ねらい撃つ
			this.m_pEnemyShipCtrl.ShotTargetMissile(
				1,
				this.m_pBattleMng.player_ship,
				AttackObject.TYPE.MISSILE_NORMAL,
				TargetBulletBase.GetRandomColor(),
				false,
				0);
			break;
		}
	}

	private void RealStart()
	{
		Vector3 pos = this.gameObject.transform.parent.transform.position;
		// Forces the parent's z to 0 before the clip plays, whatever depth the ship was spawned
		// at.
		pos.z = 0.0f;
		this.gameObject.transform.parent.transform.position = pos;

		// WrapMode.Once lets the clip stop by itself, which is what moves Update from STEP_00 to
		// END.
		this.anim.wrapMode = WrapMode.Once;
		this.anim.Play(this.anime_name);

		this.step = STEP.STEP_00;
	}

	public void StartAi(string anime_name,float time)
	{
		this.anime_name = anime_name;
		// Invoke calls RealStart by name after time seconds; the clip name is stored first because
		// RealStart takes no arguments.
		this.Invoke("RealStart",time);
	}

	private void AnimationEvent()
	{
		DebugUtils.Log("event");

		// Each event fires one aimed bullet, the same bullet as the boss SIDE shot.
		this.ShotBullet();
	}

	public void ShotBullet()
	{
		if(this.m_pEnemyShipCtrl.IsDead())
		{
			return;
		}

		//ねらい撃つ
		this.m_pEnemyShipCtrl.ShotTargetBullet(
			1,
			this.m_pBattleMng.player_ship,
			AttackObject.TYPE.BULLET_NORMAL,
			TargetBulletBase.GetRandomColor(),
			3,
			0,
			string.Empty,
			1.0f);

	}

	public override bool IsFinish()
	{
		return this.step == STEP.END;
	}

	public void ChangeAnim(string anim_name)
	{
		// Half-second crossfade; the step goes back to STEP_00, so a ship that had reached END is
		// watched again.
		this.anim.CrossFade(anim_name,0.5f);
		this.step = STEP.STEP_00;
	}

	//今、やってるアニメーションから弾を発射する

	private void StartSideShot()
	{
		// Setting is_boss makes Update call UpdateBossShot, and the shot type picks which attack
		// it fires.
		this.is_boss = true;
		this.shot_type = SHOT_TYPE.SIDE;
	}

	private void StartUpperShot()
	{
		this.is_boss = true;
		this.shot_type = SHOT_TYPE.UPPER;
	}

	private void StartLowerShot()
	{
		this.is_boss = true;
		this.shot_type = SHOT_TYPE.LOWER;
	}
}
