/*
 * Drives an AP recovery popup whose steps advance through the inherited calls GoNext, Positive and
 * Negative. Enabling the popup clears the shop flag and calls GoNext on the next frame. SetSelect
 * caches the counts from UserDataManager and fills the selection view. In the IdleSelect state, a
 * click either picks item or crystal recovery or, when none is owned, marks a shop visit.
 * SetRecovery previews the result for the chosen type, Recovery sends the request and applies it
 * locally on success, and LastAction hides the window and opens the shop web view when a shop
 * visit was chosen.
 */
using System;
using System.Collections;
using UnityEngine;

public class APWindow : BaseFSMEvents
{
    /// <summary>
    /// Shop address handed to the web view scene when the player owns none of the clicked resource.
    /// </summary>
    private static readonly string ITEM_SHOP_URL = EnvironmentConfig.BaseURL + "/shop";

	[Serializable]
	public class ItemSelectWindow
	{
		public UILabel itemNumLabel;

		public UILabel crystalNumLabel;

		public UILabel itemButtonLabel;

		public UILabel crystalButtonLabel;

		public UILabel apLabel;

		public UISprite apBar;

	}

	[Serializable]
	public class RecoveryWindow
	{
		public UISprite iconSprite;

		public UILabel apLabel;

		public UILabel numLabel;

		public UISprite apBar;
	}

	public enum UseType
	{
		ITEM,
		CRYSTAL
	}

	public APWindow.ItemSelectWindow select;

	public APWindow.RecoveryWindow recovery;

	private int item;

	private int crystal;

	private int ap;

	private int maxAp;

	private int afterAp;

	/// <summary>
	/// Set by a click with nothing owned and read by LastAction to decide whether to leave for the
	/// shop once the window is hidden.
	/// </summary>
	private bool toShop;

    /// <summary>
    /// Chosen recovery kind; SetRecovery and Recovery both read it, and its lowercased name is the
    /// request argument.
    /// </summary>
    private APWindow.UseType type;

	private void OnEnable()
	{
		this.toShop = false;
		// Open yields once, so GoNext runs on the frame after enabling rather than inside
		// OnEnable.
		base.StartCoroutine(this.Open());
	}

	private IEnumerator Open()
	{
		yield return null;
		this.GoNext();
		yield break;
	}

	public void SetSelect()
	{
		// These cached values drive the labels, the click handlers and SetRecovery; the item count
		// comes from the UserItems entry keyed 1002.
		this.item = BaseSingleton<UserDataManager>.Instance.UserItems[1002].Count;
		this.crystal = BaseSingleton<UserDataManager>.Instance.User.Crystal;
		this.ap = BaseSingleton<UserDataManager>.Instance.Ap;
		this.maxAp = BaseSingleton<UserDataManager>.Instance.User.MaxAP;
		this.select.itemNumLabel.text = this.item.ToString();
		this.select.crystalNumLabel.text = this.crystal.ToString();
		// A count of zero or less shows the first caption, matching the click handlers' item < 1
		// test that routes to the shop.
		this.select.itemButtonLabel.text = ((this.item <= 0) ? "ショップに行く" : "使用する");
		this.select.crystalButtonLabel.text = ((this.crystal <= 0) ? "ショップに行く" : "使用する");
		this.select.apLabel.text = string.Format("{0},{1}", this.ap, this.maxAp);
		// Fill fraction of the bar, e.g. ap 30 with maxAp 100 gives 0.3.
		this.select.apBar.fillAmount = (float)this.ap / (float)this.maxAp;
	}

	public void OnClickItem()
	{
		// Clicks outside the IdleSelect state are ignored.
		if (!this.IsState("IdleSelect"))
		{
			return;
		}
		if (this.item < 1)
		{
			// With none owned, the shop address is stored for ToShop and the Negative branch is
			// taken; LastAction opens the shop later.
			BaseSingleton<GameWork>.Instance.simple_webview_url = APWindow.ITEM_SHOP_URL;
			this.toShop = true;
			this.Negative();
		}
		else
		{
			// The type is stored before Positive because SetRecovery and Recovery read it.
			this.type = APWindow.UseType.ITEM;
			this.Positive();
		}
	}

