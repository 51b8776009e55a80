/*
 * Runs a two-stage AP recovery popup: a selection window offering the AP item or crystals,
 * followed by a confirmation window that previews the result. Open stores the counts and callbacks
 * and shows the selection window. A use button with zero owned jumps to a shop web view; otherwise
 * it fills the preview and swaps the windows by animation. OnRecoveryButton sends the request with
 * the stored query string, passes the reported AP, max AP and resource code to onRecovery, and
 * closes the confirmation window. actionFlag blocks repeat requests until that close animation
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApRecoveryWindow : MonoBehaviour
{
    private static readonly string LABEL_GO_SHOP = "ショップへ行く";
    private static readonly string LABEL_USE_ITEM = "使用する";
    /// <summary>
    /// AP ceiling used for labels, the gauge and the optional cap; the server's max AP only reaches
    /// onRecovery and MissionWork.
    /// </summary>
    private const int MAX_AP = 100;

	private const int AP_ITEM_UP_VALUE = 50;

	private const int CRYSTAL_UP_VALUE = 100;

	public const float GAUGE_LENGTH = 270f;

    [SerializeField]
    private GameObject itemSelectWindow;

    [SerializeField]
    private GameObject itemUseWindow;

    [SerializeField]
    private UILabel apLabel;

    [SerializeField]
    private UILabel apAfterLabel;

    [SerializeField]
    private UILabel apItemCountLabel;

    [SerializeField]
    private UILabel crystalCountLabel;

    [SerializeField]
    private UILabel afterItemCountLabel;

    [SerializeField]
    private UILabel apItemUseButtonLabel;

    [SerializeField]
    private UILabel ctystalUseButtonLabel;

    [SerializeField]
    private UISprite apGaugeSprite;

    [SerializeField]
    private UISprite apAfterGaugeSprite;

    [SerializeField]
    private UISprite useItemIconSprite;

    private Action onCancel;

    private Action<int, int, int> onRecovery;

	/// <summary>
	/// Resource code handed to onRecovery: 1 for the AP item, 2 for crystals, and -1 until a use
	/// button picks one.
	/// </summary>
	private int itemOrCrystal = -1;

	/// <summary>
	/// Set while a recovery request is in progress and cleared only at the end of
	/// ItemUseWindowAnimationEnd.
	/// </summary>
	private bool actionFlag;

	/// <summary>
	/// Query string appended to the recovery request, chosen by the use buttons.
	/// </summary>
	private string urlPlusItemOrCrystal;

	private int currentAp;

	private int afterAp;

	private int apItemCount;

	private int crystalCount;

	/// <summary>
	/// Plays a clip on the selection window, waits until it stops, then hides that window and sets
	/// the popup root active to flg, so false closes the whole popup and true keeps it open.
	/// </summary>
	private IEnumerator AnimationEnd(string animename, bool flg = false)
	{
		itemSelectWindow.GetComponent<Animation>().Play(animename);
		while (itemSelectWindow.GetComponent<Animation>().isPlaying)
		{
			yield return 1;
		}
		itemSelectWindow.SetActive(false);
		base.gameObject.SetActive(flg);
	}

	/// <summary>
	/// Plays a clip on the confirmation window and waits for it, reopens the selection window only
	/// when popupFlg is true, then hides the confirmation window and releases actionFlag.
	/// </summary>
	private IEnumerator ItemUseWindowAnimationEnd(string animename, bool popupFlg = true)
	{
		itemUseWindow.GetComponent<Animation>().Play(animename);
		while (itemUseWindow.GetComponent<Animation>().isPlaying)
		{
			yield return 1;
		}
		if (popupFlg)
		{
			itemSelectWindow.SetActive(true);
			itemSelectWindow.GetComponent<Animation>().Play("window_open");
		}
		itemUseWindow.SetActive(false);
		actionFlag = false;
	}

	public void OnCancelButton()
	{
		// Cancelling in the confirmation window returns to the selection window; cancelling in the
		// selection window notifies onCancel and closes the whole popup.
		if (itemUseWindow.activeSelf)
		{
			SoundManager.PlayCancelSound();
			StartCoroutine(ItemUseWindowAnimationEnd("window_close"));
		}
		else
		{
			SoundManager.PlayCancelSound();
			if (onCancel != null)
			{
				onCancel();
			}
			StartCoroutine(AnimationEnd("window_close"));
		}
	}

	public void OnApItemUseButton()
	{
		SoundManager.PlaySelectSound();
		// With no items owned, the button leads to the shop page instead of a preview.
		if (apItemCount == 0)
		{
			MoveShopScene(EnvironmentConfig.ShopPageURL);
			return;
		}
		int newAp = currentAp + AP_ITEM_UP_VALUE;
		// The cap to MAX_AP applies only when MissionWork.IsMaxApCheck is set; otherwise newAp can
		// exceed it, e.g. 80 + 50 = 130.
		if (BaseSingleton<MissionWork>.Instance.IsMaxApCheck && newAp > MAX_AP)
		{
			newAp = MAX_AP;
		}
		// The gauge is clamped to full even when the label shows more: 130 fills 1.0, and 60 fills
		// 0.6.
		apAfterGaugeSprite.fillAmount = (float)((newAp <= MAX_AP) ? newAp : MAX_AP) / 100f;
		apAfterLabel.text = "[ffea37]" + newAp + "[-]/" + MAX_AP;
		afterItemCountLabel.text = apItemCount + " → [ff5858]" + (apItemCount - 1);
		urlPlusItemOrCrystal = "?use=item";
		useItemIconSprite.spriteName = "1002";
		afterAp = newAp;
		// Code 1 tells onRecovery that the AP item was used.
		itemOrCrystal = 1;
		StartCoroutine(OpenItemUseWindow());
	}

	public void OnRecoveryButton()
	{
		if (actionFlag)
		{
			return;
		}
		actionFlag = true;
		SoundManager.PlaySelectSound();
        // The reply can override the locally previewed AP and the max AP.
        BaseSingleton<GameApiManager>.Instance.GetMissionRecover(urlPlusItemOrCrystal, delegate(object result)
        {
            JsonWrapper response = (JsonWrapper)result;

            // These locally computed values are used when the reply has no dictionary or omits
            // nowAp or maxAp.
            var serverAp = this.afterAp;
            var serverMaxAp = MAX_AP;

            Dictionary<string, object> dic = response.Dic;
            if (dic != null)
            {
                if (dic.ContainsKey("nowAp"))
                {
                    serverAp = DictionaryExtension.GetObject<int>(dic, "nowAp", false);
                }
                if (dic.ContainsKey("maxAp"))
                {
                    // A reported maxAp is also stored on MissionWork as MaxApNowCnt.
                    BaseSingleton<MissionWork>.Instance.MaxApNowCnt = DictionaryExtension.GetObject<int>(dic, "maxAp", false);
                    serverMaxAp = DictionaryExtension.GetObject<int>(dic, "maxAp", false);
                }
                if (onRecovery != null)
                {
                    onRecovery(serverAp, serverMaxAp, this.itemOrCrystal);
                }
            }
            else
            {
                if (onRecovery != null)
                {
                    onRecovery(serverAp, serverMaxAp, this.itemOrCrystal);
                }
            }

            // Closes only the confirmation window without reopening the selection window, which
            // releases actionFlag.
            this.StartCoroutine(this.ItemUseWindowAnimationEnd("window_close", false));
        }, delegate(string error)
        {
        });
	}

	private IEnumerator OpenItemUseWindow()
	{
		itemUseWindow.SetActive(true);
		itemUseWindow.GetComponent<Animation>().Play("window_open");
		// Opens the confirmation window while the selection window plays its close clip; true
		// keeps the popup root active once that window is hidden.
		yield return StartCoroutine(AnimationEnd("window_close", true));
	}

	public void OnCrystalUseButton()
	{
		SoundManager.PlaySelectSound();
		if (crystalCount == 0)
		{
			MoveShopScene(EnvironmentConfig.CrystalPageURL);
			return;
		}
		int newAp = currentAp + CRYSTAL_UP_VALUE;
		if (BaseSingleton<MissionWork>.Instance.IsMaxApCheck && newAp > MAX_AP)
		{
			newAp = MAX_AP;
		}
		// The crystal preview always shows a full gauge, unlike the item path.
		apAfterGaugeSprite.fillAmount = 1f;
		apAfterLabel.text = "[ffc83c]" + newAp + "[-]/" + MAX_AP;
		afterItemCountLabel.text = crystalCount + " → [ff5858]" + (crystalCount - 1);
		urlPlusItemOrCrystal = "?use=crystal";
		useItemIconSprite.spriteName = "14";
		// Code 2 marks crystal use for onRecovery.
		itemOrCrystal = 2;
		afterAp = newAp;
		StartCoroutine(OpenItemUseWindow());
	}

	public void MoveShopScene(string url)
	{
		// The extra parameter joins with & when the URL already has a query, and with ? otherwise.
		string separator = "?";
		if (url.IndexOf("?") >= 0)
		{
			separator = "&";
		}
		// Only the Mission and LimitMission scenes append mission_flg (1 or 3); from any other
		// scene simple_webview_url keeps its previous value and that address is opened.
		if (TFSceneManager.loadedLevelName == "Mission")
		{
			BaseSingleton<GameWork>.Instance.simple_webview_url = url + separator + "mission_flg=1";
		}
		else if (TFSceneManager.loadedLevelName == "LimitMission")
		{
			BaseSingleton<GameWork>.Instance.simple_webview_url = url + separator + "mission_flg=3";
		}
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, BaseSingleton<GameWork>.Instance.simple_webview_url, string.Empty, null);
	}

	public void Open(int currentAp, int apItemCount, int crystalCount, Action<int, int, int> onRecovery, Action onCancel)
	{
		this.currentAp = currentAp;
		this.apItemCount = apItemCount;
		this.crystalCount = crystalCount;
		this.onCancel = onCancel;
		this.onRecovery = onRecovery;
		apLabel.text = currentAp + "/" + MAX_AP;
		apItemCountLabel.text = apItemCount.ToString();
		crystalCountLabel.text = crystalCount.ToString();
		// The gauge reads MissionWork.ApNowCnt on a 100 scale rather than the currentAp argument.
		apGaugeSprite.fillAmount = BaseSingleton<MissionWork>.Instance.ApNowCnt / 100f;
		// Zero owned shows the shop caption, matching the use handlers' redirect at a count of
		// zero.
		if (apItemCount == 0)
		{
			apItemUseButtonLabel.text = LABEL_GO_SHOP;
		}
		else
		{
			apItemUseButtonLabel.text = LABEL_USE_ITEM;
		}
		if (crystalCount == 0)
		{
			ctystalUseButtonLabel.text = LABEL_GO_SHOP;
		}
		else
		{
			ctystalUseButtonLabel.text = LABEL_USE_ITEM;
		}
		// The root has to be active for the selection window's open animation to play; the
		// confirmation window starts hidden.
		base.gameObject.SetActive(true);
		itemUseWindow.SetActive(false);
		itemSelectWindow.SetActive(true);
		itemSelectWindow.GetComponent<Animation>().Play("window_open");
	}
}
