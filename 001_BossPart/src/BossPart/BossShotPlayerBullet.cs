/*
 * Fires one straight, fast bullet from each of the shooter's shot points at a target ship. Init
 * stores the target, bullet type, color and damage, and arms the UPDATE step. Start picks the
 * shooter's shot-point set by which side the target is on, averages those points, and computes one
 * shared velocity that covers the distance in 0.2 s. Update spawns a bullet at every non-null
 * point through CreateBullet, which builds the bullet by type and sets its Rigidbody velocity. The
 * component removes itself once every point has been handled.
 */
using UnityEngine;

namespace BossPart{
	public class BossShotPlayerBullet : MonoBehaviour {

		/// <summary>
		/// With a zero interval every delay is 0, so all points fire on the first UPDATE frame.
		/// </summary>
		const float SHOT_INTERVAL = 0.0f;
		private enum STEP{
			INIT = 0,
			UPDATE,
			END,
		}

		int index;

		//ターゲット
		GameObject target;
		AttackObject.TYPE bullet_type;
		
		float timer;

		STEP step;

		GameObject[] shotPoint;
		float[] shot_lag;
		bool[] is_shot;
		Vector3 shot_vel;

		int ship_id;
		Element.ELEMENT target_color;

		// 敵の体力にDamageを差し引いて、
		// 発射したミサイルのBossAttackObjectのダメージに入れる
		int damage;

		BossShipControlBase m_pShipCtrlBase;
		BossAttackObjectManager m_pAtkObjMng;
		
		void Awake(){
			timer = 0;
			step = STEP.INIT;
		}
		
		/// <summary>
		/// Must be called after AddComponent and before the first Update: without it the step stays
		/// INIT and nothing fires, and Start reads target. bullet_num is not stored.
		/// </summary>
		public void Init(int index,GameObject target,AttackObject.TYPE bullet_type,
		                 int ship_id, Element.ELEMENT target_color, int bullet_num, int damage)
		{
			this.index = index;
			this.target = target;
			this.bullet_type = bullet_type;
			this.ship_id = ship_id;//とりあえずは0かな？
			this.target_color = target_color;
			this.damage = damage;

			step = STEP.UPDATE;
		}

		// Use this for initialization
		void Start () {

			m_pAtkObjMng = BossAttackObjectManager.Instance;

			m_pShipCtrlBase = gameObject.GetComponent<BossShipControlBase>();
			BossShipControl shotShip = gameObject.GetComponent<BossShipControl>();
			BossEnemyShipControl ShotEnemyShip = gameObject.GetComponent<BossEnemyShipControl>();
			
			// A positive side selects the ENEMY-type point set, and any other value the ALLY-type
			// set, taken from whichever of the two ship controls the shooter carries.
			int side = BossShipControlBase.CheckSide(gameObject,target);

			BossShipControlBase target_ctrl = target.GetComponent<BossShipControlBase>();
			Vector3 target_pos = target_ctrl.GetCollisionCenter();
			
			BossShipControl target_ship_ctrl = target.GetComponent<BossShipControl>();
			

			if(side > 0){//こちらの味方の船に撃つとき
				if(shotShip != null){
					shotPoint = shotShip.battle_ship_info.ShotPoint[(int)BossBattleShipInfo.POINT_TYPE.ENEMY];
				}else{
                    shotPoint = ShotEnemyShip.battle_ship_info.ShotPoint[(int)BossBattleShipInfo.POINT_TYPE.ENEMY];
				}
			}else{//こちらが敵船に撃つ時
				if(shotShip != null){
					shotPoint = shotShip.battle_ship_info.ShotPoint[(int)BossBattleShipInfo.POINT_TYPE.ALLY];
				}else{
					shotPoint = ShotEnemyShip.battle_ship_info.ShotPoint[(int)BossBattleShipInfo.POINT_TYPE.ALLY];
				}
			}
			
			Vector3 shot_point_pos = Vector3.zero;//この二つのポイントを入れるところだよね

			int shot_point_count = 0;//ショットポイントの数
			for(int i = 0;i<shotPoint.Length;i++){//ショットポイントを参照する
				if(shotPoint[i] != null){
					shot_point_pos += shotPoint[i].transform.position;//位置を参照する
					shot_point_count++;
				}
			}
			//↑自分からの位置だな


			shot_point_pos /= shot_point_count;

			// shot_point_pos is now the mean of the non-null points, so at least one point has to
			// exist. The single velocity below aims from that mean, and every point reuses it.
			Vector3 ship_pos = shot_point_pos;//船の位置とshot_ptを合わせると
			Vector3 dv = target_pos - ship_pos;//deltaベクトルを計算して代入する
			float l = dv.magnitude;//長さを引っ張る
			// The flight is straight and lasts 0.2 s: a target 40 units away gives a speed of 40 /
			// 0.2 = 200 along dv.
			float time = 0.20f;//攻撃の時間を0.2に固定する
			
			float v_sa =  l  / time;
			Vector3 v_shot =  dv.normalized * v_sa;//速度ベクトルになる
			shot_vel = v_shot;//ショットベクトルに差す

			shot_lag = new float[shotPoint.Length];
			is_shot = new bool[shotPoint.Length];
			
			// Only the first shot_point_count slots get a computed delay; CopyTo leaves the rest
			// of shot_lag at its default 0.
			float[] _lag = new float[shot_point_count];
			for(int i = 0;i<shotPoint.Length;i++){
				if(i < shot_point_count){
					_lag[i] = SHOT_INTERVAL * i;
				}
				is_shot[i] = false;
			}
			_lag = ArrayUtil.ShuffleArray(_lag);
			_lag.CopyTo(shot_lag,0);
		}
		
