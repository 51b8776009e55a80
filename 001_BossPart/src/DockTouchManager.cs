/*
 * Turns EasyTouch gestures into camera moves around the dock's ship model. One-finger swipes orbit
 * the camera around the ship, two-finger swipes pan it, pinches move it along its forward axis,
 * and a double tap restores the pose saved in Start. Handlers are subscribed in OnEnable and
 * removed in OnDisable and OnDestroy. Each handler does nothing while touchEnabled is false or
 * there is no ship object. Pan and zoom are limited by viewport checks against the ship's position
 * and the sphere collider radius that the parts manager adds.
 */
using UnityEngine;

/// <summary>
/// ドック操作制御
/// </summary>
public class DockTouchManager : MonoBehaviour
{
	public BattleShipInfo bsi;
	GameObject mainCamera;
	/// <summary>
	/// Set by a one-finger swipe start and cleared by a one-finger swipe end. On_Swipe rotates only
	/// while it is set.
	/// </summary>
	bool canSwipe;
	Vector3 defaultPosition;
	Quaternion defaultRotation;
	Vector3 defaultScale;
	/// <summary>
	/// True while the camera is in the look-at view from changeCameraModel. Double taps are ignored
	/// then.
	/// </summary>
	bool isDisplayModel;
	
	public bool touchEnabled = true; // タッチを有効にしているか
	
	public static DockTouchManager instance { get; private set; }
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		mainCamera = GameObject.Find("Main Camera");
		// The camera pose at Start becomes the reset target for double tap and for
		// changeCameraModel.
		defaultPosition = mainCamera.transform.position;
		defaultRotation = mainCamera.transform.rotation;
		defaultScale = mainCamera.transform.localScale;
		
