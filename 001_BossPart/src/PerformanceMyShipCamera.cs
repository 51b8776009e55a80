/*
 * Frames one guild ship and then lets gestures orbit, pan and zoom the camera around it. Gesture
 * callbacks only record the latest deltas and a gesture kind. Update, driven by the step field
 * inherited from PerformanceBase, applies that gesture and then clears the deltas, so each
 * callback moves the camera for a single frame. All movement is skipped while GvGManager reports a
 * performance, and Init must supply the ship before the first Update.
 */
using UnityEngine;

public class PerformanceMyShipCamera : PerformanceBase
{
	enum GestureType
	{
		SWIPE_START    = 0,
		SWIPE          = 1,
		SWIPE_END      = 2,
		SWIPE_2FINGERS = 3,
		SWIPE_PINCHIN  = 4,
		SWIPE_PINCHOUT = 5,
		SWIPE_DOUBLETAP = 6
	}

	/// <summary>
	/// Last gesture kind reported by a callback. SWIPE_START has no case in Update, so a fresh
	/// touch moves nothing until a swipe arrives.
	/// </summary>
	GestureType gesture_type = GestureType.SWIPE;

	//---------------------------------------

	public GameObject target_ship = null;
	Vector3 cam_pos;
	Vector3 look_at;
	Vector2 delta_position;
	float   delta_pinch;

	/// <summary>
	/// Set by a one-finger StartCamera and cleared by a one-finger EndCamera; it gates orbiting.
	/// </summary>
	bool canSwipe;
	float delta_right;
	float rot_up;
	float rot_right;

	public override void Awake()
	{
		base.Awake();
		step = STEP.INIT;
	}

	public void Init( GameObject target_ship )
	{
		this.target_ship = target_ship;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		GuildShipControl ship = null;
		if( target_ship != null )
		{
			ship = target_ship.GetComponent<GuildShipControl>();
		}

		switch( step )
		{
		case STEP.INIT:
			if( ship != null )
			{
				look_at = ship.GetCollisionCenter();
			}
			float[] bounds = new float[3];
			Vector3 bounds_size = Vector3.zero;
			if( ship != null )
			{
				bounds_size = ship.battle_ship_info.bounds.size;
			}
			bounds[0] = bounds_size.x;
			bounds[1] = bounds_size.y;
			bounds[2] = bounds_size.z;
			// Distance is 0.9 of the largest bounds side, with a floor of 8. For example, bounds
			// (4, 6, 20) give 18, while (3, 5, 7) give 6.3, which is raised to 8.
			float dist = Mathf.Max(bounds) * 0.9f;
			if( dist < 8.0f )
			{
				dist = 8.0f;
			}

			// Places the camera along the ship's forward axis, looking back at its collision
			// center. target_ship must be set by this point, because its transform is read here.
			cam_pos = target_ship.transform.forward * dist + look_at;
			main_camera.transform.position = cam_pos;
			main_camera.transform.LookAt(look_at);

			step = STEP.SEQUENCE1;
			break;

		case STEP.SEQUENCE1:
			switch( gesture_type )
			{
			case GestureType.SWIPE:
				UpdateRotateCamera();
				break;
			case GestureType.SWIPE_2FINGERS:
				UpdateTranslateCamera();
				break;
			case GestureType.SWIPE_PINCHIN:
				UpdatePinchInCamera();
				break;
			case GestureType.SWIPE_PINCHOUT:
				UpdatePinchOutCamera();
				break;
			case GestureType.SWIPE_DOUBLETAP:
				UpdateDoubleTapCamera();
				break;
			case GestureType.SWIPE_END:
				UpdateEndCamera();
				break;
			default:
				break;
			}

			// Clearing the deltas here means pan and pinch act only on the frame after a callback.
			// The stored gesture kind remains, but it moves nothing until new deltas arrive.
			delta_position = Vector2.zero;
			delta_pinch = 0.0f;
			break;

		case STEP.END:
			is_finish = true;
			break;
		}
	}

