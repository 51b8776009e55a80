/*
 * Frames a missile volley from beside the target rather than the shooter, on a randomly chosen +z
 * or -z side. INIT aims at the average of the shooter's ShotPointF points. LOOKUP_MISSILE searches
 * the attack-object manager every frame for this player's normal missiles within 20 units of the
 * shooter and looks at the average of the upper ones. It hands off to UPDATE once none of them is
 * rising and the last one is horizontally near the target, and UPDATE holds for 0.2 seconds before
 * setting is_finish. Start(GameObject, GameObject) must run before Update, which dereferences both
 * ship_obj and target.
 */
using UnityEngine;

public class MissileCamera2 : EffectCameraBase{

	enum STEP{
		INIT,
		LOOKUP_MISSILE,
		LOOK_DOWN,
		UPDATE,
		END,
	};
	
	float timer;
	float scale;
	GameObject ship_obj;
	GameObject target;
	Vector3 cam_pos;
	Vector3 look_at;
	int	shot_point_cnt;
	GameObject on_missile_camera;
	STEP step;
	int rand;

	public MissileCamera2():base(){}

	public override void Awake() {
		base.Awake ();
		step = STEP.INIT;
	}

	// Use this for initialization
	public override void Start () {
		base.Start ();
		// Integer Random.Range excludes the upper bound, so rand is 0 to 9 and the test below
		// picks each side half the time.
		rand = Random.Range(0,10);
	}
	
	// Update is called once per frame
	public override void Update () {

		GameObject main_cam = CameraManager.Instance.MainCamera;

		float distance = 0;

		CapsuleCollider coll = ship_obj.GetComponent<CapsuleCollider>();
		ShipControl control = ship_obj.GetComponent<ShipControl>();

		CapsuleCollider coll_t = target.GetComponent<CapsuleCollider>();
		ShipControl control_t = target.GetComponent<ShipControl>();
		Vector3 ctr_t = control_t.GetCollisionCenter();

		cam_pos = ctr_t;
		cam_pos.x += coll_t.radius;
		cam_pos.y += coll_t.radius;

		if(rand < 5)
		{
			// Combines the target's height with the shooter's radius; e.g. a target height of 12
			// and a shooter radius of 2 place the camera 8 units along z from the target center.
			cam_pos.z += coll_t.height - coll.radius*2;
		}else
		{
			cam_pos.z -= coll_t.height - coll.radius*2;
		}

		switch(step){
		case STEP.INIT:
		{
			Vector3 view_at = Vector3.zero;
			BattleShipInfo info = control.battle_ship_info;
			shot_point_cnt = 0;
			for(int i=0;i<info.MineShipSetting.ShotPoint.Count;i++){
				if(info.MineShipSetting.ShotPoint[i] != null 
				   && info.MineShipSetting.ShotPoint[i].Location == ShipShotPoint.ShotPointF){
					view_at += info.MineShipSetting.ShotPoint[i].ShotPointObject.transform.position;
					shot_point_cnt++;
				}
			}
			
			look_at = view_at / shot_point_cnt;

			main_cam.transform.up = Vector3.up;
			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, false);

			step = STEP.LOOKUP_MISSILE;
		}
			break;
		case STEP.LOOKUP_MISSILE:
		{
			AttackObject[] missiles;
			int    count = 0;
			Vector3 look_ctr = Vector3.zero;
			missiles = AttackObjectManager.Instance.SearchObject(BattleSceneManager.Instance.GetMyIndex(), AttackObject.TYPE.MISSILE_NORMAL);
			// Reset every frame, so it ends as the last upper missile in range this frame, or null
			// if there is none.
			on_missile_camera = null;
			bool is_overwap = true;
			for(int i=0; i<missiles.Length; i++)
			{
				distance = (missiles[i].transform.position - ship_obj.transform.position).magnitude;
				if(distance > 20)
				{
					continue;
				}

				// The cast throws InvalidCastException if a MISSILE_NORMAL object is not a
				// NormalMissile.
				NormalMissile missile = (NormalMissile)missiles[i];
				if(missile.IsUpper == true)
				{
					look_ctr += missile.transform.position;
					count++;
					on_missile_camera = missile.gameObject;
					Rigidbody rigid = missile.GetComponent<Rigidbody>();
					if(rigid.velocity.y >= 0)
					{
						is_overwap = false;
					}
				}
			}
			
			if(count >= shot_point_cnt)
			{
				look_at = look_ctr/count;
			}

			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, true);

			// With no upper missile in range, is_overwap stays true and on_missile_camera is null,
			// so the step moves on immediately.
			if(is_overwap)
			{
				bool is_set = false;
				if(on_missile_camera == null)
				{
					is_set = true;
				}else{
					// Only x is compared; e.g. a target radius of 3 means the missile must be
					// within 6 units of the target center in x.
					distance = Mathf.Abs(on_missile_camera.transform.position.x - control_t.GetCollisionCenter().x);
					if(distance < coll_t.radius + coll_t.radius)
					{
						is_set = true;
					}
				}

				if(is_set)
				{
					timer = 0;
					step = STEP.UPDATE;
				}
			}
		}
			break;
		case STEP.LOOK_DOWN:
		{
			control = target.gameObject.GetComponent<ShipControl>();
			coll = target.gameObject.GetComponent<CapsuleCollider>();
			distance = on_missile_camera.transform.position.y - control.GetCollisionCenter().y;

			cam_pos = on_missile_camera.transform.position;
			cam_pos.y += coll.height;
			

			look_at = control.GetCollisionCenter();

			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, true);

			if(distance < coll.radius + coll.radius)
			{
				timer = 0;
				step = STEP.UPDATE;
			}
		}
			break;
		case STEP.UPDATE:
			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, true);

			timer += Time.deltaTime;
			if(timer > 0.2f)
			{
				step = STEP.END;
				is_finish = true;
			}
			break;
		case STEP.END:
			break;
		}
	}

	public void Start(GameObject ship_obj, GameObject target){
		this.ship_obj = ship_obj;
		this.target = target;
		timer = 0.0f;
		step = STEP.INIT;
	}
}
