/*
 * Shows one guild's name and capital HP in the battle status header, as "hp / maxHP" text and a
 * fill gauge coloured blue for the player's own guild and red for the rival. Awake caches the
 * child widgets, so SetGuildStatus must be called only after the object has woken.
 */
using UnityEngine;

public class GuildStatusView : MonoBehaviour {

	private static readonly string OwnHPSprite = "gauge_blue";
	private static readonly string RivalHPSprite = "gauge_red";

	private UILabel nameLabel;
	private UILabel hpLabel;
	private UISprite hpSprite;

	void Awake () {
		this.nameLabel = this.transform.FindChild ("GuildNameLabel").GetComponent<UILabel>();
		this.hpLabel = this.transform.FindChild ("HP/HPLabel").GetComponent<UILabel>();
		this.hpSprite = this.transform.FindChild ("HP/HPGauge").GetComponent<UISprite>();
	}

	public void SetGuildStatus(GvG.GvGFieldStatus.GuildType guildType, string guildName, GvG.CapitalStatus capitalStatus) {
		this.SetGuildName (guildName);
		this.SetCapitalHP (guildType, capitalStatus.hp, capitalStatus.maxHP);
	}

	private void SetGuildName(string name) {
		this.nameLabel.text = name;
	}

	/// <summary>
	/// For example, hp 300 and maxHP 1200 show "300 / 1200" and a fill of 0.25. The floats are cast
	/// before dividing so the fraction is not truncated to zero.
	/// </summary>
	private void SetCapitalHP(GvG.GvGFieldStatus.GuildType guildType, long hp, long maxHP) {
		this.hpLabel.text = hp   + " / " + maxHP;
		// NOTE:最大HPが0以下の場合はゲージを0にする
		float amount = 0 < maxHP ? (float)hp / (float)maxHP : 0.0f;
		this.hpSprite.fillAmount = amount;

		// Every type other than Own gets the red rival gauge.
		if (guildType == GvG.GvGFieldStatus.GuildType.Own) {
			this.hpSprite.spriteName = OwnHPSprite;
		} else {
			this.hpSprite.spriteName = RivalHPSprite;
		}
	}

}
