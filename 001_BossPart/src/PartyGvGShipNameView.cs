/*
 * Shows the name, level, rank icons, correction percentages and image of the guild battle party
 * currently selected in GuildBattlePartyUI.
 */
using UnityEngine;

public class PartyGvGShipNameView : MonoBehaviour
{
    public UILabel m_labelName;
    public UILabel m_labelLv;
    public UISprite attackRankSprite;
    public UISprite hpRankSprite;
    public string m_name;
    public int m_lv;
    public int m_lvMax;
    public UILabel attackCorrection;
    public UILabel hpCorrection;
    public UITexture shipTexture;

    void Start()
    {
    }
    void Update()
    {
    }
    public void disp()
    {
        m_labelName.text = m_name;
        m_labelLv.text = string.Empty + m_lv + "/" + m_lvMax;
    }
    /// <summary>
    /// Name and levels go into fields, but only sprites, corrections and texture are written at
    /// once; call disp afterwards to put name and level on the labels.
    /// </summary>
    public void setParam()
    {
        GuildBattlePartyPartyInfo shipInfo = GuildBattlePartyUI.Instance.SelectedPartyInfo;
        m_name = shipInfo.ShipData.Name;
        m_lv = shipInfo.ShipData.Lv;
        m_lvMax = shipInfo.ShipData.MaxLv;
        hpRankSprite.enabled = true;
        hpRankSprite.spriteName = shipInfo.HpRankSpriteName;
        attackRankSprite.enabled = true;
        attackRankSprite.spriteName = shipInfo.AttackRankSpriteName;
        // The correction labels and ship texture are optional, so each is written only when
        // assigned; a correction shows as e.g. "+10%".
        if (attackCorrection != null)
        {
            attackCorrection.text = "+" + shipInfo.ShipData.AttackCorrection + "%";
        }
        if (hpCorrection != null)
        {
            hpCorrection.text = "+" + shipInfo.ShipData.HpCorrection + "%";
        }
        if (shipTexture != null)
        {
            shipTexture.mainTexture = ResourceLoader.Load<Texture2D>
                (AssetBundlePath.GetShipTexturePath(shipInfo.ShipId), true, false);
        }
    }
}
