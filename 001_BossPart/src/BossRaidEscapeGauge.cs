/*
 * Shows the raid escape gauge. On enable, it hides itself outside raid events; otherwise it fills
 * the gauge and shows the turn limit. SetEscapeTurn sets the target fill to turn/turnMax and
 * updates the digits, and Update drains the fill by 0.01 per frame down to that target, never
 * raising it.
 */
using UnityEngine;

public class BossRaidEscapeGauge : MonoBehaviour {
	
	private int turnMax;
	
	[SerializeField]
	private UISprite 		turnGauge;
	[SerializeField]
	private UISprite[] 		turnNumberSprite;
	[SerializeField]
	private UISprite[] 		turnNumberBackSprite;
	
	private float gaugeValue = 0.0f;
	
	// Use this for initialization
	void Start () {
	}
	
    // Update is called once per frame
    void Update()
    {
        if (gaugeValue < turnGauge.fillAmount)
        {
            turnGauge.fillAmount -= 0.01F;
            if (gaugeValue > turnGauge.fillAmount)
            {
                turnGauge.fillAmount = gaugeValue;
            }
        }
    }

	void OnEnable()
	{
		MissionInfo missionInfo = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
		if (!missionInfo.is_raid_event)
		{
			base.gameObject.SetActive(false);
			return;
		}
		
		SetEscapeTurnMax((int)missionInfo.turn_limit);
	}
	
	public void SetEscapeTurnMax(int turn)
	{
		gaugeValue = 1.0f;
		turnMax 	= turn;
		SetTurnNumber(turnMax);
	}
	
	public void SetEscapeTurn(int turn)
	{
		if(turn < 0)
		{
			return;
		}
		// For example, 3 turns left of 10 gives a target of 0.3.
		gaugeValue = (float)turn/(float)turnMax;
		SetTurnNumber(turn);
	}
	
	private void SetTurnNumber(int turn)
	{
		string numStr = string.Format("{0:D2}",turn);
		
		for(int i = 0; i < numStr.Length; i++)
		{
			// Digits are written right to left, so sprite 0 shows the ones digit. For 7, the
			// string is "07", so sprite 0 shows "num_chain_7" and sprite 1 shows "num_chain_0". A
			// three-digit turn needs a third sprite.
			turnNumberSprite[i].spriteName = "num_chain_" + numStr[numStr.Length-1 - i];
			turnNumberBackSprite[i].spriteName = "num_chain_" + numStr[numStr.Length-1 - i] + "_effect";
		}
	}
}
