/*
 * Fires one volley of normal bullets from one side of the ship that BossShipControl.ShotBullet
 * adds this component to. Start fixes a single velocity from the mean of that side's shot points
 * toward the target's capsule center, and gives each point a shuffled delay. Update fires each
 * point through CreateBullet once its delay passes, then removes the component. On the local
 * player's ship, it also starts a bullet camera and reports each shot to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
	// 通常の弾を撃つスクリプト
	public class BossShotNormalBullet : MonoBehaviour {

		private enum STEP{
			INIT,
			UPDATE,
			END
		}
		
		/// <summary>
		/// Delays are multiples of this value: three shot points get 0, 0.2 and 0.4 s in shuffled
		/// order.
		/// </summary>
		const float SHOT_INTERVAL = 0.2f;		// 左右弾の間隔

		int index;
		GameObject target;
		AttackObject.TYPE bullet_type;
		float timer;
		STEP step;
		GameObject[] shotPoint;
		float[] shot_lag;
		bool[] is_shot;
		Vector3 shot_vel;
		BossNormalBulletCamera nbc = null;
		BossNormalBulletCamera2 nbc2 = null;
		
		
		/// <summary>
		/// AddComponent runs Awake at once, so the step is INIT until Init switches it to UPDATE.
		/// Start runs later and reads the target that Init stored.
		/// </summary>
		void Awake()
		{
			this.timer = 0;
			this.step = STEP.INIT;
		}
		
		public void Init( int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3 )
		{
			this.index = index;
			this.target = target;
			this.bullet_type = bullet_type;
			
			this.step = STEP.UPDATE;
		}
		
		void Start()
		{
			if( this.index == BossBattleSceneManager.Instance.GetMyIndex() )
			{
				nbc = null;
				nbc2 = null;
				
				nbc = BossCameraManager.Get().StartNormalBulletCamera(this.gameObject, this.target);
			}
			
			BossShipControl shipControl = this.gameObject.GetComponent<BossShipControl>();
			BossBattleSceneManager bbsm = BossBattleSceneManager.Instance;
			int side = BossShipControlBase.CheckSide( this.gameObject, target );
			
			CapsuleCollider cc = target.GetComponent<CapsuleCollider>();
			Vector3 end = target.transform.position + cc.center;
			
			// 左右どちらから撃つかの判定
			if( side > 0 ) {
				shotPoint = shipControl.battle_ship_info.ShotPoint[3];
			}else{
				shotPoint = shipControl.battle_ship_info.ShotPoint[2];
			}
			
			// 中央点
			Vector3 shotPos = Vector3.zero;
			int cnt = 0;
			for( int i=0; i<shotPoint.Length; i++ )
			{
				if( shotPoint[i]!=null )
				{
					shotPos += shotPoint[i].transform.position;
					cnt++;
				}
			}

			// Averages only the non-null points, so all bullets of the volley share one aim
			// origin.
			shotPos /= cnt;
			
			
			Vector3 start = shotPos;
			Vector3 shot_dir = end - start;

			// Speed is distance divided by 0.4, so the bullet covers the gap in 0.4 s. Example: 20
			// units gives speed 50. Stage velocity is then added so the bullet keeps up with the
			// moving stage.
			float dist = shot_dir.magnitude;
			float bullet_speed = 0.4f;
			float speed = dist / bullet_speed;
			Vector3 shot_speed_vec = shot_dir.normalized * speed;
			
			// 自艦の移動もベクトルとして加算する
			shot_speed_vec += bbsm.stage_velocity;
			
			this.shot_vel = shot_speed_vec;
			
			this.shot_lag = new float[this.shotPoint.Length];
			this.is_shot = new bool[this.shotPoint.Length];
			float[] shot_lag2;
			shot_lag2 = new float[cnt];
			// cnt delays are built and shuffled, then copied to the front of shot_lag; slots
			// beyond cnt stay 0. Delays follow array position, so a null point still takes up a
			// delay slot.
			for( int j=0; j<this.shotPoint.Length; j++ )
			{
				if( j < cnt )
				{
					shot_lag2[j] = BossShotNormalBullet.SHOT_INTERVAL * j;
				}
				this.is_shot[j] = false;
			}
			shot_lag2 = ArrayUtil.ShuffleArray<float>(shot_lag2);
			shot_lag2.CopyTo(this.shot_lag, 0);
			
		}
		
		void Update()
		{
			BossShipControl shipControl = this.gameObject.GetComponent<BossShipControl>();
			switch( this.step )
			{
			case STEP.INIT:
				break;
				
			case STEP.UPDATE:
				this.timer += Time.deltaTime;
				bool all_shot_end = true;
				for( int i=0; i<this.is_shot.Length; i++ )
				{
					// Each point fires once when the timer reaches its delay. Null points are
					// marked done without firing so the volley can still finish.
					if( !this.is_shot[i] && this.timer >= this.shot_lag[i] )
					{
						if( this.shotPoint[i] != null)
						{
							GameObject[] ignore_object = new GameObject[1];
							ignore_object[0] = this.gameObject;
							
							shipControl.CreateBullet(
								this.index,
								this.shotPoint[i].transform.position,
								this.shot_vel,
								this.bullet_type,
								ignore_object,
								false,
								0

							);
							if( this.nbc != null )
							{
								this.nbc.Shot();
							}
							if( this.nbc2 != null )
							{
								this.nbc2.Shot();
							}

						}
						this.is_shot[i] = true;
					}
					
					if( !is_shot[i] )
					{
						all_shot_end = false;
					}
				}
				
				// Only this component is destroyed, not the ship, once every point is done.
				if( all_shot_end )
				{
					Destroy( this );
					this.step = STEP.END;
				}
				
				break;
			case STEP.END:
				break;
				
			}
		}
	}
}
