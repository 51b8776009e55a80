/*
 * Shows one guild battle party card: either the leader's icon and element back with the party's
 * totals and rank icons, or an empty card.
 */
using UnityEngine;
/// <summary>
/// パーティ画面キャラビュクラス
/// </summary>
public class PartyGvGUnitView : MonoBehaviour
{
    public  GameObject m_objChara;
    public  GameObject m_objEmpty;
    public  UITexture m_texChara;
    public UISprite chara_back_sp;
    public UISprite m_sprIconAtRank;
    public UISprite m_sprIconHpRank;
    public  UILabel m_labelATK;
    public  UILabel m_labelCOST;
    public  UILabel m_labelHP;
    public int partyId;
    void Start()
    {
    }
    void Update()
    {
    }
    public void SetParam(GuildBattlePartyPartyInfo party)
    {
        m_objChara.SetActive(true);
        m_objEmpty.SetActive(false);
        // The leader is used without a null check, so callers pass only parties whose
        // GetLeaderChar returns a character, as PartyGvGUnitViewBase does.
        TUserChar data = party.GetLeaderChar();
        m_texChara.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.
            LoadImage(AssetBundlePath.CharacterTextureType.Icon, data.CharId);
        m_labelATK.text = string.Empty + party.TotalAttack;
        m_labelCOST.text = string.Empty + party.TotalCost;
        m_labelHP.text = string.Empty + party.TotalHp;
        m_sprIconHpRank.enabled = true;
        m_sprIconHpRank.spriteName = party.HpRankSpriteName;
        m_sprIconAtRank.enabled = true;
        m_sprIconAtRank.spriteName = party.AttackRankSpriteName;
        chara_back_sp.enabled = true;
        chara_back_sp.spriteName = "chara_back_" + data.ElementInitial;
        partyId = party.PartyId;
    }
    /// <summary>
    /// Only the two views and labels change; rank sprites, back sprite, texture and partyId keep
    /// their previous values while hidden.
    /// </summary>
    public void SetEmpty()
    {
        m_objChara.SetActive(false);
        this.m_objEmpty.SetActive(true);
        m_labelATK.text = string.Empty;
        m_labelCOST.text = string.Empty;
        m_labelHP.text = string.Empty;
    }
}
