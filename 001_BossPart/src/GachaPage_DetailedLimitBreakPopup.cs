/*
 * Shows the popup that follows a broken or maxed character on the detail screen. OpenPopup hides
 * both optional sections, then fills either the max-level text for IsBreak or the item icon, count
 * and boost text for IsMax. It then sets the gauge labels, asks the table to reposition, and
 * activates the popup after an end-of-frame wait. OnClick plays the close animation and
 * deactivates the popup when it ends.
 */
using UnityEngine;
using System.Collections;

public class GachaPage_DetailedLimitBreakPopup : MonoBehaviour {

	[SerializeField]
	private UILabel lblMaxLvUp;
	[SerializeField]
	private UILabel lblGaugeGachaAlert;
	[SerializeField]
	private UILabel lblGaugeGachaBoost;
	[SerializeField]
	private GameObject objKiseki;
	[SerializeField]
	private UITable table;

	private static readonly string CLOSE_ANIM_NAME = "GachaWindow_Close";

	/// <summary>
	/// Set while the close animation runs.
	/// </summary>
	private bool isOpen = false;



	// =================
	// Event Receiver
	// =================
	public void OnClick() {
		StartCoroutine(CoHidePopup());
	}


	// ================
	// Public Methods
	// ================
	public IEnumerator OpenPopup(GachaPage_ResultModel.GachaChar charInfo) {
		lblMaxLvUp.gameObject.SetActive(false);
		objKiseki.SetActive(false);

		if (charInfo.IsBreak) {
			// キャラクターが限界突破してるなら

			lblMaxLvUp.gameObject.SetActive(true);
			// IsBreak is checked first, so a character that is both broken and maxed gets only the
			// max-level text. The new level is wrapped in color markup.
			lblMaxLvUp.text = string.Format("{0}の最大LVが[ffde00]{1}[-]に上がりました！", charInfo.MChar.Name, charInfo.AfterMaxLv);
		} else if (charInfo.IsMax) {
			objKiseki.SetActive(true);

			UISprite iconKiseki = objKiseki.transform.Find("IconKiseki").GetComponent<UISprite>();
			// The sprite name is 400 followed by the rarity, so rarity 5 gives 4005.
			iconKiseki.spriteName = string.Format("400{0}", charInfo.MChar.Rarity);

			UILabel lblKisekiCount = objKiseki.transform.Find("LabelKisekiCount").GetComponent<UILabel>();
			lblKisekiCount.text = string.Format("修練の輝石★{0} x 1", charInfo.MChar.Rarity);

			lblGaugeGachaBoost.text = string.Format("※{0}は限界突破の上限に達している為、いつもより多く進航します。", charInfo.MChar.Name);
		}

		// ガチャイベントゲージに関するラベルのアクティベート
		SetActiveGaugeGachaLabel(charInfo);

		table.repositionNow = true;
		// The popup is made active only after the end-of-frame wait that follows the reposition
		// request.
		yield return new WaitForEndOfFrame();

		this.gameObject.SetActive(true);
	}


	// ================
	// Private Methods
	// ================
	private IEnumerator CoHidePopup() {
		// Clicks that arrive while the close animation is running return at once, so it is not
		// restarted.
		if (isOpen) {
			yield break;
		}

		isOpen = true;
		
		Animation anim = transform.Find("PopupWindow").GetComponent<Animation>();
		anim.Play(CLOSE_ANIM_NAME);
		while (anim.isPlaying) {
			yield return null;
		}

		this.gameObject.SetActive(false);

		isOpen = false;
	}

	private void SetActiveGaugeGachaLabel(GachaPage_ResultModel.GachaChar charInfo) {
		// Both gauge labels show only when TreasurePoint is above zero and the result is on the
		// treasure route. In that case the boost label stays on only for IsMax.
		bool _isActive = (charInfo.TreasurePoint > 0) && GachaManager.Instance.GachaResult.GachaResultModel.IsTreasureRoute;
		lblGaugeGachaAlert.gameObject.SetActive(_isActive);
		lblGaugeGachaBoost.gameObject.SetActive(_isActive);

		if (!_isActive) {
			return;
		}

		if (charInfo.IsMax) {
			lblGaugeGachaBoost.gameObject.SetActive(true);
		} else {
			lblGaugeGachaBoost.gameObject.SetActive(false);
		}
	}
}
