/*
 * Fires a homing-missile volley at one target ship in two groups, one arcing down from above and
 * one arcing up from below. Init must run first to set the target id, color list and ado_id. Start
 * then looks the ship up, splits the missiles between the two groups, creates temporary
 * launch-point objects, and precomputes each missile's launch velocity, aim offset and shuffled
 * delay. Update spawns each missile through BossShipControl once its delay has passed and hands
 * out colors in firing order. When every slot has fired, it destroys the launch points and then
 * this component.
 */
using UnityEngine;

namespace BossPart{
	public class BossShotHomingMissile : MonoBehaviour{
		
		/// <summary>
		/// Delay step between missiles in one group: before the shuffle, the n-th slot waits n ×
		/// 0.1 s.
		/// </summary>
		const float SHOT_INTERVAL = 0.1f;
		/// <summary>
		/// Vertical acceleration used both for the arc solved in CalcShotVel and for the
		/// ConstantForce put on each upper missile; the lower group uses its negation, so the two
		/// arcs mirror each other.
		/// </summary>
		const float GRAVITY = -98.0f;
		private enum STEP{
			INIT = 0,
			UPDATE,
			END,
		}

		AttackObject.TYPE missile_type;

		//ミサイル一個のコンポーネントがいる？
		int bullet_num;

		//ターゲットの艦
		int target_ship_id;

		//保存用のタイマー
		float timer;

		//処理のステップ
		STEP step;
		
		
		//上下からだしている二点の配列
		float[][] shot_lag = new float[2][];
		/// <summary>
		/// Outer index 0 is the upper group and 1 the lower group, filled by ShotUpperMissile and
		/// ShotDownerMissile; each inner array has one slot per launch point, and the same slot
		/// index means the same missile across all these arrays.
		/// </summary>
		bool[][] is_shot = new bool[2][];
		Vector3[][] shot_vel = new Vector3[2][];
		Vector3[][] target_offset = new Vector3[2][];
		GameObject[][] shotPoint = new GameObject[2][];

		int ado_id;

		// 6/24 ターゲット色
		Element.ELEMENT[] target_color;
		BossShipControl m_pShipCtrl;
		
		/// <summary>
		/// Next entry of target_color to hand out. Both groups share it, and it rises once per
		/// spawned missile. Since the two groups together hold bullet_num = target_color.Length
		/// missiles, each color goes to exactly one missile.
		/// </summary>
		int target_color_count;

		void Awake(){
			timer = 0;
			step = STEP.INIT;
		}

		/// <summary>
		/// Must be called before Start, since Start reads bullet_num and target_ship_id; the number
		/// of missiles is taken from the length of the color array.
		/// </summary>
		public void Init(int target_ship_id,Element.ELEMENT[] target_color, int ado_id)
		{
			this.target_ship_id = target_ship_id;
			missile_type = AttackObject.TYPE.MISSILE_HOMING;//ってゆーか元からいらない・・・
			this.target_color = target_color;//ターゲットの色を設定
			bullet_num = target_color.Length;//弾の数はターゲットの色の長さで決める

			this.ado_id = ado_id;
		}

		// Use this for initialization
		void Start () {
			//攻撃の決め方としては、上下で最大二つの攻撃を撃つ
			//基本的に、一体には一回しか攻撃しない。
			m_pShipCtrl = gameObject.GetComponent<BossShipControl>();

			int index = 0;//とりあえずは「0」で
			BossEnemyShip target_ship = BossEnemyShipManager2.Instance.SearchEnemeyShip(target_ship_id);
			// If the lookup finds no ship, only this component is destroyed (the GameObject stays)
			// and the step goes to END, so nothing is fired.
			if(target_ship != null){
				GameObject target = target_ship.ship;
				// The upper group gets the rounded-up half: 5 missiles give (5+1)>>1 = 3 upper and
				// 2 lower, and 1 missile gives 1 upper and 0 lower.
				int upper = (bullet_num + 1)>>1;
				int downer = bullet_num - upper;
				ShotUpperMissile(index,target,missile_type,upper);//上から撃つ
				ShotDownerMissile(index,target,missile_type,downer);//下から撃つ
				// Firing starts only from here; while the step is INIT, Update does nothing.
				step = STEP.UPDATE;
			}else{
				//目標がなかったので消しちゃう
				Destroy(this);
				step = STEP.END;
			}
		}

