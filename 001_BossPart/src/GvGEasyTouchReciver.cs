/*
 * Routes EasyTouch gestures to the ship camera: the handlers are subscribed to the static
 * EasyTouch events in Awake and removed in OnDestroy. One-finger swipe start, move and end go to
 * the camera's Start, Rotate and End methods. Two-finger swipe, pinch and double tap are
 * subscribed but do nothing.
 */
using UnityEngine;

public class GvGEasyTouchReciver : MonoBehaviour {
	
	void	Awake(){
		SetEasyTouchEvents(true);
	}	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	// EasyTouchイベント登録/解除
	void SetEasyTouchEvents(bool enabled) {
		// The static events keep a reference to this object, so OnDestroy must remove the same
		// seven handlers added here.
		if(enabled) {
			EasyTouch.On_SwipeStart += On_SwipeStart;
			EasyTouch.On_Swipe += On_Swipe;
			EasyTouch.On_SwipeEnd += On_SwipeEnd;
			EasyTouch.On_Swipe2Fingers += On_Swipe2Fingers;
			EasyTouch.On_PinchIn += On_PinchIn;
			EasyTouch.On_PinchOut += On_PinchOut;
			EasyTouch.On_DoubleTap += On_DoubleTap;
		} else {
			EasyTouch.On_SwipeStart -= On_SwipeStart;
			EasyTouch.On_Swipe -= On_Swipe;
			EasyTouch.On_SwipeEnd -= On_SwipeEnd;
			EasyTouch.On_Swipe2Fingers -= On_Swipe2Fingers;
			EasyTouch.On_PinchIn -= On_PinchIn;
			EasyTouch.On_PinchOut -= On_PinchOut;
			EasyTouch.On_DoubleTap -= On_DoubleTap;
		}
	}
	
	// スワイプ開始
	public void On_SwipeStart( Gesture gesture)
	{
		var cam = GuildCameraManager.Instance.my_ship_camera;
		// The exact type compare skips subclasses of PerformanceMyShipCamera, and the truth test
		// on cam skips a missing camera.
		if(cam && cam.GetType() == typeof(PerformanceMyShipCamera)){
			((PerformanceMyShipCamera)cam).StartCamera(gesture);
		}
	}
	
	// スワイプ
	public void On_Swipe( Gesture gesture)
	{
		var cam = GuildCameraManager.Instance.my_ship_camera;
		if(cam && cam.GetType() == typeof(PerformanceMyShipCamera)){
			((PerformanceMyShipCamera)cam).RotateCamera(gesture);
		}
	}
	
	// スワイプ終了
	public void On_SwipeEnd( Gesture gesture)
	{
		var cam = GuildCameraManager.Instance.my_ship_camera;
		if(cam && cam.GetType() == typeof(PerformanceMyShipCamera)){
			((PerformanceMyShipCamera)cam).EndCamera(gesture);
		}
	}
	
	// 2本指スワイプ
	public void On_Swipe2Fingers( Gesture gesture)
	{
	}
	
	// 2本指ピンチイン
	public void On_PinchIn( Gesture gesture)
	{
	}
	
	// 2本指ピンチアウト
	public void On_PinchOut( Gesture gesture)
	{
	}
	
	// ダブルタップ
	public void On_DoubleTap( Gesture gesture)
	{
	}
	
	void OnDestroy() {
		SetEasyTouchEvents(false);
	}
}
