/*
 * Frames a normal-bullet volley. Start(GameObject, GameObject) records the shooter and target and
 * runs Init, which places the camera beside the shooter and aims at the average of the selected
 * shot points. Each Shot call counts one fired bullet. Once the count reaches the number of
 * selected points, the look point sweeps toward the target until is_finish is set.
 */
using UnityEngine;

public class NormalBulletCamera : EffectCameraBase{

	private enum STEP{
		INIT,
		WAIT_SHOT,
		LOOK_TARGET,
		UPDATE,
		END,
	};
	
	private float timer;
	private float scale;
	private GameObject ship_obj;
	private GameObject target;
	private Vector3 cam_pos;
	private Vector3 look_at;
	private int	shot_point_cnt;
	private int my_bullet;
	private Vector3	cam_vel;
	private STEP step;

	public NormalBulletCamera():base(){}

	public override void Awake() {
		base.Awake ();
		step = STEP.INIT;
	}

	// Use this for initialization
	public override void Start () {
		base.Start ();
	}

	private void Init(){
		GameObject main_cam = CameraManager.Instance.MainCamera;
		CapsuleCollider coll = ship_obj.GetComponent<CapsuleCollider>();
		ShipControl control = ship_obj.GetComponent<ShipControl>();
		Vector3 ctr = control.GetCollisionCenter(); 
		cam_pos = ctr;
		// The x offset always moves toward x = 0; e.g. a center at x = 10 with radius 3 puts the
		// camera at x = 4.
		if(ctr.x > 0)
		{
			cam_pos.x -= coll.radius*2;
		}else{
			cam_pos.x += coll.radius*2;
		}

		if(Random.Range(0,10) < 5)
		{
			cam_pos.z += coll.radius;
		}else
		{
			cam_pos.z -= coll.radius;
		}
		if(Random.Range(0,10) < 5)
		{
			cam_pos.y += coll.radius*2;
		}else
		{
			cam_pos.y -= coll.radius*2;
		}
		Vector3 view_at = Vector3.zero;
		BattleShipInfo info = control.battle_ship_info;
		shot_point_cnt = 0;
		int point = 2;
		// Uses shot points whose Location, as an int, is 3 when CheckSide returns a positive
		// value, and 2 otherwise.
		if(ShipControlBase.CheckSide(this.ship_obj, this.target) > 0){
			point = 3;
		}else{
			point = 2;
		}
		for(int i=0;i<info.MineShipSetting.ShotPoint.Count;i++){
			if(info.MineShipSetting.ShotPoint[i] != null 
			   && (int)info.MineShipSetting.ShotPoint[i].Location == point){
				view_at += info.MineShipSetting.ShotPoint[i].ShotPointObject.transform.position;
				shot_point_cnt++;
			}
		}
		look_at = view_at / shot_point_cnt;

		main_cam.transform.up = Vector3.up;
		main_cam.transform.position = cam_pos;
		CameraManager.Instance.SetLookAt(look_at, false);

		my_bullet = 0;
		step = STEP.WAIT_SHOT;
	}
	
	// Update is called once per frame
	public override void Update () {

		GameObject main_cam = CameraManager.Instance.MainCamera;
		switch(step){
		case STEP.INIT:
			break;
		case STEP.WAIT_SHOT:
			if(my_bullet >= shot_point_cnt){
				timer = 0.0f;
				step = STEP.LOOK_TARGET;

				ShipControl control = target.gameObject.GetComponent<ShipControl>();
				Vector3 cc = control.GetCollisionCenter();
				Vector3 pos = cc - cam_pos;
				// pos minus cam_pos is ten times cc minus cam_pos, so after normalizing, cam_vel
				// points from the camera toward the target center.
				pos *= 10;
				pos += cam_pos;

				cam_vel = (cc-look_at)/ 0.3f;

				float spd = cam_vel.magnitude;
				cam_vel = (pos-cam_pos).normalized;
				// The speed is the distance from look point to target divided by 0.3 seconds; e.g.
				// 30 units gives 100 units per second along that direction.
				cam_vel *= spd;

				timer = 0.0f;
			}
			break;
		case STEP.LOOK_TARGET:
		{
			main_cam.transform.position = cam_pos;

			timer += Time.deltaTime;
			main_cam.transform.LookAt(look_at+cam_vel*timer);
			step = STEP.UPDATE;
		}
			break;
		case STEP.UPDATE:
		{
			main_cam.transform.position = cam_pos;

			timer += Time.deltaTime;
			CameraManager.Instance.SetLookAt(look_at+cam_vel*timer, true);
			
			// This is a second increment in the same frame, so 1.5 is passed after about 0.75
			// seconds.
			timer += Time.deltaTime;
			if(timer > 1.5f)
			{
				step = STEP.END;
				is_finish = true;
			}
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
		step = STEP.WAIT_SHOT;
		Init();
	}

	public void Shot(){
		my_bullet ++;
	}
}
