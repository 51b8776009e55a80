/*
 * Drives the per-character detail screen shown after a gacha draw. OnPageEnable picks the
 * character to show: the first entry of listCharInfo, or, when the page is entered from the result
 * list, the CharInfo the caller set. CoInit then hides the buttons and panels, loads the full-size
 * image, fills the status and potential panels, and reveals everything before playing sounds and
 * animations. OnNextChar steps through listCharInfo and shows the limit-break popup before leaving
 * any character that is IsBreak or IsMax. After the last character, ChangeNextPage switches to the
 * list page or the bonus sheet page. ListCharInfo must be assigned before the page is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaPage_Detailed : MonoBehaviour {

	[SerializeField]
	private GachaPage_DetailedFullSizeChar fullSizeChar;
	[SerializeField]
	private GachaPage_DetailedStatus charStatus;
	[SerializeField]
	private GachaPage_DetailedPotential potential;
	[SerializeField]
	private GachaPage_DetailedLimitBreakPopup limitBreakPopup;


	[SerializeField]
	private UIButton btnLeft;
	[SerializeField]
	private UIButton btnRight;
	[SerializeField]
	private UIButton btnPotential;

	/// <summary>
	/// Records whether the limit-break popup is already open for the current character, so the next
	/// press advances instead of reopening it.
	/// </summary>
	private bool isLimitBreakWindowOpen = false;

	private List<GachaPage_ResultModel.GachaChar> listCharInfo = null;

	public List<GachaPage_ResultModel.GachaChar> ListCharInfo {
		set {
			listCharInfo = value;
		}
	}

	private GachaPage_ResultModel.GachaChar charInfo = null;

	public GachaPage_ResultModel.GachaChar CharInfo {
		get {
			return charInfo;
		}
		set {
			charInfo = value;
		}
	}

	private int listCharInfoIndex = 0;

	/// <summary>
	/// The setter clamps into 0..Count-1, so with three characters a value of 5 stores 2. Because
	/// it reads listCharInfo, the list must be assigned first.
	/// </summary>
	private int ListCharInfoIndex {
		get {
			return listCharInfoIndex;
		}
		set {
			listCharInfoIndex = Mathf.Clamp(value, 0, listCharInfo.Count - 1);
		}
	}

	/// <summary>
	/// When true, the caller chose CharInfo, the left button stays hidden and the right button
	/// reads O K. ChangeNextPage clears the flag.
	/// </summary>
	private bool isFromResultList = false;

	public bool IsFromResultList {
		get {
			return isFromResultList;
		}
		set {
			isFromResultList = value;
		}
	}



	// =========================
	// MonoBehaviour
	// =========================
	void Awake() {
		// The potential panels are built once here, before any SetData call fills them.
		potential.CreatePanel();
	}


	// ================================================
	// BaseGachaPageのOnPageEnableで呼ばれているメソッド
	// ================================================
	void OnPageEnable() {
		// Coming from the result list, charInfo was already set through CharInfo and is kept as it
		// is.
		if (!isFromResultList) {
			// ここで、詳細画面を表示する Index を 0 に戻しておかなければ、初期表示が常に listCharInfo の末尾のキャラになってしまう
			ListCharInfoIndex = 0;

			charInfo = listCharInfo[listCharInfoIndex];
		}
		StartCoroutine(CoInit());
	}


	// ================
	// Private Methods
	// ================
	private IEnumerator CoInit() {
		// Buttons and panels stay hidden and the loading indicator shows while the image loads, so
		// nothing can be pressed halfway through a setup.
		transform.Find("Button").gameObject.SetActive(false);

		charStatus.gameObject.SetActive(false);
		potential.gameObject.SetActive(false);

		fullSizeChar.Init();

		limitBreakPopup.gameObject.SetActive(false);

		
		BaseSingleton<Loading>.Instance.SetActive(true);
		
		// The wait ends on a successful load or on a load error, so setup continues even without a
		// texture.
		yield return fullSizeChar.CoLoadFullSizeChar(charInfo.CharId);

		fullSizeChar.LoadStampTexture(charInfo.MChar.Rarity);
		charStatus.SetStatus(charInfo);
		potential.SetData(charInfo);
		
		charStatus.RepositionSkillPage();
		
		SetRightButtonLabel();
		SetActiveLeftButton();
		SetEnablePotentialButton();

		SoundManager.PlaySound("se_gacha_appearance", true);
		SoundManager.PlayVoice(charInfo.CharId, SoundManager.VoiceType.Skill, true, false);

		BaseSingleton<Loading>.Instance.SetActive(false);

		transform.Find("Button").gameObject.SetActive(true);

		charStatus.gameObject.SetActive(true);
		// キャラのテクスチャはアニメーションするのでアクティブにしとく
		fullSizeChar.SetActiveTexture(true);

		charStatus.PlayAnim();

		// The break effect is spawned only after the stamp animation finishes.
		yield return fullSizeChar.CoPlayAnim(charInfo);

		yield break;
	}


	/// <summary>
	/// キャラが1体以下、または一覧画面から来ている場合はLボタンを表示しない.
	/// </summary>
	private void SetActiveLeftButton() {
		if (listCharInfo.Count <= 1 || isFromResultList) {
			btnLeft.gameObject.SetActive(false);
		} else {
			btnLeft.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// キャラが複数存在し、かつ、一覧画面から来てるのではなく、最後の詳細画面にいなければ
	/// 「NEXT」と表示し、それ以外は、「O K」と表示させてください.
	/// </summary>
	private void SetRightButtonLabel() {
		UILabel btnLabel = btnRight.transform.Find("Label").GetComponent<UILabel>();

		if (IsLabelNext) {
			btnLabel.text = "NEXT";
		} else {
			btnLabel.text = "O K";
		}
	}

	/// <summary>
	/// Returns true only with several characters, not from the list, and not on the last index.
	/// With 3 characters, index 1 gives NEXT and index 2 gives O K.
	/// </summary>
	private bool IsLabelNext {
		get {
			if (listCharInfo.Count <= 1) {
				return false;
			}

			if (isFromResultList) {
				return false;
			}

			if (listCharInfoIndex == listCharInfo.Count - 1) {
				return false;
			}

			return true;
		}
	}

	private void SetEnablePotentialButton() {
		if (charInfo.MChar.HasCharPotential) {
			btnPotential.isEnabled = true;
		} else {
			btnPotential.isEnabled = false;
		}
	}

	private void ChangeNextPage() {
		// 一覧画面から来ている場合、またはボーナスシートがない場合は一覧画面に戻る
		if (isFromResultList || GachaManager.Instance.GachaResult.GachaResultModel.BonusSheetModel == null) {
			// Cleared so the next enable starts again from the first character.
			isFromResultList = false;
			GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.List);
		} else {
			GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.BonusSheet);
		}
	}


	// ================
	// Event Receiver
	// ================
	public void OnSkip() {

		SoundManager.PlaySelectSound();

		// Sets the index to the last character before leaving, so the index reflects the end of
		// the sequence.
		ListCharInfoIndex = listCharInfo.Count - 1;

		isLimitBreakWindowOpen = false;
		ChangeNextPage();
	}

	public void OnNextChar() {

		SoundManager.PlaySelectSound();

		// The first press on a broken or maxed character opens the popup. The second press, with
		// the flag now set, advances.
		bool _hasOverWindow = charInfo.IsBreak || charInfo.IsMax;
		if (!isLimitBreakWindowOpen && _hasOverWindow) {
			isLimitBreakWindowOpen = true;
			StartCoroutine(limitBreakPopup.OpenPopup(charInfo));
		} else {
			isLimitBreakWindowOpen = false;

			// On the last character the popup is hidden and the page changes. Otherwise the next
			// character is loaded by running CoInit again.
			if (ListCharInfoIndex >= listCharInfo.Count - 1) {
				limitBreakPopup.gameObject.SetActive(false);
				ChangeNextPage();
			} else {
				ListCharInfoIndex++;
				charInfo = listCharInfo[listCharInfoIndex];
				StartCoroutine(CoInit());
			}
		}
	}

	public void OnOpenPotentialPopup() {
		Transform potentialPopup = transform.Find("PotentialPopup");
		potentialPopup.gameObject.SetActive(true);
	}
}