	void UpdateRotateCamera()
	{
		if( GvGManager.instance.IsPerformance() )
		{
			return;
		}
		if( canSwipe && target_ship != null )
		{
			// Orbiting reads the mouse axes rather than the gesture deltas, at five degrees per
			// axis unit. Horizontal movement turns the camera about the ship's up axis, and
			// vertical movement tilts it about the camera's own right axis.
			float x = Input.GetAxis ("Mouse X") * 5.0f;
			if( x != 0.0f )
			{
		    	main_camera.transform.RotateAround ( target_ship.transform.position, target_ship.transform.up, x );
			}
			float y = Input.GetAxis ("Mouse Y") * 5.0f;
			if( y != 0.0f )
			{
				main_camera.transform.RotateAround( target_ship.transform.position, -main_camera.transform.right, y );
			}
		}
	}

	void UpdateTranslateCamera()
	{
		if( GvGManager.instance.IsPerformance() )
		{
			return;
		}

		Vector3 main_camera_pos = main_camera.transform.position;
		Debug.Log(main_camera_pos);
		// Moves the camera opposite to the drag delta, scaled by frame time.
		float wide = Time.deltaTime * delta_position.x;
		//カメラの右
		main_camera.transform.Translate(main_camera.transform.right * -wide,Space.World);

		float height = Time.deltaTime * delta_position.y;
		// カメラの上
		main_camera.transform.Translate(main_camera.transform.up * -height,Space.World);
	}

	void UpdatePinchInCamera()
	{
		if( GvGManager.instance.IsPerformance() )
		{
			return;
		}
		// Pinch-in and pinch-out apply opposite signs to the same delta, moving the camera one way
		// or the other along its view direction.
		float height = Time.deltaTime * delta_pinch;
		//カメラの前
		main_camera.transform.Translate(main_camera.transform.forward * -height,Space.World);
	}

	void UpdatePinchOutCamera()
	{
		if( GvGManager.instance.IsPerformance() )
		{
			return;
		}
		float height = Time.deltaTime * delta_pinch;
		//カメラの前
		main_camera.transform.Translate(main_camera.transform.forward * height,Space.World);
	}

	void UpdateDoubleTapCamera()
	{
	}

	void UpdateEndCamera()
	{
	}

	bool TooFar()
	{
		return false;
	}

	bool TooNear()
	{
		return false;
	}

	public void StartCamera( Gesture gesture )
	{
		DebugUtils.Log( "StartCamera" );
		delta_position = Vector2.zero;
		delta_pinch = 0.0f;
		gesture_type = GestureType.SWIPE_START;
		if( gesture.touchCount == 1 )
		{
			canSwipe = true;
		}
	}

	public void RotateCamera( Gesture gesture )
	{
		if( canSwipe )
		{
			if( gesture.touchCount == 1 )
			{
				DebugUtils.Log( "On_Swipe " + gesture.position );
				DebugUtils.Log( "On_Swipe delta:" + gesture.deltaPosition );
				// Deltas are stored only while a swipe is allowed and exactly one finger is down;
				// otherwise the previous gesture kind stays in effect.
				delta_position = gesture.deltaPosition;
				delta_pinch    = gesture.deltaPinch;
				gesture_type = GestureType.SWIPE;
			}
		}
	}

	public void TranslateCamera( Gesture gesture )
	{
		DebugUtils.Log( "TranslateCamera" );
		delta_position = gesture.deltaPosition;
		delta_pinch    = gesture.deltaPinch;
		gesture_type = GestureType.SWIPE_2FINGERS;
	}

	public void PinchInCamera( Gesture gesture )
	{
		DebugUtils.Log( "PinchInCamera" );
		delta_position = gesture.deltaPosition;
		delta_pinch    = gesture.deltaPinch;
		gesture_type = GestureType.SWIPE_PINCHIN;
	}

	public void PinchOutCamera( Gesture gesture )
	{
		DebugUtils.Log( "PinchOutCamera" );
		delta_position = gesture.deltaPosition;
		delta_pinch    = gesture.deltaPinch;
		gesture_type = GestureType.SWIPE_PINCHOUT;
	}

	public void DoubleTapCamera( Gesture gesture )
	{
		DebugUtils.Log( "DoubleTapCamera" );
		delta_position = gesture.deltaPosition;
		delta_pinch    = gesture.deltaPinch;
		gesture_type = GestureType.SWIPE_DOUBLETAP;
	}

	public void EndCamera( Gesture gesture )
	{
		DebugUtils.Log( "EndCamera" );
		delta_position = gesture.deltaPosition;
		delta_pinch    = gesture.deltaPinch;
		gesture_type = GestureType.SWIPE_END;
		if( gesture.touchCount == 1 )
		{
			canSwipe = false;
		}
	}
}
