/*
 * Slowly swings the camera around a ship. Start(GameObject, Vector3, float) picks random phases
 * and rates around the ship's collision center. Each Update advances two angles, which drive a
 * horizontal arc and a vertical bob, and writes the result as the camera's position relative to
 * its parent. SetUpdate pauses only the camera movement, while GetPos and ResetCamera convert
 * cam_pos to world space by adding the parent's position.
 */
using UnityEngine;

public class NormalCamera : EffectCameraBase
{

	enum STEP{
		INIT,
		UPDATE,
		END,
	};

	private Vector3 center;
	private Vector3 cam_pos;
	private Vector3 look_at;
	private Vector3 amplitude;
	private float	angle_xz;
	private float	angle_y;
	private float	reriod_xz;
	private float	reriod_y;
	private STEP step;
	private bool is_update = true;

	public NormalCamera():base(){}

	public override void Awake() {
		base.Awake ();
		step = STEP.INIT;
	}

	public override void Start ()
	{
		base.Start();
	}
	
	public override void Update ()
	{
		CameraManager cm = CameraManager.Instance;
		GameObject main_cam = CameraManager.Instance.MainCamera;

		switch (step) {
		case STEP.INIT:
			cm.SetLookAt(look_at, false);
			step = STEP.UPDATE;
			break;
		case STEP.UPDATE:
			angle_xz += reriod_xz*Time.deltaTime;
			angle_xz = ClampAngle(angle_xz);
			// Sine keeps euler_z within -180 to 0, so the camera rocks over a half circle: euler_z
			// 0 gives z = center.z + amplitude.z, and -90 gives x = center.x minus amplitude.x.
			float euler_z = Mathf.Sin(angle_xz * Mathf.Deg2Rad) * 90.0f - 90.0f;
			angle_y += reriod_y*Time.deltaTime;
			angle_y = ClampAngle(angle_y);
			cam_pos.x = center.x + Mathf.Sin(euler_z * Mathf.Deg2Rad) * amplitude.x;
			cam_pos.z = center.z + Mathf.Cos(euler_z * Mathf.Deg2Rad) * amplitude.z;
			cam_pos.y = center.y + Mathf.Sin(angle_y * Mathf.Deg2Rad) * amplitude.y;
			
			if(is_update) {
				main_cam.transform.localPosition = cam_pos;
				// The main camera must have a parent, because look_at is treated as an offset from
				// it.
				cm.SetLookAt (look_at + main_cam.transform.parent.position, true);
			}
			break;
		case STEP.END:
			break;
		}
	}
	
	public void Start(GameObject my_ship, Vector3 look_at, float scale)
	{
		ShipControl ship = my_ship.GetComponent<ShipControl>();
		CapsuleCollider coll = ship.gameObject.GetComponent<CapsuleCollider>();
		center = ship.GetCollisionCenter();
		this.look_at = look_at;
		angle_xz = Random.Range (-180.0f, 180.0f);
		angle_y  = Random.Range (-180.0f, 180.0f);
		reriod_xz = 10.0f + Random.Range (-1.0f, 1.0f);
		reriod_y  = 8.0f + Random.Range (-1.0f, 1.0f);
		float leng = 10.0f + coll.radius;
		// Example: radius 2 gives a horizontal reach of 12 and a vertical bob of plus or minus 4.
		amplitude = new Vector3 (leng, coll.radius * 2, leng);
		CameraManager.Instance.SetLookAt(look_at, false);
		step = STEP.INIT;
	}

	public void SetUpdate(bool enable)
	{
		is_update = enable;
	}

	private float ClampAngle(float angle)
	{
		angle %= 360;
		// C# % keeps the sign, so -200 stays -200 and becomes 160, while 370 becomes 10.
		if (angle >  180) angle -= 360;
		if (angle < -180) angle += 360;
		return angle;
	}

	public Vector3 GetPos()
	{
		GameObject main_cam = CameraManager.Instance.MainCamera;
		return cam_pos + main_cam.transform.parent.position;
	}

	public void ResetCamera()
	{
		CameraManager cm = CameraManager.Instance;
		GameObject main_cam = CameraManager.Instance.MainCamera;
		
		look_at = Vector3.zero;
		
		main_cam.transform.position = cam_pos + main_cam.transform.parent.position;
		cm.SetLookAt (look_at + main_cam.transform.parent.position, false);
	}
}
