/*
 * Holds the player status shown on the menu and keeps its labels and gauges up to date. InitStatus
 * copies values from a MainMenuModel, finds any unassigned child widgets, and wires the exp gauge
 * so a window opens while it is pressed. SetPlayerStatus then writes the labels and sets the exp
 * fill target. Update does nothing until InitStatus has run; after that it regains one AP every
 * recoveryTime seconds up to 100 and animates the exp gauge toward its target.
 */
using UnityEngine;

public class MenuUserStatus : MonoBehaviour
{
    /// <summary>
    /// Displayed AP; Update raises it over time, capped at 100.
    /// </summary>
    public float userAp 		{ get; private set; }	
    public float userExp        { get; private set; }    
    /// <summary>
    /// Target fill of the exp gauge, from 0 to 1, that Update animates toward.
    /// </summary>
    public float renderExp      { get; private set; }    
    public float nextExp        { get; private set; }    
    public long userCrystal    	{ get; private set; }    
    public long userGp      	{ get; private set; }    
    public int userLv           { get; private set; }    
    public bool isUserMaxLv     { get; private set; }    
    public string userGuildname { get; private set; }    

    public string userName      { get; private set; }    

	public GameObject window_NextEXP;

	public UISprite gauge_ap;
	public UISprite gauge_exp;

	public UILabel label_crystal;
	public UILabel label_gp;
	public UILabel label_ap;

	public UILabel label_GuildName;
	public UILabel label_playerLv;
	public UILabel label_playerName;

	private float timeApCnt;
	private float recoveryTime = 180.0f; //１AP：３分
	/// <summary>
	/// Set at the end of InitStatus; Update returns early until then.
	/// </summary>
	private bool init;

	public void InitStatus (MainMenuModel menuData) {
		// Base fill for the exp gauge. SetPlayerStatus maps the real exp ratio onto the rest of
		// the bar, starting from this quarter.
		renderExp = 0.25f;

		//ステータス初期化
		userName 	= menuData.userName;
		userGuildname 	= menuData.GuildName;
		userLv 		= menuData.Lv;
		isUserMaxLv = menuData.isMaxLv == 1;
		userCrystal = menuData.Crystal;
		userGp 		= menuData.Gold;
		userAp 		= menuData.NowAP;
		userExp 	= menuData.NowExp;
		nextExp 	= menuData.NextExp;

		recoveryTime = 180.0f;
		if( window_NextEXP == null )window_NextEXP = this.transform.FindChild("Window_NextEXP").gameObject;
		if( gauge_ap == null )gauge_ap = this.transform.FindChild("Gauge_AP").GetComponent<UISprite>();
		// AP is counted out of 100, so 50 AP fills half the gauge.
		gauge_ap.fillAmount = userAp / 100.0f;
		if( gauge_exp == null )gauge_exp = this.transform.FindChild("Gauge_EXP").GetComponent<UISprite>();
		gauge_exp.fillAmount = renderExp;
		if( label_crystal == null )label_crystal = this.transform.FindChild("Label_Crystal").GetComponent<UILabel>();
		if( label_gp == null )label_gp = this.transform.FindChild("Label_GP").GetComponent<UILabel>();
		if( label_ap == null )label_ap = this.transform.FindChild("Label_AP").GetComponent<UILabel>();

		if( label_GuildName == null )label_GuildName= this.transform.FindChild("Label_GuildName").GetComponent<UILabel>();
		if( label_playerLv == null )label_playerLv= this.transform.FindChild("Label_PlayerLv").GetComponent<UILabel>();
		if( label_playerName == null )label_playerName= this.transform.FindChild("Label_PlayerName").GetComponent<UILabel>();

		// Gives the gauge a touch area the size of the sprite if it has none, so the press
		// messages below can fire.
		if (gauge_exp.GetComponent<BoxCollider>() == null) {
			gauge_exp.gameObject.AddComponent<BoxCollider> ().size = new Vector3 (gauge_exp.width, gauge_exp.height, 1);
		}

		// Press shows the next-exp window and release hides it, so the window stays open only
		// while the gauge is held.
		UIButtonMessage _buttonMessage =gauge_exp.gameObject.AddComponent<UIButtonMessage>();
		_buttonMessage.target = gameObject;
		_buttonMessage.trigger = UIButtonMessage.Trigger.OnPress;
		_buttonMessage.functionName = "OnClickExp";

		_buttonMessage =gauge_exp.gameObject.AddComponent<UIButtonMessage>();
		_buttonMessage.target = gameObject;
		_buttonMessage.trigger = UIButtonMessage.Trigger.OnRelease;
		_buttonMessage.functionName = "UnClickExp";

		init = true;
	}

	void Update()
	{			
		if(!init) return;
		// AP回復
		if(userAp < 100.0f && gauge_ap != null && label_ap != null)
		{
			timeApCnt += Time.deltaTime;

			// Every 180 seconds one AP is added and the counter restarts from zero. At 100 AP the
			// whole block is skipped.
			if(timeApCnt >= recoveryTime)
			{
				timeApCnt = 0;
				userAp ++;
				if(userAp >= 100.0f) userAp = 100.0f;
				gauge_ap.fillAmount = userAp / 100.0f;
				label_ap.text = string.Empty + (int)userAp + "/100";
			}
		}

		//バーの描画を進める
		if( gauge_exp != null && gauge_exp.fillAmount < renderExp ){
			gauge_exp.fillAmount += Time.deltaTime;
			if( gauge_exp.fillAmount >= renderExp ){
				gauge_exp.fillAmount = renderExp;
			}
		}
	}

	public void SetPlayerStatus() 
	{
        // Maps exp onto the part of the bar above the current renderExp: 150 of 300 after
        // InitStatus gives 0.5 × 0.75 + 0.25 = 0.625. Because it builds on the current value, a
        // second call without InitStatus starts from 0.625.
        renderExp = (userExp / nextExp) * (1F - renderExp) + renderExp;
		gauge_ap.fillAmount = userAp / 100.0f;
		label_ap.text = string.Empty + ColorDefine.SetApCol((int)userAp) + "/100";
		// Crystal shows at most 999999 and GP at most 99999999.
		SetMaxNumber(label_crystal, 999999L, userCrystal);
		SetMaxNumber(label_gp, 99999999L, userGp);


        if( userGuildname != null)    	label_GuildName.text = userGuildname;
		else                  	 		label_GuildName.text = "-";
		label_playerLv.text = userLv.ToString();

		// Max level is marked by a yellow level label.
		if(isUserMaxLv) label_playerLv.color = Color.yellow;

        if( userName != null)         label_playerName.text = userName;
        else                    label_playerName.text = "-";
	}

	public void OnClickExp()
	{
		window_NextEXP.SetActive(true);
		// Shows current over needed exp, for example 150/300.
		window_NextEXP.transform.FindChild("Label_Exp").GetComponent<UILabel>().text = string.Empty + userExp + "/" + nextExp;
	}

	public void UnClickExp()
	{
		window_NextEXP.SetActive(false);
	}

	private void SetMaxNumber(UILabel label, long maxNum, long nowNum)
	{
		// When the value exceeds the cap, the cap is shown in yellow instead; for example, 1000000
		// crystals display as 999999.
		long shownNum = nowNum;
		if (nowNum > maxNum)
		{
			shownNum = maxNum;
			label.color = Color.yellow;
		}
		label.text = string.Empty + shownNum;
	}
}
