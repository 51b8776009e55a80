/*
 * Fills one crew button with a character's attack, HP, level, name, quest skill, rank, element and
 * icon, and clears it back to an empty slot. SetCrewParam keeps the character so the TUserChar
 * property returns it until UnsetCrew sets it to null.
 */
using UnityEngine;

public class ButtonCrewView : MonoBehaviour
{

	public UILabel m_labelATK;
	public UILabel m_labelHP;
	public UILabel m_labelLv;
	public UILabel m_labelName;
	public UILabel m_labelSName;
	public UISprite m_sprRankIcon;
	public UISprite m_sprTypeIcon;
    public UISprite m_sprCharBack;
    public UITexture m_texChara;
	private TUserChar m_crew;

    public TUserChar TUserChar
    {
        get { return m_crew; }
    }


    public void SetCrewParam(TUserChar data)
	{
		m_crew = data;
		m_labelATK.text = string.Empty + data.Attack;
		m_labelHP.text = string.Empty + data.Hp;
		// Level shows current level, cap and bonus, e.g. Lv 12, NowMaxLv 40, Plus 3 gives
		// "12/40(+3)".
		m_labelLv.text = string.Empty + data.Lv + "/" + data.NowMaxLv + "(+" + data.Plus + ")";
		m_labelName.text = data.Name;
	    // Any failure reading the quest skill name, such as a missing skill, is rethrown as a
	    // FormatException naming the character; the fields set above keep their new values.
	    try {
            m_labelSName.text = data.QuestSkill.Name;
	    } catch {
            throw new System.FormatException("[ff3333]ミッションスキルを設定してください = " + data.Name+ "[-]");
	    }
		m_sprRankIcon.enabled = true;
		// The rank sprite name appends the rarity, e.g. Rarity 3 gives "chara_rank03".
		m_sprRankIcon.spriteName = "chara_rank0" + m_crew.Rarity;
		m_sprTypeIcon.enabled = true;
        m_sprTypeIcon.spriteName = "type_icon_" + m_crew.ElementInitial;
        
        m_sprCharBack.spriteName = "chara_back_" + m_crew.ElementInitial;
	
        m_texChara.enabled = true;
        m_texChara.mainTexture = null;
        m_texChara.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.LoadImage(
            AssetBundlePath.CharacterTextureType.Icon, m_crew.CharId);
	}

	public void UnsetCrew()
	{
		m_crew = null;
		m_labelATK.text = string.Empty;
		m_labelHP.text = string.Empty;
		m_labelLv.text = string.Empty;
		m_labelName.text = string.Empty;
		m_labelSName.text = string.Empty;
		m_sprRankIcon.enabled = false;
		m_sprTypeIcon.enabled = false;
        m_texChara.enabled = false;
        // The back sprite stays enabled and switches to the empty frame, while the rank, type and
        // icon are hidden.
        m_sprCharBack.spriteName ="empty00";
	}
}
