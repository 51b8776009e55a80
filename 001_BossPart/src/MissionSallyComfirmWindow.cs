using UnityEngine;

/// <summary>
/// The popup that confirms a sortie with a party: its unit number, total HP and attack per
/// element.
/// </summary>
public class MissionSallyComfirmWindow : ConfirmPopupBase
{
	public UILabel unit_Num_Label;
	public UILabel hp_Label;
	public UILabel atk_Red_Label;
	public UILabel atk_Green_Label;
	public UILabel atk_Blue_Label;

	public void SetPartyData(PartyListModel.PartyData partyData, int unitNum)
	{
		unit_Num_Label.text = "部隊" + unitNum;
		if (partyData == null)
		{
			return;
		}
		hp_Label.text = partyData.Total_Hp.ToString();
		atk_Red_Label.text = partyData.Attack_Flame.ToString();
		atk_Green_Label.text = partyData.Attack_Wind.ToString();
		atk_Blue_Label.text = partyData.Attack_Aqua.ToString();
	}
}
