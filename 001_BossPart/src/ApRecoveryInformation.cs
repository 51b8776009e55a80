/*
 * Shows the AP recovery choice popup. It either prepares the ApRecoveryAct confirmation window for
 * a recovery item or a crystal, or goes to a shop page when the button's label says so. Clicks
 * don't act directly: each wraps its work in a Task, AddAction queues it only while the queue is
 * unlocked, and Update runs it on a later frame. The lock is released at the end of AnimationEnd,
 * after the item window's close animation, so further clicks are dropped until then. MoveShopScene
 * builds the shop web view URL from the current scene name and changes scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApRecoveryInformation : MonoBehaviour {
	public UILabel nowAPLabel;
	public UILabel ApRecoveryCnt;
	public UILabel CrystalCnt;

	public UILabel ApRecoveryName;
	public UILabel CrystalName;

	public UIButton ApRecoveryButton;
	public UIButton CrystalButton;
	public UIButton CancelButton;

	public GameObject ApRecveryAction;
	public GameObject ItemrecoveryAction;

	public UISprite ApSprite;

	public ApRecoveryAction ApRecoveryAct;

	public BaseSceneManager basesceneManager;

	#region -- Action --
	/// <summary>
	/// Set by AddAction and cleared by AnimationEnd; while set, new tasks are discarded rather than
	/// queued.
	/// </summary>
	private bool isLockedActionQueue;
	private Queue<Task> actionQueue = new Queue<Task>(); // Actionを格納するQueue

	private void AddAction(Task task) {
		if (!isLockedActionQueue) {
			isLockedActionQueue = true;
			actionQueue.Enqueue (task);
		}
	}

	private void Update() {
		// アイテムがQueueに存在する場合は実行.
		if (actionQueue.Count > 0) {
			// Runs at most one task per frame, then empties the queue.
			actionQueue.Dequeue ().execute ();
			actionQueue.Clear ();
		}
	}
	#endregion

	
	public void OnClickApRecover() {
		Debug.Log ("OnClickApRecover");
		AddAction(new Task(() => {
			SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
			// The button's label text picks the branch: the shop caption opens the item shop page
			// instead of using an item.
			if (ApRecoveryName.text == "ショップへ行く") {
				MoveShopScene(EnvironmentConfig.ShopPageURL);
			}else {
			// AP after using an item is the current AP plus 50, capped at 100; e.g. 70 gives 100,
			// 30 gives 80.
			int after_apcnt = (MissionWork.Instance.ApNowCnt + 50 <= 100 ? MissionWork.Instance.ApNowCnt + 50 : 100);
			ApRecoveryAct.ApSprite.fillAmount = (float)after_apcnt / 100f;
			ApRecoveryAct.nowAPLabel.text = "[ffea37]" + after_apcnt.ToString () + "[-]/100";

			// Shows the count change, e.g. "3 → 2", with the new count coloured.
			ApRecoveryAct.nowItemCntLabel.text = MissionWork.Instance.ApRecoveryCnt.ToString () + " → [ff5858]" + (MissionWork.Instance.ApRecoveryCnt - 1).ToString ();
			// This suffix and ItemOrCrystal 1 together make ApRecoveryAction send the item request
			// and decrement ApRecoveryCnt.
			ApRecoveryAct.urlPlusItemOrCrystal = "?use=item";
			ApRecoveryAct.ItemSprite.spriteName = "1002";
			ApRecoveryAct.nowAp = after_apcnt;
			ApRecoveryAct.selectPopup = gameObject;
			ApRecoveryAct.ItemOrCrystal = 1;
			ApRecoveryAct.basesceneManager = basesceneManager;

			StartCoroutine (ObjectClose ());
			}
		}));
	}

	public void OnClickCrystal() {
		Debug.Log ("OnClickCrystal");
		AddAction(new Task(() => {
			SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
			if (CrystalName.text == "ショップへ行く") {
				MoveShopScene(EnvironmentConfig.CrystalPageURL);
			}else {
			// A crystal restores AP to full, so the bar and label are set to 100 directly.
			ApRecoveryAct.ApSprite.fillAmount = 1;
			ApRecoveryAct.nowAPLabel.text = "[ffea37]100[-]/100";
			
			ApRecoveryAct.nowItemCntLabel.text = MissionWork.Instance.CrystalCnt.ToString () + " → [ff5858]" + (MissionWork.Instance.CrystalCnt - 1).ToString ();
			ApRecoveryAct.urlPlusItemOrCrystal = "?use=crystal";
			ApRecoveryAct.ItemSprite.spriteName = "14";
			ApRecoveryAct.selectPopup = gameObject;
			ApRecoveryAct.ItemOrCrystal = 2;
			ApRecoveryAct.nowAp = 100;
			ApRecoveryAct.basesceneManager = basesceneManager;
			ApRecoveryAct.selectPopup = gameObject;

			StartCoroutine (ObjectClose ());
			}
		}));
	}

	/// <summary>
	/// Opens the confirmation window, then closes the item window while keeping this popup active
	/// (stayActive true) so the confirmation can reopen it later.
	/// </summary>
	private IEnumerator ObjectClose() {
		ApRecveryAction.SetActive (true);
		ApRecveryAction.GetComponent<Animation> ().Play ("window_open");
		yield return StartCoroutine (AnimationEnd ("window_close", true));
	}

	public void OnClickCancel() {
		Debug.Log ("OnClickCancel");
		Debug.Log ("gameObject=" + gameObject.name);
		AddAction(new Task(() => {
			SoundManager.instance.PlaySE(SoundManager.SE_CANCEL);
			basesceneManager.IsBackEnabled = true;
			// stayActive false: cancel hides this popup as well, after turning back navigation on
			// again.
			StartCoroutine (AnimationEnd ("window_close",false));
		}));
	}

	/// <summary>
	/// Plays animename on the item window and waits a frame at a time until it stops. It then hides
	/// that window, sets this object's active state from stayActive and unlocks the action queue.
	/// </summary>
	private IEnumerator AnimationEnd(string animename,bool stayActive = false) {
		ItemrecoveryAction.GetComponent<Animation> ().Play (animename);
		while (ItemrecoveryAction.GetComponent<Animation> ().isPlaying) {
			Debug.Log("yield return");
			yield return 1;
		}
		
		Debug.Log ("gameObject=false");
		ItemrecoveryAction.SetActive(false);
		gameObject.SetActive (stayActive);
		
		isLockedActionQueue = false;
	}

	public void MoveShopScene(string url) {
		GameObject missionListObj = GameObject.Find("Scenes_MissionList");
		MissionListViewController viewCtrl = missionListObj.GetComponent<MissionListViewController>();
		string separator = "?";

		// A URL that already has a query gets "&" rather than "?"; e.g. "shop?a=1" becomes
		// "shop?a=1&mission_flg=1" in the Mission scene.
		if(url.IndexOf("?") >= 0) {
			separator = "&";
		}
		// Only the Mission and LimitMission scenes set the URL; in any other scene
		// simple_webview_url keeps its earlier value, which is still passed to the scene change.
		if(Application.loadedLevelName == "Mission") {
			GameWork.Get().simple_webview_url = url + separator + "mission_flg=1";
		}else if(Application.loadedLevelName == "LimitMission") {
			GameWork.Get().simple_webview_url = url + separator + "mission_flg=3";
		}
		Debug.Log("■url=" + url );

		MyPageSceneManager.ChangeSceneAsync(
			TFSceneManager.SIMPLE_WEBVIEW,
			GameWork.Get().simple_webview_url,
			string.Empty,
			null
		);
	}

	/// <summary>
	/// Action用クラス定義
	/// </summary>
	private class Task
	{
		private System.Action action;
		
		public Task(System.Action action)
		{
			this.action = action;
		}
		public void execute()
		{
			// A Task built with a null action does nothing when executed.
			if (action != null)
			{
				action.Invoke();
			}
		}
	}
}