	public void OnClickCrystal()
	{
		if (!this.IsState("IdleSelect"))
		{
			return;
		}
		if (this.crystal < 1)
		{
			BaseSingleton<GameWork>.Instance.simple_webview_url = APWindow.ITEM_SHOP_URL;
			this.toShop = true;
			this.Negative();
		}
		else
		{
			this.type = APWindow.UseType.CRYSTAL;
			this.Positive();
		}
	}

	private void ToShop()
	{
        // Loads the simple web view scene with the URL that the click handler stored.
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, BaseSingleton<GameWork>.Instance.simple_webview_url, string.Empty, null);
	}

	private void SetRecovery()
	{
		int ownedCount = 0;
		string spriteName;
		if (this.type == APWindow.UseType.ITEM)
		{
			// An item adds 50, capped at maxAp: ap 80 with maxAp 100 gives 100, and ap 30 gives
			// 80.
			this.afterAp = Mathf.Min(this.ap + 50, this.maxAp);
			spriteName = "1002";
			ownedCount = this.item;
		}
		else
		{
			// A crystal always refills AP to maxAp.
			this.afterAp = this.maxAp;
			spriteName = "14";
			ownedCount = this.crystal;
		}
		this.recovery.iconSprite.spriteName = spriteName;
		this.recovery.apLabel.text = string.Format("[ffea37]{0}[-]/{1}", this.afterAp, this.maxAp);
		this.recovery.apBar.fillAmount = (float)this.afterAp / (float)this.maxAp;
		// Shows the owned count before and after spending one, e.g. 3 → 2.
		this.recovery.numLabel.text = string.Format("{0} → [ff5858]{1}", ownedCount, ownedCount - 1);
	}

	private void Recovery()
	{
		// The loading overlay stays on until one of the callbacks below turns it off.
		BaseSingleton<Loading>.Instance.SetActive(true);
        // The lowercased enum name gives the request value item or crystal.
        BaseSingleton<GameApiManager>.Instance.QuestRecover(this.type.ToString().ToLower(), delegate(object result)
        {
            long status = DictionaryExtension.GetObject<int>(DataSerializer.Deserialize(result), "status", false);
            // Only a status of 1 applies the previewed afterAp and spends one of the chosen
            // resource locally; any other status leaves local data unchanged.
            if (status == 1L)
            {
                BaseSingleton<UserDataManager>.Instance.Ap = this.afterAp;
                switch (this.type)
                {
                    case APWindow.UseType.ITEM:
                        BaseSingleton<UserDataManager>.Instance.UserItems[1002].Count--;
                        break;
                    case APWindow.UseType.CRYSTAL:
                        BaseSingleton<UserDataManager>.Instance.User.Crystal--;
                        break;
                }
            }
            // UpdateTime runs whatever the status was, and both of its callbacks hide the overlay
            // and call GoNext, so the flow advances on every outcome.
            BaseSingleton<UserDataManager>.Instance.UpdateTime(delegate(string res)
            {
                BaseSingleton<Loading>.Instance.SetActive(false);
                this.GoNext();
            }, delegate(string res)
            {
                BaseSingleton<Loading>.Instance.SetActive(false);
                this.GoNext();
            });
        }, delegate(string result)
        {
            // A failed request also hides the overlay and advances without touching local data.
            BaseSingleton<Loading>.Instance.SetActive(false);
            this.GoNext();
        });
	}

	private void LastAction()
	{
		// The window is hidden first; the scene change follows only when a click chose the shop.
		base.gameObject.SetActive(false);
		if (this.toShop)
		{
			this.ToShop();
		}
	}
}