		/// <summary>
		/// Solves for a launch velocity that reaches target_pos after exactly 1 s under constant
		/// vertical acceleration gravity. Horizontal speed equals the horizontal distance, and
		/// vertical speed comes from y_end = y_start + v·t + g·t²/2 with t = 1. Example: rising
		/// from height 0 to height 10 over a flat distance of 30 with gravity -98 gives horizontal
		/// speed 30 and v_sy = 10 - 0 + 49 = 59. Here v_s and v_e hold the start and end heights.
		/// </summary>
		private Vector3 CalcShotVel(Vector3 shot_pos,Vector3 target_pos,float gravity)
		{
			Vector3 dv = target_pos - shot_pos;
			dv.y = 0;

			float v_s = shot_pos.y;		//発射初速度のｙ成分
			float v_e = target_pos.y;	//発射終速度のｙ成分
			float l = dv.magnitude;		//発射地点と着弾地点の位置ベクトルの距離
			float time = 1.0f;//着弾時間の計算：発射地点と着弾地点が同じ∵ミサイルに角度を持たせたい
			
			//発射初速度のベクトルの計算
			float v_sa =  l  / time;	//x成分とz成分合成後の発射初速度の大きさ
			Vector3 v_shot =  dv.normalized * v_sa;	//x成分とz成分を合成した発射初速度のベクトルを計算する
			float v_sy = (v_e - v_s - 0.5f * gravity * time * time) / time;			//発射初速度のy成分の大きさを求める

			v_shot.y = v_sy;			//発射初速度のベクトルのy成分を代入する
			
			return v_shot;
		}
		
		
		//飛び出しポイントを作って、飛び出しポイントから打ち出す
		//飛び出しポイントを一つずつずらしていきたい