		// Update is called once per frame
		void Update () {
			switch(step){
				case STEP.INIT:
					break;
				case STEP.UPDATE:
					timer += Time.deltaTime;
					
					//弾を作る処理
					bool is_shotfinish = true;
					
					for(int i = 0,j=is_shot.Length;i<j;i++){
						if((!is_shot[i]) && (timer >= shot_lag[i])){
							// A null point is still marked as shot, so it cannot hold the volley
							// open.
							if(shotPoint[i] != null){
								GameObject[] ignore_object = new GameObject[1];
								// The shooter's own hit_obj goes into the ignore list handed to
								// every bullet.
								ignore_object[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;

                                CreateBullet(index, shotPoint[i].transform.position, shot_vel, bullet_type, ignore_object, ship_id, false, target_color, damage);
							}
							
							is_shot[i] = true;
						}
						if(!is_shot[i])is_shotfinish = false;
					}
					
					if(is_shotfinish){
						Destroy(this);
						step = STEP.END;
					}
					break;
				case STEP.END:
					break;
			}
		}

       

        /// <summary>
        /// Builds a bullet by type. For normal bullets and missiles, index 0 picks the player
        /// prefab and any other index the enemy one. The three magic colors share one prefab and
        /// differ only by the added component; they and the missiles are parented under the
        /// manager's attack_object. The bullet is then placed at pos and, if it has a Rigidbody,
        /// given vel.
        /// </summary>
        GameObject CreateBullet(int index,Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, Element.ELEMENT target_color, int damage)
		{
			GameObject bullet = null;
			
			switch(type){
				case AttackObject.TYPE.BULLET_NORMAL:{
					if(index == 0){
						bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_normal_bullet_player);
						BossPlayerNormalBullet normal_bullet = bullet.AddComponent<BossPlayerNormalBullet>();

						normal_bullet.Init(index,ignore_object, ship_id,target_color, damage);
					}else{
						bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_normal_bullet_enemy);
						BossTargetNormalBullet target_bullet = bullet.AddComponent<BossTargetNormalBullet>();

						target_bullet.Init(index,ignore_object, ship_id,target_color, damage);
					}
					break;
				}
				
				case AttackObject.TYPE.BULLET_RED:{
					bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_bullet_magic);
					bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
					BossRedBullet red_bullet = bullet.AddComponent<BossRedBullet>();

					red_bullet.Init(index,ignore_object, ship_id,target_color,damage, string.Empty);
					break;
				}
				
				case AttackObject.TYPE.BULLET_BLUE:{
					bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_bullet_magic);
					bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
					BossBlueBullet blue_bullet = bullet.AddComponent<BossBlueBullet>();
					
					blue_bullet.Init(index,ignore_object, ship_id, target_color, damage, string.Empty);
					break;
				}
				
				case AttackObject.TYPE.BULLET_GREEN:{
					bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_bullet_magic);
					bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
					BossGreenBullet green_bullet = bullet.AddComponent<BossGreenBullet>();

					green_bullet.Init(index, ignore_object, ship_id, target_color, damage, string.Empty);
					break;
				}

				case AttackObject.TYPE.MISSILE_NORMAL:{
					if(index == 0){
						bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_normal_missile_player);
					}else{
						bullet = (GameObject)Instantiate(m_pAtkObjMng.prefab_normal_missile_enemy);
					}
					bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
					BossNormalMissile missile = bullet.AddComponent<BossNormalMissile>();
					
					missile.Init(index, ignore_object, is_upper, damage);
					break;
				}

						
				default:
					break;
			}
			
			bullet.transform.position = pos;
			//弾を作ります
			//この辺に先に加速する初速度をいれると良いかも
			Rigidbody rigidbody = bullet.GetComponent<Rigidbody>();
			
			if(rigidbody != null){
				rigidbody.velocity = vel;
			}
			return bullet;
		}
	}
}
