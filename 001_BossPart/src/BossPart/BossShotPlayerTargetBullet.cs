/*
 * Fires a single aimed bullet from the shooter's collision center toward where the target ship
 * will be after 0.2 s, allowing for the stage's movement. Init stores the target, type, color and
 * ado_id, and arms the UPDATE step. Start chooses the shot-point set by side, sizes the
 * bookkeeping arrays and computes the leading velocity. Update spawns the bullet through
 * CreateBullet once slot 0's delay is reached, then removes this component. For player normal
 * bullets, CreateBullet reuses an inactive pooled object when it can, tints it and attaches a
 * color or fever effect.
 */
using UnityEngine;
using System.Linq;

namespace BossPart{
	public class BossShotPlayerTargetBullet : MonoBehaviour {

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
		int ado_id;

		BossShipControlBase m_pShipCtrlBase;
		
		void Awake(){
			timer = 0;
			step = STEP.INIT;
		}
		
		/// <summary>
		/// Must run before Start and the first Update; until then step is INIT and Start has no
		/// target. bullet_num is not stored.
		/// </summary>
		public void Init(int index,GameObject target,AttackObject.TYPE bullet_type, int ship_id, Element.ELEMENT target_color, int bullet_num, int ado_id)
		{
			this.index = index;
			this.target = target;
			this.bullet_type = bullet_type;
			this.ship_id = ship_id;//とりあえずは0かな？
			this.target_color = target_color;
			this.ado_id = ado_id;

			step = STEP.UPDATE;
		}
		
		// Use this for initialization
		void Start () {
			BossShipControl shotShip = gameObject.GetComponent<BossShipControl>();
			BossEnemyShipControl ShotEnemyShip = gameObject.GetComponent<BossEnemyShipControl>();

			BossBattleShipInfo targetinfo;
			if(shotShip != null) targetinfo = shotShip.battle_ship_info;
			else targetinfo = ShotEnemyShip.battle_ship_info;
			BossQuestBattleManager battle_manager = BossQuestBattleManager.Instance;
			int side = BossShipControlBase.CheckSide(gameObject,target);

			BossShipControlBase target_ctrl = target.GetComponent<BossShipControlBase>();
			Vector3 target_pos = target_ctrl.GetCollisionCenter();

			// The ENEMY-type set is used when side > 0 and the ALLY-type set otherwise, as in
			// BossShotPlayerBullet.
			int friend_index = (int)BossBattleShipInfo.POINT_TYPE.ENEMY;//こちらの味方
			int enemy_index = (int)BossBattleShipInfo.POINT_TYPE.ALLY;//相手（敵）

			if(side > 0){//こちらの味方の船に撃つとき
				shotPoint = targetinfo.ShotPoint[friend_index];//味方のショットポイントを代入する
			}else{//こちらが敵船に撃つ時
				shotPoint = targetinfo.ShotPoint[enemy_index];
			}

			Vector3 ship_pos = Vector3.zero;
			int shot_point_count = 0;
			int shot_point_max = shotPoint.Length;
			is_shot = new bool[shot_point_max];
			for(int i = 0;i<shot_point_max;i++){
				if(shotPoint[i] != null){
					ship_pos += shotPoint[i].transform.position;
					shot_point_count++;
				}
				is_shot[i] = false;
			}
            //自分の位置情報取得
            ship_pos /= shot_point_count;

			BossShipControlBase byselfship_ctrl= gameObject.GetComponent<BossShipControlBase>();
			m_pShipCtrlBase = byselfship_ctrl;

			//自分の位置情報取得
			Vector3 remy_pos = byselfship_ctrl.GetCollisionCenter();

			// Leads the target: its position is advanced by stage_velocity over the 0.2 s flight
			// before the offset from the shooter's collision center is taken. Example: a target 20
			// units ahead on z with stage_velocity (0,0,10) is aimed at 22 units ahead, so the
			// speed is 22 / 0.2 = 110.
			float time = 0.20f;

            //target_posはターゲットの位置
            Vector3 deltaBullet = (target_pos + battle_manager.stage_velocity * time) - remy_pos;
			float l = deltaBullet.magnitude;

			float v_sa =  l  / time;
			Vector3 v_ShotVec =  deltaBullet.normalized * v_sa;

			shot_vel = v_ShotVec;

			// shot_lag has one entry per point; only the first shot_point_count get delays, and
			// every one is 0 because SHOT_INTERVAL is 0.
			shot_lag = new float[shotPoint.Length];

			float[] _lag = new float[shot_point_count];
			for(int i = 0;i<shotPoint.Length;i++){
				if(i < shot_point_count){
					_lag[i] = SHOT_INTERVAL * i;
				}
			}
			_lag = ArrayUtil.ShuffleArray(_lag);
			_lag.CopyTo(shot_lag,0);
		}
		
