/*
 * Controls one missile volley from a firing ship. After Init supplies the shooter index, target,
 * missile type and arrival time, Start may start the missile camera and plans the upper volley:
 * each non-null upper shot point gets a launch velocity toward a point a fifth of the way to a
 * randomly offset target, plus a shuffled launch delay. Update fires each point once its delay
 * passes, applying constant gravity, and when a bullet stops rising it replaces that force with
 * one that steers the bullet onto the target. The component removes itself once every point has
 * fired and every bullet was steered, or after arrival_time plus one second.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotNormalMissile2 : MonoBehaviour {

	private int index;
	private GameObject target;
	private AttackObject.TYPE	missile_type;
	private int bullet_num;
	private const float SHOT_INTERVAL = 0.1f;
	private const float shoot_out_ratio = 0.5f;
	/// <summary>
	/// Vertical acceleration in world units per second squared; Update applies it as a constant
	/// force of mass times this value.
	/// </summary>
	private const float	GRAVITY = -98.0f;
	private float arrival_time;
	private float timer;
	/// <summary>
	/// Outer index 0 is the upper volley filled by ShotUpperMissile; each inner array runs parallel
	/// to that volley's shot point list.
	/// </summary>
	private float[][] shot_lag = new float[2][];
	private bool[][] is_shot = new bool[2][];
	private UnityEngine.Vector3[][] shot_vel = new UnityEngine.Vector3[2][];
	private GameObject[][] shotPoint = new GameObject[2][];
	private List<GameObject> bullet_list = new List<GameObject>();

	enum STEP{
		INIT,
		SHOOT_OUT,
		STRAIGHT,
		END
	}
	STEP step;

	private void Awake() {
		timer = 0.0f;
		step = STEP.INIT;
	}

	/// <summary>
	/// Must run before Start, which reads index, target, missile_type and arrival_time.
	/// </summary>
	public void Init(int index,GameObject target,AttackObject.TYPE missile_type,float arrival_time) {
		this.index = index;
		this.target = target;
		this.missile_type = missile_type;
		this.arrival_time = arrival_time;
	}

	private void Start () {
		if(index == BattleSceneManager.Instance.GetMyIndex()){
			CameraManager.Instance.StartMissileCamera2(gameObject,target);
		}
		//シュート
		ShotUpperMissile(index,target,missile_type);
		step = STEP.SHOOT_OUT;
	}

	/// <summary>
	/// Solves for a launch velocity that reaches target_pos after half of arrival_time under
	/// constant vertical acceleration gravity: horizontal speed is horizontal distance over t,
	/// vertical speed comes from h2 = h1 + vy·t + ½g·t². Example: arrival_time 2 gives t = 1;
	/// rising 10 units with g = -98 gives vy = (10 + 49) / 1 = 59. arrival_time must be positive.
	/// </summary>
	private Vector3 CalcShotVel(Vector3 shot_pos,Vector3 target_pos,float gravity){
		Vector3	direction = target_pos - shot_pos;

		direction.y = 0.0f;
		float	h1 = shot_pos.y;
		float	h2 = target_pos.y;
		float	x = direction.magnitude;
		float	t = (arrival_time * 0.5f);//飛翔時間を半分に設定
		float	xz_speed = x / t;

		Vector3	shot_vel = direction.normalized * xz_speed;

		// Adds the stage velocity to the horizontal part; its y component is overwritten just
		// below.
		shot_vel += BattleSceneManager.Instance.stage_velocity;

		float	g = gravity;
		float	y_speed = ((h2-h1) - 0.5f * g * t * t) / t;

		shot_vel.y = y_speed;

		return shot_vel;
	}

	private void ShotUpperMissile(int index,GameObject target,AttackObject.TYPE missile_type){
		ShipControl	my_scs = this.gameObject.GetComponent<ShipControl>();
		ShipControl	enemy_scc = target.GetComponent<ShipControl>();
		Vector3	target_pos = enemy_scc.GetCollisionCenter();
		CapsuleCollider enemyCapsule = enemy_scc.GetComponent<CapsuleCollider>();
		GameObject[]	shot_point_list = my_scs.battle_ship_info.MineShipSetting.GetShotPoints(ShipShotPoint.ShotPointU);
		shotPoint[0] = shot_point_list;
		this.shot_lag[0] = new float[shot_point_list.Length];
		is_shot[0] = new bool[shot_point_list.Length];
		int	valid_shot_point_num = 0;
		for(int i=0;i<shot_point_list.Length;i++){
			if(shot_point_list[i] != null){
				valid_shot_point_num++;
			}
		}
		// Lags are sized by the non-null count; velocities are kept by position i for every
		// non-null point.
		float[]	shot_lag = new float[valid_shot_point_num];
		shot_vel[0] = new UnityEngine.Vector3[shot_point_list.Length];

		CapsuleCollider capsule = this.gameObject.GetComponent<CapsuleCollider>();
		for(int i=0;i<shot_point_list.Length;i++){
			// The first valid_shot_point_num delays are 0, 0.1, 0.2 seconds and so on; with 4
			// points of which 3 are non-null the delays are 0, 0.1 and 0.2.
			if(i < valid_shot_point_num){
				//ショット間隔を設定
				shot_lag[i] = SHOT_INTERVAL * (float)i;
			}
			if(shot_point_list[i] != null){
				//ターゲットが被弾間隔の長さの間でランダムに散らばる
				Vector3 rand_target_pos = target_pos;
				// Half the length of the target capsule's straight section; the aim point shifts
				// along z by up to this much either way.
				float	up_down = enemyCapsule.height*0.5f - enemyCapsule.radius;
				float rand = UnityEngine.Random.Range(-up_down,up_down);
				rand_target_pos.z += rand;
				//ターゲットの近い方の弾道を低くなるようにずらす(着弾時間が短くなる)
				rand_target_pos -= shot_point_list[i].transform.position;
				rand_target_pos *= 0.2f;
				rand_target_pos += shot_point_list[i].transform.position;
				rand_target_pos.y += capsule.radius*3.0f;

				//初速ベクトル(速度)を算出
				shot_vel[0][i] = CalcShotVel(shot_point_list[i].transform.position,rand_target_pos,GRAVITY);
			}
			// Every slot starts unfired, including null points, which Update marks fired without
			// creating a bullet.
			is_shot[0][i] = false;
		}

		//ShotLagをシャッフルして渡す
		shot_lag = ArrayUtil.ShuffleArray(shot_lag);
		// The shuffled delays fill the front of this.shot_lag[0]; slots past the non-null count
		// keep 0.
		shot_lag.CopyTo(this.shot_lag[0],0);
	}

	private void ShotDownerMissile(int index,GameObject target,AttackObject.TYPE missile_type){
		ShipControl	my_scs = this.gameObject.GetComponent<ShipControl>();
		ShipControl	enemy_scc = target.GetComponent<ShipControl>();
		Vector3	target_pos = enemy_scc.GetCollisionCenter();
		CapsuleCollider enemyCapsule = enemy_scc.GetComponent<CapsuleCollider>();
		GameObject[]	shot_point_list = my_scs.battle_ship_info.MineShipSetting.GetShotPoints(ShipShotPoint.ShotPointU);
		shotPoint[1] = shot_point_list;
		this.shot_lag[1] = new float[shot_point_list.Length];
		is_shot[1] = new bool[shot_point_list.Length];

		int	valid_shot_point_num = 0;
		for(int i=0;i<shot_point_list.Length;i++){
			if(shot_point_list[i] != null){
				valid_shot_point_num++;
			}
		}
		float[]	shot_lag = new float[valid_shot_point_num];
		shot_vel[1] = new UnityEngine.Vector3[shot_point_list.Length];

		for(int i=0;i<shot_point_list.Length;i++){
			if(i < valid_shot_point_num){
				//ショット間隔を設定
				shot_lag[i] = SHOT_INTERVAL * (float)i;
			}
			if(shot_point_list[i] != null){
				//下方向から撃つ
				Vector3 rand_target_pos = target_pos;
				float	up_down = enemyCapsule.height*0.5f - enemyCapsule.radius;
				float rand = UnityEngine.Random.Range(-up_down,up_down);
				rand_target_pos.z += rand;

				//初速ベクトル(速度)を算出
				shot_vel[1][i] = CalcShotVel(shot_point_list[i].transform.position,rand_target_pos,-GRAVITY);
			}
			is_shot[1][i] = false;
		}

		//ShotLagをシャッフルして渡す
		shot_lag = ArrayUtil.ShuffleArray(shot_lag);
		shot_lag.CopyTo(this.shot_lag[1],0);
	}

	private void Update () {
		switch(step){
		case STEP.INIT:
			break;
		case STEP.SHOOT_OUT:
			timer += Time.deltaTime;
			//仕込みが全て発射されたかのフラグ
			bool done = true;

			Vector3 gravity_velocity = new Vector3(0.0f,0.0f,0.0f);
			//0:Upper
			for(int i=0;i<is_shot[0].Length;i++){
				//シート開始時間(発射間隔はランダム)
				if(!is_shot[0][i] && (timer >= shot_lag[0][i])){
					// Null shot points are still marked fired below, so they do not hold back
					// completion.
					if(shotPoint[0][i] != null){
						GameObject[]	info = new GameObject[1];
						info[0] = this.gameObject;
						GameObject shot_attack_object =
							this.gameObject.GetComponent<ShipControl>().CreateBullet(index,shotPoint[0][i].transform.position,
								shot_vel[0][i],
								missile_type, 
								info, 
								true, 
								0);
						bullet_list.Add(shot_attack_object);
						Rigidbody rigid = shot_attack_object.GetComponent<Rigidbody>();
						ConstantForce constantForce = shot_attack_object.GetComponent<ConstantForce>();
						// ConstantForce applies mass × GRAVITY each physics step, an acceleration
						// of -98 on y whatever the bullet's mass.
						gravity_velocity.y = rigid.mass * GRAVITY;
						constantForce.force = gravity_velocity;
					}
					//フラグが立っているので1度だけ発射される
					is_shot[0][i] = true;
				}
				if(!is_shot[0][i]){
					done = false;
				}
			}
			//最低1発発射されているらしい
			if(bullet_list.Count == 0){
				done = false;
			}
			//上方向から被弾しているかのチェック
			for(int i=0;i<bullet_list.Count;i++){
				GameObject bullet = bullet_list[i];
				Rigidbody rigid = bullet.GetComponent<Rigidbody>();
				ShipControl	enemy_scc = target.GetComponent<ShipControl>();
				Vector3	target_pos = enemy_scc.GetCollisionCenter();
				CapsuleCollider enemyCapsule = enemy_scc.GetComponent<CapsuleCollider>();
				//Y方向へ動かなくなったら標的に真上から着弾させる軌道計算を行う
				if(rigid.velocity.y <= 0.0f){
					Vector3 shot_pos = bullet.transform.position;
					Vector3 rand_target_pos = target_pos;
					float	up_down = enemyCapsule.height*0.5f - enemyCapsule.radius;
					float rand = UnityEngine.Random.Range(-up_down,up_down);
					rand_target_pos.z += rand;

					float	t = (arrival_time * 0.5f);//飛翔時間を半分に設定
					//ある程度は上に昇るからそこを考慮して、今の速度に残りの上昇速度を足して求める
					Vector3	target_velocity = 2.0f * ((rand_target_pos - shot_pos) - (rigid.velocity*t)) / (t*t);

					ConstantForce constantForce = bullet.GetComponent<ConstantForce>();
					Vector3	force = rigid.mass * target_velocity;
					constantForce.force = force;
					// Removal means each bullet receives the steering force only once.
					bullet_list.RemoveAt(i);
				}
			}

			//ミサイルの発射フェーズが終了したらミサイルスクリプトを削除
			if((done && (bullet_list.Count == 0)) || timer > arrival_time+1.0f){
				// Destroy(this) removes only this component, not the ship; fired bullets keep the
				// forces already set on them.
				Destroy(this);
				step = STEP.END;
			}
			break;
		case STEP.STRAIGHT:
			break;
		case STEP.END:
			break;
		}

	}
}
