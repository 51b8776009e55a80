/*
 * Handles a tap on a party entry in the sortie party list, in one of two ways. Normally it copies
 * that party's stats, portraits and ids into the SallyInformation confirmation popup and opens it
 * with the window_open animation. When the canStartOff object is showing, it opens one of three
 * alert popups instead, chosen by mission id. The popup later reads the copied ids and party data
 * when the player confirms the sortie.
 */
using UnityEngine;

public class PartyFormationButton : MonoBehaviour
{
	public UILabel hp_Label;
	public UILabel atk_Red_Label;
	public UILabel atk_Green_Label;
	public UILabel atk_Blue_Label;
	public UILabel unit_NumLabel;
    public UILabel ship_NameLabel;
    public UILabel Lv_Label;
    public string party_id;
	public string space_id;
	public string mission_id;
	public string stage_id;
	public string storyID;
    public string userBossID;

    public UITexture[]  chara_Image = new UITexture[5];	
	public UISprite[]   chara_Bg_Sprite = new UISprite[5];
	public string[]     chara_Lv_String = new string[5];
	public string[]     chara_ID_String = new string[5];
	public UITexture    ship_Image;

	public int unitNum;
	public GameObject unit_Impossible;

	public GameObject popupObject;
	public GameObject popupWindowObject;
	public GameObject canStartOff;
	public GameObject popupAlert;
    public GameObject popupAlert2;
    public GameObject popupAlert3;

    public PartyListModel.PartyData partyData;
	public BaseSceneManager basesceneManager;
	public int TroopNum { get; private set; }

	// パーティデータ選択ボタン
	public void OnClickPartyButton(GameObject obj)
	{
		SoundManager.PlaySelectSound();

		// The confirmation popup is filled and opened only while canStartOff is hidden; while it
		// is active, only an alert is shown.
		if(!canStartOff.activeSelf)
		{
			// Labels and the story id come from obj's component, while party data and the other
			// ids come from this instance.
			PartyFormationButton soc = obj.GetComponent<PartyFormationButton>();
			SallyInformation Sallyinfo = popupObject.GetComponent<SallyInformation>();

			Sallyinfo.atk_Blue_Label.text = soc.atk_Blue_Label.text;
			Sallyinfo.atk_Green_Label.text = soc.atk_Green_Label.text;
			Sallyinfo.atk_Red_Label.text = soc.atk_Red_Label.text;
			Sallyinfo.unit_Num_Label.text = "部隊" + soc.unitNum.ToString();
			Sallyinfo.hp_Label.text = soc.hp_Label.text;
			Sallyinfo.ship_NameLabel.text = soc.ship_NameLabel.text;
			Sallyinfo.partyData = this.partyData;
			Sallyinfo.party_id = this.party_id;
			Sallyinfo.space_id = this.space_id;
			Sallyinfo.mission_id = this.mission_id;
			Sallyinfo.stage_id = this.stage_id;
			Sallyinfo.story_id = soc.storyID;
            Sallyinfo.user_boss_id = userBossID;

            // The loop runs over soc.chara_Image.Length and uses the same index for the other slot
            // arrays on both sides, so each of them needs at least that many entries (five by
            // default). A slot whose id is "empty" still gets its texture copied, but its
            // background sprite is hidden.
            for(int i=0;i<soc.chara_Image.Length;i++)
			{
				if(soc.chara_ID_String[i] == "empty")
				{ 
					Sallyinfo.chara_Image[i].mainTexture = soc.chara_Image[i].mainTexture;
					Sallyinfo.chara_Bg_Sprite[i].gameObject.SetActive(false);
				}
				else
				{
					Sallyinfo.chara_Image[i].mainTexture = soc.chara_Image[i].mainTexture;
					Sallyinfo.chara_Bg_Sprite[i].color = soc.chara_Bg_Sprite[i].color;                
                    Sallyinfo.chara_Bg_Sprite[i].gameObject.SetActive(true);
                }
				Sallyinfo.chara_Lv_Label[i].text = soc.chara_Lv_String[i];                
            }

			soc.popupObject.SetActive(true);
			soc.popupWindowObject.SetActive(true);
			soc.popupWindowObject.GetComponent<Animation>().Play("window_open");
		}
		else
		{
			Debug.Log("canStartOff.activeSelf == true");
            popupObject.SetActive(true);
            // Missions "2010" and "2014" each have their own alert; every other mission falls back
            // to popupAlert3.
            if (mission_id == "2010")
            {
                popupAlert.SetActive(true);
                popupAlert.GetComponent<Animation>().Play("window_open");
            }
            else if (mission_id == "2014")
            {
                popupAlert2.SetActive(true);
                popupAlert2.GetComponent<Animation>().Play("window_open");
            }
            else
            {
                popupAlert3.SetActive(true);
                popupAlert3.GetComponent<Animation>().Play("window_open");
            }
            

		}
	}
}