		// 外部画面からの場合はモデル表示を行う
		if (GameWork.Instance.isShowShopModel)
		{
			// The ship model already exists here, because DockManager builds it before adding this
			// component.
			changeCameraModel();
		}
	}
	
	
	void Update()
	{
	}
	
	void OnEnable()
	{
		// OnEnable runs during AddComponent, so handlers can fire before bsi is assigned. Each
		// handler checks for that.
		SetEasyTouchEvent(true);
	}

	void OnDisable()
	{
		SetEasyTouchEvent(false);
	}
	
	void SetEasyTouchEvent(bool enabled)
	{
	    if (enabled)
		{
			EasyTouch.On_SwipeStart 	+= On_SwipeStart;
			EasyTouch.On_Swipe          += On_Swipe;
			EasyTouch.On_SwipeEnd 	 	+= On_SwipeEnd;
			EasyTouch.On_Swipe2Fingers 	+= On_Swipe2Fingers;
			EasyTouch.On_PinchIn      	+= On_PinchIn;
			EasyTouch.On_PinchOut     	+= On_PinchOut;
			EasyTouch.On_DoubleTap    	+= On_DoubleTap;
		}
		else
		{
			EasyTouch.On_SwipeStart 	-= On_SwipeStart;
			EasyTouch.On_Swipe        	-= On_Swipe;
			EasyTouch.On_SwipeEnd 	 	-= On_SwipeEnd;
			EasyTouch.On_Swipe2Fingers 	-= On_Swipe2Fingers;
			EasyTouch.On_PinchIn      	-= On_PinchIn;
			EasyTouch.On_PinchOut     	-= On_PinchOut;
			EasyTouch.On_DoubleTap    	-= On_DoubleTap;
		}
	}
	
	void On_SwipeStart(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null)
		{
			return;
		}
		
		if (gesture.touchCount == 1)
		{
			canSwipe = true;
		}
	}
	
	void On_Swipe(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null)
		{
			return;
		}
		
		// 船を中心に回転
		if (canSwipe && gesture.touchCount == 1)
		{
			// The mouse axis deltas scaled by 5 are used as degrees, so a delta of 2 rotates 10
			// degrees. Horizontal movement orbits around the ship's up axis, vertical movement
			// around the camera's left axis.
			float mouseX = Input.GetAxis("Mouse X") * 5;
			if (mouseX != 0f)
			{
				mainCamera.transform.RotateAround(bsi.obj_ship.transform.position, bsi.obj_ship.transform.up, mouseX);
			}
			
			float mouseY = Input.GetAxis("Mouse Y") * 5;
			if (mouseY != 0f)
			{
				mainCamera.transform.RotateAround(bsi.obj_ship.transform.position, -mainCamera.transform.right, mouseY);
			}
		}
	}
	
	void On_SwipeEnd(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null)
		{
			return;
		}
		
		if (gesture.touchCount == 1)
		{
			canSwipe = false;
		}
	}
	
	void On_Swipe2Fingers(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null)
		{
			return;
		}
		
		Vector3 prevCameraPos = mainCamera.transform.position;
		
		// Pan distance is frame time times finger movement, and dividing by 1.0 leaves it
		// unchanged. A 30-pixel delta at 0.016 s moves the camera 0.48 units against the finger.
		float moveX = (Time.deltaTime * gesture.deltaPosition.x) / 1.0f;
		mainCamera.transform.Translate(mainCamera.transform.right * -moveX, Space.World);
		
		float moveY = (Time.deltaTime * gesture.deltaPosition.y) / 1.0f;
		mainCamera.transform.Translate(mainCamera.transform.up * -moveY, Space.World);
		
		// 画面端にモデルが行ったらそれ以上は動かせない
		if (!FixedInDisplay(bsi))
		{
			mainCamera.transform.position = prevCameraPos;
		}
	}
	
	void On_PinchIn(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null)
		{
			return;
		}
		
		Vector3 prevCameraPos = mainCamera.transform.position;
		
		// The camera backs away only while TooFar returns true, meaning the ship's depth minus its
		// radius is 25 or less. Otherwise the else branch writes back the position just read.
		if (TooFar(bsi))
		{
			float move = Time.deltaTime * gesture.deltaPinch;
			mainCamera.transform.Translate(mainCamera.transform.forward * -move, Space.World);
		}
		else
		{
			mainCamera.transform.position = prevCameraPos;
		}
	}
	
	void On_PinchOut(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null)
		{
			return;
		}
		
		Vector3 prevCameraPos = mainCamera.transform.position;

		// The camera moves forward only while the ship's depth minus its radius is 1 or more.
		if (TooNear(bsi))
		{
			float move = Time.deltaTime * gesture.deltaPinch;
			mainCamera.transform.Translate(mainCamera.transform.forward * move, Space.World);
		}
		else
		{
			mainCamera.transform.position = prevCameraPos;
		}
	}
	
	void On_DoubleTap(Gesture gesture)
	{
		if (!touchEnabled || bsi == null || bsi.obj_ship == null || isDisplayModel)
		{
			return;
		}
		
		if (gesture.touchCount == 1)
		{
			// 初期座標に戻す
			mainCamera.transform.position = defaultPosition;
			mainCamera.transform.rotation = defaultRotation;
			mainCamera.transform.localScale = defaultScale;
		}
	}
	
	/// <summary>
	/// Both test points equal the ship position, so this checks whether the ship's pivot projects
	/// inside viewport 0..1 horizontally and vertically. A viewport x of 1.2 fails.
	/// </summary>
	private bool FixedInDisplay(BattleShipInfo bsi)
	{
		Camera displayCamera = mainCamera.GetComponent<Camera>();
		
		float x = bsi.obj_ship.transform.position.x;
		Vector3 onScreenPositionX = new Vector3(x, bsi.obj_ship.transform.position.y, bsi.obj_ship.transform.position.z);
		
		float y = bsi.obj_ship.transform.position.y;
		Vector3 onScreenPositionY = new Vector3(bsi.obj_ship.transform.position.x, y, bsi.obj_ship.transform.position.z);
		
		// X軸
		Vector3 viewPointX = displayCamera.WorldToViewportPoint(onScreenPositionX);
		DebugUtils.Log("vpx.x:" + viewPointX.x + ", vpx.y:" + viewPointX.y);
		
		// 範囲外座標に決定する
		if (viewPointX.x < 0 || 1 < viewPointX.x)
		{
			return false;
		}
		
		// Y軸
		Vector3 viewPointY = displayCamera.WorldToViewportPoint(onScreenPositionY);
		DebugUtils.Log("vpy.x:" + viewPointY.x + ", vpy.y:" + viewPointY.y);
		
		// 範囲外座標に決定する
		if (viewPointY.y < 0 || 1 < viewPointY.y)
		{
			return false;
		}
		
		return true;
	}
	
	private bool TooFar(BattleShipInfo bsi)
	{
		Camera displayCamera = mainCamera.GetComponent<Camera>();
		
		float z = bsi.obj_ship.transform.position.z;
		SphereCollider sphereCollider = bsi.obj_ship.GetComponent<SphereCollider>();
		float radius = sphereCollider.radius;
		Vector3 onScreenPosition = new Vector3(bsi.obj_ship.transform.position.x, bsi.obj_ship.transform.position.y, z);
		
		Vector3 viewPoint = displayCamera.WorldToViewportPoint(onScreenPosition);
		
		// Viewport z is the distance from the camera in world units, so subtracting the sphere
		// radius gives the gap to the sphere's surface. A ship 10 units away with radius 3 gives
		// 7.
		float distance = viewPoint.z - radius;
		DebugUtils.Log("distance:" + distance);
		if (distance > 25.0f)
		{
			return false;
		}
		
		return true;
	}
	
	private bool TooNear(BattleShipInfo bsi)
	{
		Camera displayCamera = mainCamera.GetComponent<Camera>();
		
		float z = bsi.obj_ship.transform.position.z;
		SphereCollider sphereCollider = bsi.obj_ship.GetComponent<SphereCollider>();
		float radius = sphereCollider.radius;
		Vector3 onScreenPosition = new Vector3(bsi.obj_ship.transform.position.x, bsi.obj_ship.transform.position.y, z);
		
		Vector3 viewPoint = displayCamera.WorldToViewportPoint(onScreenPosition);
		
		float distance = viewPoint.z - radius;
		DebugUtils.Log("distance:" + distance);
		if (distance < 1.0f)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// 外部からモデル表示する人用
	/// </summary>
	public void changeCameraModel()
	{
		// Toggles between looking at the ship and the saved Start pose. LookAt turns the camera
		// without moving it.
		if (isDisplayModel == false)
		{
			mainCamera.transform.LookAt(bsi.obj_ship.transform);
			isDisplayModel = true;
		}
		else
		{
			// 初期座標に戻す
			mainCamera.transform.position = defaultPosition;
			mainCamera.transform.rotation = defaultRotation;
			mainCamera.transform.localScale = defaultScale;
			isDisplayModel = false;
		}
	}

	private void OnDestroy()
	{
		// Handlers are removed again here. Removing a delegate that is not subscribed has no
		// effect, so this repeat after OnDisable changes nothing.
		SetEasyTouchEvent(false);
		bsi = null;
		mainCamera = null;
		instance = null;
	}
}