		void ShotUpperMissile(int index,GameObject target,AttackObject.TYPE missile_type,int shot_num)
		{
			BossShipControl ship_ctrl = gameObject.GetComponent<BossShipControl>();//自分船

			Vector3 target_pos = Vector3.zero;
			CapsuleCollider target_capsule_collider = null;
			
			BossShipControlBase target_ship_ctrl = target.GetComponent<BossShipControlBase>();//もし、敵船のコンポーネントがあったら
			if(target_ship_ctrl != null){//狙う目標を、その艦の真ん中にして、カプセルコライダーを取得する
				target_pos = target_ship_ctrl.GetCollisionCenter();
				target_capsule_collider = target_ship_ctrl.battle_ship_info.GetCapsuleCollider();
			}

			GameObject[] shot_points = new GameObject[shot_num];//飛ぶ子の数分
			
			Vector3 ship_pos = ship_ctrl.GetCollisionCenter();
			// Launch points are pushed sideways along the camera's right axis, 3 units per step,
			// alternating sides with growing distance: i = 0, 1, 2, 3 land at 0, -3, +6 and -9.
			Vector3 add_pos = BossQuestCameraManager.Instance.main_camera.transform.right * 3;
		
			for(int i = 0;i<shot_points.Length;i++){

				shot_points[i] = new GameObject("ShotPoint");


				Vector3 shot_pos = ship_pos;//撃つポジションを船の真ん中に設定
				//奇数偶数分けて、手元ら分散させる。　bit演算ってめんどくさい　意味がわかったらちょうわかりやすい
				if((i & 1) == 0){//偶数の時
					shot_pos +=  add_pos * i;
				}else{//奇数の時
					shot_pos -=  add_pos * i;
				}
				shot_points[i].transform.position = shot_pos;//飛ばす場所に置く
			}
			shotPoint[0] = shot_points;//上から撃つものはこっち
			shot_lag[0] = new float[shot_points.Length];
			is_shot[0] = new bool[shot_points.Length];

			
			// Every point was just created, so this count equals shot_num here; the velocity and
			// offset arrays below are sized from it.
			int valid_num = 0;//ぶっ飛ばされてないかチェックしちゃう
			for(int i = 0;i<shot_points.Length;i++){
				if(shot_points[i] != null)valid_num++;
			}
			float[] _lag = new float[valid_num];
			shot_vel[0] = new Vector3[valid_num];
			target_offset[0] = new Vector3[valid_num];
			for(int i = 0;i<shot_points.Length;i++){
				if(i < valid_num){
					// Unshuffled delays are 0, 0.1, 0.2 and so on; the shuffle below randomises
					// which launch point fires when.
					_lag[i] = SHOT_INTERVAL * i;
					
					Vector3 aim_pos = target_pos;
					// Aim spread is ±(height/2 − radius) of the target's capsule, applied to world
					// z; for example, height 10 and radius 2 give ±3. The same offset is kept in
					// target_offset and passed to the missile.
					float ofs = (target_capsule_collider.height*0.5f) - target_capsule_collider.radius;

					float random_offset = Random.Range(-ofs,ofs);
					aim_pos.z += random_offset;
					target_offset[0][i] = Vector3.zero;
					target_offset[0][i].z = random_offset;
					shot_vel[0][i] = CalcShotVel(shot_points[i].transform.position, aim_pos, GRAVITY);
				}
				is_shot[0][i] = false;
			}
			_lag = ArrayUtil.ShuffleArray(_lag);//シャッフルしちゃうよ(^O^)／
			_lag.CopyTo(shot_lag[0],0);
		}

		void ShotDownerMissile(int index,GameObject target,AttackObject.TYPE missile_type,int shot_num)
		{
			BossShipControl ship_ctrl = gameObject.GetComponent<BossShipControl>();

			Vector3 target_pos = Vector3.zero;
			CapsuleCollider target_capsule_collider = null;

			BossShipControlBase target_ship_ctrl = target.GetComponent<BossShipControlBase>();
			if(target_ship_ctrl != null){
				target_pos = target_ship_ctrl.GetCollisionCenter();
				target_capsule_collider = target_ship_ctrl.battle_ship_info.GetCapsuleCollider();
			}
			
			GameObject[] shot_points = new GameObject[shot_num];
			
			Vector3 ship_pos = ship_ctrl.GetCollisionCenter();
            Vector3 add_pos = BossQuestCameraManager.Instance.main_camera.transform.right * 3;
			
			for(int i = 0;i<shot_points.Length;i++){
				shot_points[i] = new GameObject("ShotPoint");
				Vector3 shot_pos = ship_pos;
				if((i & 1) == 0){
					shot_pos +=  add_pos * i;
				}else{
					shot_pos -=  add_pos * i;
				}
				shot_points[i].transform.position = shot_pos;
			}
			shotPoint[1] = shot_points;
			shot_lag[1] = new float[shot_points.Length];
			is_shot[1] = new bool[shot_points.Length];
			
			int valid_num = 0;
			for(int i = 0;i<shot_points.Length;i++){
				if(shot_points[i] != null)valid_num++;
			}
			float[] _lag = new float[valid_num];
			shot_vel[1] = new Vector3[valid_num];
			target_offset[1] = new Vector3[valid_num];
			for(int i = 0;i<shot_points.Length;i++){
				if(i < valid_num){
					_lag[i] = SHOT_INTERVAL * i;
					
					Vector3 aim_pos = target_pos;
					float ofs = (target_capsule_collider.height*0.5f) - target_capsule_collider.radius;
					float random_offset = Random.Range(-ofs,ofs);
					aim_pos.z += random_offset;
					target_offset[1][i] = Vector3.zero;
					target_offset[1][i].z = random_offset;
					// The lower group solves its arc with the inverted acceleration +98, matching
					// the upward ConstantForce it receives in Update.
					shot_vel[1][i] = CalcShotVel(shot_points[i].transform.position, aim_pos, -GRAVITY);
				}
				is_shot[1][i] = false;
			}
			_lag = ArrayUtil.ShuffleArray(_lag);
			_lag.CopyTo(shot_lag[1],0);
		}
		
