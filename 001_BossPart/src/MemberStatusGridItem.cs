/*
 * Fills one row of a guild-versus-guild member status grid from a GvG.MemberStatus. Awake looks up
 * and caches the child widgets by path once, and SetMemberStatus then writes each field into its
 * label, gauge or icon. The TP widgets are optional and are written only for the own guild. Online
 * and sansen markers are hidden for the rival guild.
 */
using UnityEngine;

public class MemberStatusGridItem : MonoBehaviour
{
	private UITexture charIconTexture;

	private UILabel nameLabel;

	private UILabel hpLabel;

	private UISprite hpSprite;

	private UILabel tpLabel;

	private UISprite tpSprite;

	private UILabel atkLabel;

	private UILabel gpLabel;

	private UILabel killCountLabel;

	private UISprite onlineSprite;

	private UISprite sansenSprite;

	private void Awake()
	{
		charIconTexture = base.transform.FindChild("CharIcon").GetComponent<UITexture>();
		nameLabel = base.transform.FindChild("NameLabel").GetComponent<UILabel>();
		hpLabel = base.transform.FindChild("HP/HPLabel").GetComponent<UILabel>();
		hpSprite = base.transform.FindChild("HP/HPGauge").GetComponent<UISprite>();
		atkLabel = base.transform.FindChild("ATK/ATKLabel").GetComponent<UILabel>();
		gpLabel = base.transform.FindChild("GP/GPLabel").GetComponent<UILabel>();
		killCountLabel = base.transform.FindChild("KillCount/KillCountLabel").GetComponent<UILabel>();
		onlineSprite = base.transform.FindChild("Icon_OnLine").GetComponent<UISprite>();
		sansenSprite = base.transform.FindChild("Icon_Sansen").GetComponent<UISprite>();
		// When the TP child is absent, tpLabel and tpSprite stay null, and SetTP only touches them
		// for the own guild.
		if (base.transform.FindChild("TP") != null)
		{
			tpLabel = base.transform.FindChild("TP/TPLabel").GetComponent<UILabel>();
			tpSprite = base.transform.FindChild("TP/TPGauge").GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// Awake must have run first, because every setter writes to the widgets it caches.
	/// </summary>
	public void SetMemberStatus(GvG.GvGFieldStatus.GuildType guildType, GvG.MemberStatus memberStatus)
	{
		SetCharIcon(memberStatus.leaderID);
		SetName(memberStatus.userName);
		SetHP(memberStatus.hp, memberStatus.maxHP);
		SetTP(guildType, memberStatus.tp, memberStatus.maxTP);
		SetATK(memberStatus.offense, memberStatus.increaseOffense);
		SetGP(memberStatus.gp);
		SetKillCount(memberStatus.killNum);
		SetOnline(guildType, memberStatus.online, memberStatus.entry);
	}

	private void SetCharIcon(int charID)
	{
		Texture texture = ResourceLoader.Load<Texture>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, charID), true, false);
		// If the icon fails to load, the previously shown texture is left in place.
		if (texture != null)
		{
			charIconTexture.mainTexture = texture;
		}
	}

	private void SetName(string name)
	{
		nameLabel.text = name;
	}

	private void SetHP(long hp, long maxHP)
	{
		hpLabel.text = hp + " / " + maxHP;
		// The gauge fills to hp/maxHP, so 300 of 1200 gives 0.25. A maxHP of zero or less gives an
		// empty gauge instead of dividing by zero.
		hpSprite.fillAmount = ((maxHP > 0) ? ((float)hp / (float)maxHP) : 0f);
	}

	private void SetTP(GvG.GvGFieldStatus.GuildType guildType, long tp, long maxTP)
	{
		if (guildType == GvG.GvGFieldStatus.GuildType.Own)
		{
			tpLabel.text = tp + " / " + maxTP;
			tpSprite.fillAmount = ((maxTP > 0) ? ((float)tp / (float)maxTP) : 0f);
		}
	}

	private void SetATK(long atk, long bonusATK)
	{
		// Negative bonuses already carry a minus sign, so only zero or positive values need "+".
		// For example, 500 and 20 give "500(+20)", while 500 and -20 give "500(-20)".
		string sign = (bonusATK >= 0) ? "+" : string.Empty;
		atkLabel.text = atk + "(" + sign + bonusATK + ")";
	}

	private void SetGP(long gp)
	{
		gpLabel.text = gp.ToString();
	}

	private void SetKillCount(int killCount)
	{
		killCountLabel.text = killCount.ToString();
	}

	private void SetOnline(GvG.GvGFieldStatus.GuildType guildType, int online, int entry)
	{
		bool isActive = true;
		bool isActive2 = true;
		string spriteName = string.Empty;
		// A negative online value means there is no status to show, and rival rows hide both icons
		// as well.
		if (online < 0 || guildType == GvG.GvGFieldStatus.GuildType.Rival)
		{
			isActive = (isActive2 = false);
			spriteName = string.Empty;
		}
		else
		{
			isActive2 = online == 1;
			isActive = true;
			// When online is 1, the row shows icon_offline00 and the sansen mark. Otherwise an
			// entry of 1 gives icon_offline01, any other value gives icon_offline02, and the
			// sansen mark is hidden.
			int iconIndex = (online == 1) ? 0 : ((entry == 1) ? 1 : 2);
			spriteName = "icon_offline0" + iconIndex;
		}
		onlineSprite.gameObject.SetActive(isActive);
		onlineSprite.spriteName = spriteName;
		sansenSprite.gameObject.SetActive(isActive2);
	}
}
