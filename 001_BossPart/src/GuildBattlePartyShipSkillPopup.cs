/*
 * Lists a party's ship special abilities in a scrollable popup and reuses row objects between
 * openings. Open hides every pooled row and the prefab template, and shows the no-ability label
 * only when the list is empty. It creates rows only where the list outgrows the pool and fills
 * them in order. Only then does it open with no callbacks, activate the popup, reposition the
 * table and reset the scroll view at end of frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 搭載艦艇特殊能力の表示.
/// </summary>
public class GuildBattlePartyShipSkillPopup : ConfirmPopupBase
{
	[SerializeField]
	private UIScrollView scrollView;							// スクロールView
	[SerializeField]
	private UITable table;										// TABLE
	[SerializeField]
	private GuildBattlePartyShipSkillInfo partsSkillPrefab;		// PREFAB
	[SerializeField]
	private UILabel nonSkillLabel;								// 特殊能力なし文言

	/// <summary>
	/// Pool of ability rows that only grows; entries past the current list length stay hidden.
	/// </summary>
	private List<GuildBattlePartyShipSkillInfo> partsSkillObjectList = new List<GuildBattlePartyShipSkillInfo>();

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="skillInfo">Skill info.</param>
	public void Open( List<GuildBattlePartyPassiveSkillInfo> skillInfo )
	{
		// 文言を打ち消しておく.
		for (int i = 0; i < partsSkillObjectList.Count; i++)
		{
			partsSkillObjectList [i].gameObject.SetActive (false);
		}
		// The template is hidden so it never appears as a row; its clones are activated
		// individually below.
		partsSkillPrefab.gameObject.SetActive (false);

		// 特殊能力なし文言.
		nonSkillLabel.gameObject.SetActive( skillInfo.Count <= 0 );

		// 特殊能力リスト.
		for (int i = 0; i < skillInfo.Count; i++) 
		{
			// 作成.
			if (partsSkillObjectList.Count <= i) 
			{	
				// A row is instantiated only when index i has no pooled row yet, and it is
				// parented under the table with zero offset and unit scale.
				var obj = Instantiate (partsSkillPrefab) as GuildBattlePartyShipSkillInfo;
				obj.transform.SetParent (table.transform);
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				// 文言追加.
				partsSkillObjectList.Add (obj);
			}

			// データを設定する
			partsSkillObjectList [i].gameObject.SetActive (true);
			partsSkillObjectList [i].SetData( skillInfo[i] );
		}

		// Opens with no OK or cancel callback, and only after every row has its data.
		base.Open (null, null);
		gameObject.SetActive (true);

		// 位置を再設定する
		table.repositionNow = true;

		// 次フレームで呼ぶ.
		CoroutineManager.WaitEndOfFrame(
			delegate
			{
				// Deferred to end of frame so the reset works on the layout the table produces
				// after repositionNow.
				scrollView.ResetPosition();
			});
	}
}