		// Update is called once per frame
		void Update () {
			int index = 0;//indexにセットした値を入れておく
			switch(step){
				case STEP.INIT:
					break;
				case STEP.UPDATE:
					timer += Time.deltaTime;
					
					//弾を作る処理
					bool is_finish = true;

					Vector3 bullet_vel = new Vector3(0,0,0);
					

				//上から
				for(int i = 0;i<is_shot[0].Length;i++){
					// A slot fires once timer reaches its shuffled delay, and is_shot keeps it
					// from firing twice.
					if((!is_shot[0][i]) && (timer >= shot_lag[0][i])){
						
						if(shotPoint[0][i] != null){
							GameObject bullet = 
								m_pShipCtrl.CreateHomingMissile(index,
					                                       shotPoint[0][i].transform.position,
					                                       shot_vel[0][i],
					                                       target_offset[0][i],
					                                       target_ship_id,
					                                       true,//ミサイル用っす
					                                       ado_id,
					                                       target_color[target_color_count]);
							target_color_count++;
							
							//重力設定
							Rigidbody rigidbody = bullet.GetComponent<Rigidbody>();
							ConstantForce cof = bullet.GetComponent<ConstantForce>();
							
							// A force of mass × GRAVITY gives the missile an acceleration of
							// exactly GRAVITY, the value its launch velocity was solved for.
							bullet_vel.y = rigidbody.mass*GRAVITY;
							cof.force = bullet_vel;
							// A single-missile volley plays a different sound clip from a
							// multi-missile one.
							if (bullet_num > 1) {
								SoundManager.Play3DSound ("se_1035", shotPoint[0][i].transform.position, true);
							} else {
								SoundManager.Play3DSound ("se_1031", shotPoint[0][i].transform.position, true);
							}
						}

						is_shot[0][i] = true;
					}
					if(!is_shot[0][i])is_finish = false;
				}

				//下から
				for(int i = 0;i<is_shot[1].Length;i++){
					if((!is_shot[1][i]) && (timer >= shot_lag[1][i])){
						if(shotPoint[1][i] != null){

							GameObject bullet = 
								m_pShipCtrl.CreateHomingMissile(index,shotPoint[1][i].transform.position,shot_vel[1][i],target_offset[1][i],target_ship_id,false,ado_id,target_color[target_color_count]);

							
							target_color_count++;

							Rigidbody rigidbody = bullet.GetComponent<Rigidbody>();
							ConstantForce cof = bullet.GetComponent<ConstantForce>();
							
							bullet_vel.y = rigidbody.mass*-GRAVITY;
							cof.force = bullet_vel;
							if (bullet_num > 1) {
								SoundManager.Play3DSound ("se_1035", shotPoint[1][i].transform.position, true);
							} else {
								SoundManager.Play3DSound ("se_1031", shotPoint[1][i].transform.position, true);
							}
						}
						is_shot[1][i] = true;
					}
					if(!is_shot[1][i])is_finish = false;
				}
					

					
					// Finishing needs every slot in both groups marked; the launch points are
					// destroyed only then, because each missile takes its start position from its
					// launch point.
					if(is_finish){
						for(int i = 0;i<2;i++){
							for(int j = 0;j<shotPoint[i].Length;j++){
								Destroy(shotPoint[i][j]);//飛ばす一覧を削除
							}
						}
						Destroy(this);
						step = STEP.END;
					}
					break;
				case STEP.END:
					break;
			}
		}
	}
}
