/*
 * Shows the retire confirmation, freezing world time and pausing camera shake when it starts. One
 * button ends the mission as a loss; the other closes the window and restores time and shaking.
 */
using UnityEngine;
using System.Linq.Expressions;
using System;

namespace BossPart{
public class BossRetireWindow : MessageWindow {

	[SerializeField] private GameObject	window_item				= null;

	public override void Awake()
	{
		base.Awake();

		// The prefab is instantiated here so that Open can pass it to Init as the window's
		// content.
		GameObject res = ResourceLoader.Load<GameObject>("Prefabs/Quest/UI/RetireWindow",false,false);
		window_item = UnityEngine.Object.Instantiate(res);
		res = null;
	}

	// Use this for initialization
	public override void Start () {
		WorldTimeManager.Instance.SetStopTime();// 時間を停止する
		BossQuestCameraManager.Instance.PauseShakeCamera(false);

		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
	
		base.Update();

		if(IsOpened()) {

		}
	}
	
	public void Open() {
		MessageWindow.OpenParam param = new MessageWindow.OpenParam();

		 // 画像でウィンドウを開く
		param.Init(
			window_item,
			SystemStrings.No,	string.Empty,
			SystemStrings.Yes,	string.Empty,
			CallbackRight,		null,
			CallbackLeft,	null,
			CallbackClose,
			450f,
			350f,
			false,
			null
			);
		base.Open(param);
	}

	private void CallbackLeft() {
		DebugUtils.Log("left");
		SoundManager.PlayDecideSound();
		// Plays the decide sound and ends the mission as a loss without closing the window here.
		MissionPageUtil.MissionLoseEnd(2);
	}

	private void CallbackRight() {
		SoundManager.PlayCancelSound();
		DebugUtils.Log("right");
		Close();
		WorldTimeManager.Instance.SetDefaultTime();
		// Undoes what Start did, in the same order: time first, then camera shake.
		BossQuestCameraManager.Instance.PauseShakeCamera(true);
	}

	private void CallbackClose() {
		// Destroys only this component, not its GameObject.
		Destroy(this);
	}
}

}
