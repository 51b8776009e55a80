/*
 * Shows totals for an automatically formed party in a confirm popup. Open registers the OK and
 * cancel callbacks through the base class. It reads total attack, HP and cost as ints from the
 * data dictionary and writes them to labels. It picks rank sprites for attack and HP through
 * GuildBattlePartyUI.NumToSpriteName, then activates the popup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 自動編成ポップアップ.
/// </summary>
public class GuildBattlePartyAutoPartyConfirmPopup :ConfirmPopupBase {

	[SerializeField]
	private UILabel atkLabel;					// 総攻
	[SerializeField]
	private UILabel hpLabel;					// 総防
	[SerializeField]
	private UILabel costLabel;					// 消費コスト

	[SerializeField]
	private UISprite hpRankSprite;				// HPランク
	[SerializeField]
	private UISprite atkRankSprite;				// 火力ランク

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Open(Dictionary<string, object> data, System.Action onOkButton, System.Action onCancelButton = null)
	{
		base.Open(onOkButton, onCancelButton);

		int total_attack = data.GetObject<int>("total_attack");
		int total_hp = data.GetObject<int>("total_hp");
		// Cost is shown only as a number and gets no rank sprite, unlike attack and HP.
		int total_cost = data.GetObject<int>("total_cost");

		atkLabel.text = total_attack.ToString();
		atkRankSprite.spriteName = GuildBattlePartyUI.NumToSpriteName(total_attack);

		hpLabel.text = total_hp.ToString();
		hpRankSprite.spriteName = GuildBattlePartyUI.NumToSpriteName(total_hp);

		costLabel.text = total_cost.ToString();

		this.gameObject.SetActive(true);
	}
}
