/*
 * Confirms an AP recovery chosen in the selection popup. The popup fills in the target AP, the
 * item-or-crystal choice and the request suffix. A recovery click then calls GetMissionRecover,
 * and on success updates the mission list AP gauge and the MissionWork counters before closing.
 * ActionFlg blocks repeat clicks until a close animation has finished.
 */
using UnityEngine;
using System.Collections;

public class ApRecoveryAction : MonoBehaviour {
	public UISprite ApSprite;
	public UISprite ItemSprite;
	public UILabel nowAPLabel;
	public UILabel nowItemCntLabel;
	public UIButton recoveryButton;
	public UIButton cancelButton;
	public string urlPlusItemOrCrystal;

	public GameObject selectPopup;
	public int nowAp;
	public int ItemOrCrystal;

	public bool ActionFlg; 
	public BaseSceneManager basesceneManager;

	public void OnEnable() {
		ActionFlg = false;
		// Back navigation stays off while this window is open; in this class it is turned back on
		// only after a successful recovery.
		basesceneManager.IsBackEnabled = false;
	}
	public void OnClickApRecoverAction() {
		if(!ActionFlg){
			Debug.Log ("OnClickApRecoverAction");
			ActionFlg = true;
			SoundManager.instance.PlaySE (SoundManager.SE_SELECT);
			GameApiManager.Instance.GetMissionRecover (
				urlPlusItemOrCrystal,
				result => {
					Debug.Log ("GetMissionRecover");
					GameObject missionListObj = GameObject.Find("Scenes_MissionList");
					MissionListViewController viewCtrl = missionListObj.GetComponent<MissionListViewController>();

					viewCtrl.apGaugeLabel.text = nowAp.ToString () + "/" + MissionWork.Instance.MaxApNowCnt.ToString ();
					// Gauge width is 260 pixels scaled by nowAp over MaxApNowCnt; e.g. 50 of 100
					// gives a bar 130 wide and 16 high.
					viewCtrl.apGauge.SetDimensions((int)(260 * ((float)nowAp / (float)MissionWork.Instance.MaxApNowCnt)), 16);
					// ItemOrCrystal 1 spends a recovery item; any other value spends a crystal.
					if(ItemOrCrystal == 1) {
						MissionWork.Instance.ApRecoveryCnt--;
					}else {
						MissionWork.Instance.CrystalCnt--;
					}
					MissionWork.Instance.ApNowCnt = nowAp;
					
					basesceneManager.IsBackEnabled = true;
					// popupFlg false means closing after a successful recovery does not reopen the
					// selection popup.
					StartCoroutine (AnimationEnd ("window_close", false));
				},
				error => {
				}
			);
		}
	}

	public void OnClickCancel() {
		if(!ActionFlg){
			Debug.Log ("OnClickCancel");
			ActionFlg = true;
			Debug.Log ("gameObject=" + gameObject.name);
			SoundManager.instance.PlaySE (SoundManager.SE_CANCEL);
			// Cancel keeps the default popupFlg true, so the selection popup's item window is
			// reopened after this one closes.
			StartCoroutine (AnimationEnd ("window_close"));
		}
	}

	private IEnumerator AnimationEnd(string animename,bool popupFlg = true) {
		gameObject.GetComponent<Animation> ().Play (animename);
		// Checks once per frame until the close animation stops.
		while (gameObject.GetComponent<Animation> ().isPlaying) {
			Debug.Log("yield return");
			yield return 1;
		}

		if (popupFlg) {
			selectPopup.GetComponent<ApRecoveryInformation> ().ItemrecoveryAction.SetActive (true);
			selectPopup.GetComponent<ApRecoveryInformation> ().ItemrecoveryAction.GetComponent<Animation> ().Play ("window_open");
		}
		Debug.Log ("gameObject=false");
		gameObject.SetActive (false);
		// Only now can another button press act, after the window has been hidden.
		ActionFlg = false;
	}

}
