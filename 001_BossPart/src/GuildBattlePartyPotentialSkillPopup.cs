/*
 * Lists a party's potential skills in a scrollable popup and reuses row objects between openings.
 * Open first hides every pooled row and the prefab template, and shows the no-skill label only
 * when the list is empty. It then instantiates rows only where the list is longer than the pool
 * and fills rows in list order. Finally it asks the table to reposition and resets the scroll view
 * at end of frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 艦隊潜在能力ポップアップ.
/// </summary>
public class GuildBattlePartyPotentialSkillPopup : ConfirmPopupBase 
{
	[SerializeField]
	private GuildBattlePartyPotentialInfoObject potentialSkillPrefab;	// 潜在技PREFAB
	[SerializeField]
	private UIScrollView scrollView;									// スクロールView
	[SerializeField]
	private UITable table;												// TABLE
	[SerializeField]
	private UILabel nonSkillLabel;										// 潜在技なし文言

	// 潜在技一覧.
	private List<GuildBattlePartyPotentialInfoObject> skillObjectList = new List<GuildBattlePartyPotentialInfoObject>();

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="skillList">Party.</param>
	public void Open(List<GuildBattlePartyPotentialInfo> skillList)
	{
		base.Open (null);

		// 文言を打ち消しておく.
		for (int i = 0; i < skillObjectList.Count; i++)
		{
			skillObjectList [i].gameObject.SetActive (false);
		}
		// The template itself is hidden so it never shows as a list entry; clones made from it are
		// activated one by one below.
		potentialSkillPrefab.gameObject.SetActive (false);

		// 潜在技なし文言.
		nonSkillLabel.gameObject.SetActive( skillList.Count <= 0 );

		// 潜在技リスト.
		for (int i = 0; i < skillList.Count; i++) 
		{
			// 作成.
			if (skillObjectList.Count <= i) 
			{	
				// A new row is created only when index i has no pooled row yet, and it is parented
				// under the table with unit scale and zero offset.
				var skillObject = Instantiate (potentialSkillPrefab) as GuildBattlePartyPotentialInfoObject;
				skillObject.name = "_skill" + i.ToString ("00");
				skillObject.transform.SetParent (table.transform);
				skillObject.transform.localScale = Vector3.one;
				skillObject.transform.localPosition = Vector3.zero;

				// 文言追加.
				skillObjectList.Add (skillObject);
			}

			// データを設定する
			skillObjectList [i].gameObject.SetActive (true);
			skillObjectList [i].SetData (skillList[i]);
		}

		// 位置を再設定する
		table.repositionNow = true;

		// 次フレームで呼ぶ.
		CoroutineManager.WaitEndOfFrame(
			delegate
			{
				// Runs at end of frame, after this frame's layout, so the scroll view is reset
				// against the repositioned rows.
				scrollView.ResetPosition();
			});
	}
}