		// Update is called once per frame
		void Update () {
			// Read every frame, because the bullet starts from the shooter's current collision
			// center, not from a shot point.
			Vector3 vector_pos = m_pShipCtrlBase.GetCollisionCenter();
			switch(step){
				case STEP.INIT:
					break;
				case STEP.UPDATE:
					timer += Time.deltaTime;
					
					//弾を作る処理
					bool is_finish = true;

					// Only slot 0 is checked. Its delay is 0, so it fires on the first UPDATE
					// frame, and since is_finish stays true the component removes itself that same
					// frame.
					if((!is_shot[0]) && (timer >= shot_lag[0])){
						if(shotPoint[0] != null){
							GameObject[] ignore_object = new GameObject[1];
							ignore_object[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;

                            // The color argument here is Element.ELEMENT.MAX and reaches the
                            // bullet scripts' Init; the tint and effect in the normal-bullet path
                            // read the field this.target_color instead.
                            CreateBullet(index, vector_pos, shot_vel, bullet_type, ignore_object, ship_id, false, Element.ELEMENT.MAX, ado_id);
						}
						is_shot[0] = true;
					}


					if(is_finish){
						Destroy(this);
						step = STEP.END;
					}
					break;
				case STEP.END:
					break;
			}
			
		}

		/// <summary>
		/// Same type dispatch as the non-targeting shooter, but ado_id is passed where that one
		/// passes damage. The returned bullet is placed at pos and given vel when it has a
		/// Rigidbody.
		/// </summary>
		GameObject CreateBullet(int index,Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, Element.ELEMENT target_color, int ado_id)
		{
			Debug.Log ("*****************************************CreateBullet:" + type);
			GameObject bullet = null;
			
			BossAttackObjectManager am = BossAttackObjectManager.Instance;

			switch(type){

			case AttackObject.TYPE.BULLET_NORMAL:{
					if(index == 0){
						// Pools player bullets: the first non-null inactive object in
						// AttackObjectList is reused with its SphereCollider re-enabled and
						// ConstantForce disabled. A new white bullet is instantiated only when no
						// inactive one exists.
						bullet = System.Linq.Enumerable.FirstOrDefault(
							System.Linq.Enumerable.Where(am.AttackObjectList, (GameObject go)=>go != null && false == go.activeSelf));
						
						if(bullet == null)
						{
							bullet = GameObject.Instantiate(am.prefab_normal_bullet_white) as GameObject;
						}
						else
						{
							bullet.SetActive(true);
							bullet.GetComponent<SphereCollider>().enabled = true;
							bullet.GetComponent<ConstantForce>().enabled = false;
						}
						
						//自分が持っている属性を設定
						BossAttackObjectManager.SetAttackObjectColor(bullet,this.target_color);
						
						//色付けエフェクトを入れて弾を光らせる
						GameObject effect = null;
						// Fever or burst overrides the element: the bullet gets the fever effect
						// instead of the red, green or blue one.
						if(BossFeverGauge.Instance.IsFever() || BossFeverGauge.Instance.IsBurst())
						{
							effect = GameObject.Instantiate(am.prf_attack_effect_f) as GameObject;
						}
						else
						{
							switch(this.target_color)
							{
							case Element.ELEMENT.RED:{
								effect = GameObject.Instantiate(am.prf_attack_effect_r) as GameObject;
								break;
							}
							case Element.ELEMENT.GREEN:{
								effect = GameObject.Instantiate(am.prf_attack_effect_g) as GameObject;
								break;
							}
							case Element.ELEMENT.BLUE:{
								effect = GameObject.Instantiate(am.prf_attack_effect_b) as GameObject;
								break;
							}
							}
						}
						
						//親子登録
						effect.transform.parent = bullet.transform;						
						// The effect is parented to the bullet and zeroed locally, so it rides at
						// the bullet's center.
						effect.transform.localPosition = Vector3.zero;
						BossPlayerNormalBullet bulletScript = bullet.AddComponent<BossPlayerNormalBullet>();						
						bulletScript.Init(index,ignore_object, ship_id,target_color, ado_id);
						
						// Only newly instantiated bullets are added to the pool list; reused ones
						// are already in it.
						if(am.AttackObjectList.Contains(bullet) == false)
						{
							am.Add(bullet);						
						}

					
						SoundManager.Play3DSound("se_1031",pos,true);
					}else{
						bullet = (GameObject)Instantiate(am.prefab_normal_bullet_enemy);
						BossTargetNormalBullet bulletScript = bullet.AddComponent<BossTargetNormalBullet>();
						
						bulletScript.Init(index,ignore_object, ship_id,target_color, ado_id);
					}
					break;
			}
			case AttackObject.TYPE.BULLET_RED:{
				bullet = (GameObject)Instantiate(am.prefab_bullet_magic);
				bullet.transform.parent = am.attack_object.transform;
				BossRedBullet bulletScript = bullet.AddComponent<BossRedBullet>();
				
				bulletScript.Init(index,ignore_object, ship_id, target_color, ado_id, string.Empty);
				break;
			}
				
			case AttackObject.TYPE.BULLET_BLUE:{
				bullet = (GameObject)Instantiate(am.prefab_bullet_magic);
				bullet.transform.parent = am.attack_object.transform;
				BossBlueBullet bulletScript = bullet.AddComponent<BossBlueBullet>();
				
				bulletScript.Init(index,ignore_object,ship_id,target_color,ado_id,string.Empty);
				break;
			}
				
			case AttackObject.TYPE.BULLET_GREEN:{
				bullet = (GameObject)Instantiate(am.prefab_bullet_magic);
				bullet.transform.parent = am.attack_object.transform;
				BossGreenBullet bulletScript = bullet.AddComponent<BossGreenBullet>();
				
				bulletScript.Init(index,ignore_object,ship_id,target_color,ado_id,string.Empty);
				break;
			}
				
				case AttackObject.TYPE.MISSILE_NORMAL:{



					if(index == 0){
						bullet = (GameObject)Instantiate(am.prefab_normal_missile_player);
					}else{
						bullet = (GameObject)Instantiate(am.prefab_normal_missile_enemy);
					}
					bullet.transform.parent = am.attack_object.transform;
					BossNormalMissile bulletScript = bullet.AddComponent<BossNormalMissile>();

					bulletScript.Init(index,ignore_object,is_upper,ado_id);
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
