/*
 * Runs the main camera through a missile volley, one step per frame. INIT aims from beside the
 * firing ship at the average of its ShotPointF shot points. LOOKUP_MISSILE follows the average of
 * missiles added through RegistUpperMissile until all of them are falling. LOOK_DOWN rides above
 * the last one while looking at the target, and UPDATE holds that view briefly before setting
 * is_finish. Start(GameObject, GameObject) must run before the first Update, because Update reads
 * ship_obj's components unconditionally.
 */
using UnityEngine;
using System.Collections.Generic; 

public class MissileCamera : EffectCameraBase{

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

	/// <summary>
	/// Filled only by RegistUpperMissile; Start does not clear it, so entries build up for the life
	/// of this component.
	/// </summary>
	List<GameObject>	upper_missile = new List<GameObject>();

	public MissileCamera():base(){}

	public override void Awake() {
		base.Awake ();
		step = STEP.INIT;
	}

	// Use this for initialization
	public override void Start () {
		base.Start ();
	}
	
	// Update is called once per frame
	public override void Update () {

		GameObject main_cam = CameraManager.Instance.MainCamera;

		float distance = 0;
		timer += Time.deltaTime;

		CapsuleCollider coll = ship_obj.GetComponent<CapsuleCollider>();
		ShipControl control = ship_obj.GetComponent<ShipControl>();
		Vector3 ctr = control.GetCollisionCenter(); 
		// Recomputed every frame from the shooter's collider; e.g. center (0,0,0), radius 2 and
		// height 10 give (2, 2, 6).
		cam_pos = ctr;
		cam_pos.x += coll.radius;
		cam_pos.y += coll.radius;
		cam_pos.z += coll.height - coll.radius*2;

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
			// Example: matching points at (0,5,10) and (0,5,14) give look_at (0,5,12).
			look_at = view_at / shot_point_cnt;

			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, false);

			on_missile_camera = null;
			step = STEP.LOOKUP_MISSILE;
		}
			break;
		case STEP.LOOKUP_MISSILE:
		{
			int    count = 0;
			Vector3 look_ctr = Vector3.zero;
			int down_cnt = 0;
			for(int i=0; i<upper_missile.Count; i++)
			{
				look_ctr += upper_missile[i].transform.position;
				count++;
				// After the loop this holds the last list entry, which LOOK_DOWN then rides.
				on_missile_camera = upper_missile[i].gameObject;
				Rigidbody rigid = upper_missile[i].GetComponent<Rigidbody>();
				if(rigid.velocity.y < 0)
				{
					down_cnt++;
				}
			}

			if(on_missile_camera == null)
			{
				DebugUtils.Log(on_missile_camera);
			}
			// The view moves to the missiles' average only once at least as many are registered as
			// there are matching shot points, and it advances only when every one has negative
			// vertical velocity.
			if(count >= shot_point_cnt)
			{
				look_at = look_ctr/count;
				if(down_cnt >= count)
				{
					step = STEP.LOOK_DOWN;
				}
			}


			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, false);
		}
			break;
		case STEP.LOOK_DOWN:
		{
			control = target.gameObject.GetComponent<ShipControl>();
			coll = target.gameObject.GetComponent<CapsuleCollider>();
			bool isOverwap = false;
			if(on_missile_camera == null)
			{
				isOverwap = true;
			}else{
				distance = on_missile_camera.transform.position.y - control.GetCollisionCenter().y;
				
				cam_pos = on_missile_camera.transform.position;
				cam_pos.y += coll.height;
			
				look_at = control.GetCollisionCenter();
			
				main_cam.transform.position = cam_pos;
				CameraManager.Instance.SetLookAt(look_at, false);

				// Switches once the missile is less than two target radii above the target's
				// center; e.g. radius 3 gives a 6-unit threshold.
				if(distance < coll.radius + coll.radius)
				{
					isOverwap = true;
				}
			}

			if(isOverwap)
			{
				timer = 0;
				step = STEP.UPDATE;
			}
		}
			break;
		case STEP.UPDATE:
			main_cam.transform.position = cam_pos;
			CameraManager.Instance.SetLookAt(look_at, false);

			timer += Time.deltaTime;
			// The timer also advances at the top of Update, so it gains two frame deltas here and
			// passes 0.2 after about 0.1 seconds.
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

	public void Start(GameObject ship_obj, GameObject target_ship){
		this.ship_obj = ship_obj;
		this.target = target_ship;
		timer = 0.0f;
		step = STEP.INIT;
	}

	public void RegistUpperMissile(GameObject obj){
		this.upper_missile.Add(obj);
	}
}
