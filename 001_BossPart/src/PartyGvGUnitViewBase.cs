/*
 * Each time it is enabled, fills the five party cards from GuildBattlePartyUI's party info keyed 1
 * to 5, showing a card for parties with a leader and an empty card otherwise.
 */
using UnityEngine;

/// <summary>
/// パーティ画面キャラ表示クラス
/// </summary>
public class PartyGvGUnitViewBase:MonoBehaviour
{

    public GameObject m_objParent;
    public GameObject[] m_objUnitView = new GameObject[5];



    void OnEnable()
    {
        for (int i = 0; i < m_objUnitView.Length; ++i)//パーティ１～５のループ
        {
            int party_no = i+1;
            PartyGvGUnitView view = m_objUnitView[i].GetComponent<PartyGvGUnitView>();
            if (GuildBattlePartyUI.Instance.UserInfo.PartyInfo[party_no].GetLeaderChar() != null)
            {
                view.SetParam(GuildBattlePartyUI.Instance.UserInfo.PartyInfo[party_no]);
                // partyId is set to the party number in both branches, overriding the PartyId that
                // SetParam copied.
                view.partyId = party_no;
            }
            else
            {
                view.SetEmpty();
                view.partyId = party_no;
            }
        }
    }
}
