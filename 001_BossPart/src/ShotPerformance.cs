/*
 * Fires one volley of bullets from each shot point of the ship this component sits on, then waits
 * until every bullet is gone and removes itself. Start reads the ship's shot point groups and
 * gives each point an outward velocity for its group and a shuffled launch delay. Update does
 * nothing until Init sets the index, the effect id and the UPDATE step. CreateBullet picks the
 * bullet and sound from the effect id, and OnDestroy removes any bullets still alive.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ShotPerformance : MonoBehaviour
{
	private enum STEP
	{
		INIT,
		UPDATE,
		CHECK_END,
		END
	}

	/// <summary>
	/// Spacing between launch delays within a group: n live points get 0, 0.2, …, 0.2*(n-1) in
	/// shuffled order.
	/// </summary>
	private const float SHOT_INTERVAL = 0.2f;

	private int index;

	private GameObject target;

	private int bullet_num;

	private float timer;

	private List<GameObject> attack_object_list = new List<GameObject>();

	private string effect_id;

	private ShotPerformance.STEP step;

	/// <summary>
	/// Jagged arrays indexed by group, then by point, with the group index following the
	/// ShipShotPoint cases.
	/// </summary>
	private GameObject[][] shotPoint;

	private float[][] shot_lag;

	private bool[][] is_shot;

	private Vector3[][] shot_vel;

	private void Awake()
	{
		this.timer = 0f;
		this.step = ShotPerformance.STEP.INIT;
	}

	public void Init( int index, string effect_id )
	{
		this.index = index;
		this.effect_id = effect_id;
		this.step = ShotPerformance.STEP.UPDATE;
	}

	private void Start()
	{
		GuildShipControl shipControl = base.gameObject.GetComponent<GuildShipControl>();
		this.shotPoint = shipControl.battle_ship_info.ShotPoint;
		// Five groups are allocated, one for each ShipShotPoint case handled below.
		this.shot_lag = new float[5][];
		this.is_shot = new bool[5][];
		this.shot_vel = new Vector3[5][];
		for ( int i = 0; i < this.shot_lag.Length; i++ ) {
			this.shot_lag[i] = new float[this.shotPoint[i].Length];
			this.is_shot[i] = new bool[this.shotPoint[i].Length];
			this.shot_vel[i] = new Vector3[this.shotPoint[i].Length];
		}
		for ( int j = 0; j < this.shotPoint.Length; j++ ) {
			int livePointCount = 0;
			for ( int k = 0; k < this.shotPoint[j].Length; k++ ) {
				this.is_shot[j][k] = false;
				this.shot_lag[j][k] = 0f;
				// Null slots get no velocity and are not counted in livePointCount.
				if ( !(this.shotPoint[j][k] == null) ) {
					Vector3 shotVelocity = Vector3.zero;
					switch ( (ShipShotPoint)j ) {
					case ShipShotPoint.ShotPointF:
						shotVelocity = base.gameObject.transform.forward;
						break;
					case ShipShotPoint.ShotPointU:
						shotVelocity = base.gameObject.transform.up;
						break;
					case ShipShotPoint.ShotPointD:
						shotVelocity = -base.gameObject.transform.up;
						break;
					case ShipShotPoint.ShotPointL:
						shotVelocity = -base.gameObject.transform.right;
						break;
					case ShipShotPoint.ShotPointR:
						shotVelocity = base.gameObject.transform.right;
						break;
					}
					// Each direction is a unit axis of the ship, scaled to a speed of 25.
					shotVelocity *= 25f;
					this.shot_vel[j][k] = shotVelocity;
					livePointCount++;
				}
			}
			float[] shotLags = new float[livePointCount];
			for ( int l = 0; l < livePointCount; l++ ) {
				shotLags[l] = SHOT_INTERVAL * l;
			}
			// The shuffled delays fill the group's first livePointCount slots; the remaining slots
			// keep 0.
			shotLags = ArrayUtil.ShuffleArray<float>( shotLags );
			shotLags.CopyTo( this.shot_lag[j], 0 );
		}
	}

	private void Update()
	{
		ShipControlBase shipControl = base.gameObject.GetComponent<ShipControlBase>();
		switch ( this.step ) {
		case ShotPerformance.STEP.INIT:
			break;
		case ShotPerformance.STEP.UPDATE:
			this.timer += Time.deltaTime;
			bool allShot = true;
			for ( int i = 0; i < this.shotPoint.Length; i++ ) {
				for ( int j = 0; j < this.shotPoint[i].Length; j++ ) {
					// Each point fires once, when the timer reaches its delay. Null points are
					// marked as shot without a bullet, so the volley can still complete.
					if ( !this.is_shot[i][j] && this.timer >= this.shot_lag[i][j] ) {
						if ( this.shotPoint[i][j] != null ) {
							this.CreateBullet( this.index, base.gameObject, shipControl.battle_ship_info.strength, this.shotPoint[i][j].transform.position, this.shot_vel[i][j] );
						}
						this.is_shot[i][j] = true;
					}
					if ( !this.is_shot[i][j] ) {
						allShot = false;
					}
				}
			}
			if ( allShot ) {
				this.step = ShotPerformance.STEP.CHECK_END;
			}
			break;
		case ShotPerformance.STEP.CHECK_END:
			{
				bool allBulletsGone = true;
				foreach ( GameObject attackObject in this.attack_object_list ) {
					if ( attackObject ) {
						allBulletsGone = false;
						break;
					}
				}
				// Destroy runs OnDestroy and removes the component at the end of the frame; the
				// END step is set in the meantime.
				if ( allBulletsGone ) {
					UnityEngine.Object.Destroy( this );
					this.step = ShotPerformance.STEP.END;
				}
				break;
			}
		case ShotPerformance.STEP.END:
			break;
		}
	}

	/// <summary>
	/// Listed effect ids use a named looping bullet. Any other id uses the white normal bullet with
	/// an attack effect picked by the grade of strength, so grade 3 loads gvg_attack03 through the
	/// d2 format.
	/// </summary>
	private GameObject CreateBullet( int index, GameObject ship, float strength, Vector3 pos, Vector3 vel )
	{
		GameObject bullet = null;
		AttackObject.IgnoreCollisionLayer();
		GameObject effectPrefab = null;
		switch ( this.effect_id ) {
		case "r1001":
			bullet = EffectManager.Instance.CreateBullet( "skill_c_ra01loop" );
			SoundManager.Play3DSound( "se_1009", pos, true );
			break;
		case "g1001":
			bullet = EffectManager.Instance.CreateBullet( "skill_c_ga01loop" );
			SoundManager.Play3DSound( "se_1009", pos, true );
			break;
		case "g1003":
			bullet = EffectManager.Instance.CreateBullet( "skill_c_ga02loop" );
			SoundManager.Play3DSound( "se_1009", pos, true );
			break;
		case "b1001":
			bullet = EffectManager.Instance.CreateBullet( "skill_c_ba01loop" );
			SoundManager.Play3DSound( "se_1009", pos, true );
			bullet.AddComponent<OrientedObject>().Init( "skill_c_ba01loop(Clone)/ice_block", null );
			break;
		case "b1003":
			bullet = EffectManager.Instance.CreateBullet( "skill_c_ba09loop" );
			SoundManager.Play3DSound( "se_1018", pos, true );
			break;
		case "b1005":
			bullet = EffectManager.Instance.CreateBullet( "skill_c_ba10loop" );
			SoundManager.Play3DSound( "se_1016", pos, true );
			break;
		default:
			{
				GameObject original = AttackObjectManager.Instance.prefab_normal_bullet_white;
				bullet = UnityEngine.Object.Instantiate( original );
				int idx = PerformanceNormalDemo.ChangeGrade( strength );
				effectPrefab = EffectManager.Instance.LoadEffectPrefab( "gvg_attack" + idx.ToString( "d2" ) );
				GameObject effect = UnityEngine.Object.Instantiate( effectPrefab );
				effect.transform.parent = bullet.transform;
				effect.transform.localPosition = Vector3.zero;
				SoundManager.Play3DSound( "se_1009", pos, true );
				break;
			}
		}
		bullet.transform.position = pos;
		// Layer by side: index 0 uses the player attack layer, any other value the enemy layer.
		if ( index == 0 ) {
			bullet.layer = AttackObject.PLAYER_ATTACK_OBJECT_LAYER;
		}
		else {
			bullet.layer = AttackObject.ENEMY_ATTACK_OBJECT_LAYER;
		}
		Rigidbody bulletBody = bullet.GetComponent<Rigidbody>();
		if ( bulletBody != null ) {
			bulletBody.velocity = vel;
		}
		ConstantForce bulletForce = bullet.GetComponent<ConstantForce>();
		float thrust = 200f;
		// A constant force of mass times 200 along the ship's forward is applied, bending the
		// launch velocity toward the ship's facing.
		Vector3 force = bulletBody.mass * ship.transform.forward * thrust;
		bulletForce.force = force;
		// Each bullet is destroyed after two seconds unless removed sooner, which bounds how long
		// CHECK_END waits.
		UnityEngine.Object.Destroy( bullet, 2f );
		this.attack_object_list.Add( bullet );
		return bullet;
	}

	/// <summary>
	/// Also runs when PerformanceBase.ForceFinish destroys this component, so bullets never outlive
	/// it.
	/// </summary>
	private void OnDestroy()
	{
		foreach ( GameObject attackObject in this.attack_object_list ) {
			if ( attackObject ) {
				UnityEngine.Object.Destroy( attackObject );
			}
		}
		this.attack_object_list.Clear();
	}
}
