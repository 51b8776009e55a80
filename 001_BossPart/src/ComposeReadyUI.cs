/*
 * Fills the compose confirmation panel with the character's element back, rank, name, cost, type
 * icon and icon, plus the given success rate, and keeps the character in m_crewInfo.
 */
using UnityEngine;

public class ComposeReadyUI : MonoBehaviour
{
    private TUserChar m_crewInfo;

    public UISprite m_sprCharaBack;
    public UITexture m_texChara;
    public UISprite m_sprIconRank;
    public UILabel m_labelName;
    public UILabel m_labelCost;
    public UILabel m_labelProbability;
	public UISprite m_sprIconElement;

	// Use this for initialization
	void Start ()
    {
	}

	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetCharaInfo(TUserChar data, float total)
    {
        m_crewInfo = data;

        m_sprCharaBack.spriteName = "chara_back3" + m_crewInfo.ElementInitial;


        m_sprIconRank.spriteName = "chara_rank0" + m_crewInfo.Rarity;
        m_labelName.text = data.Name;
        m_labelCost.text = string.Empty + data.Cost;

        // total is shown as a percentage after a cyan "成功率：" (success rate) caption, e.g. 75.5
        // ends in "75.5%".
        m_labelProbability.text = "[00FFFF]成功率：[-]" + total + "%";

        m_sprIconElement.spriteName = "type_icon_" + data.ElementInitial;

        m_texChara.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.
            LoadImage(AssetBundlePath.CharacterTextureType.Icon, m_crewInfo.CharId);
    }
}
