/*
 * Shows total attack, HP and cost for the selected guild battle party. setParam copies them from
 * GuildBattlePartyUI's selected party, taking the user's cost limit as maximum, and disp writes
 * them out, e.g. "45/60" for cost.
 */
using UnityEngine;
/// <summary>
/// パーティ画面ステータスビュクラス
/// </summary>
public class PartyGvGStatusView : MonoBehaviour
{
    public UILabel m_labelAtk;
    public UILabel m_labelHp;
    public UILabel m_labelCost;
    
    private int m_atk;
    private int m_hp;
    private int m_cost;
    private int m_costMax;

    void Start()
    {
    }
    void Update()
    {
    }
    public void disp()
    {
        m_labelAtk.text = string.Empty + m_atk;
        m_labelHp.text = string.Empty + m_hp;
        m_labelCost.text = string.Empty + m_cost + "/" + m_costMax;
    }
    public void setParam()
    {
        GuildBattlePartyPartyInfo data = GuildBattlePartyUI.Instance.SelectedPartyInfo;
        m_atk = data.TotalAttack;
        m_hp = data.TotalHp;
        m_cost = data.TotalCost;
        m_costMax = BaseSingleton<UserDataManager>.Instance.User.Cost;
    }
}
