/*
 * Runs the crew tutorial once per process through a static flag. The PlayMaker FSM on this object
 * calls the On* steps in turn: formation, party, character list, swap popup and back to the party.
 * Each step hides a mask and switches scenes with tutorial arguments. Update mirrors the FSM
 * string m_message into the window label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CrewTutorialController : MonoBehaviour {
	public GameObject m_objMaskTop;
	public GameObject m_objMaskFormation;
	public GameObject m_objMaskParty;
	public GameObject m_objMaskChara;
	public GameObject m_objMaskPopup;
	public GameObject m_objBasePopup;
	public GameObject m_objButtonTutorialFormation;
	public GameObject m_objButtonTutorialParty;
	public GameObject m_objButtonTutorialChara;

	private PlayMakerFSM main_fsm;
	public UILabel m_labelWindowMes;
    /// <summary>
    /// Static, so it is shared across instances; the first Start clears it and later instances
    /// deactivate themselves.
    /// </summary>
    public static bool m_swCrewTutorial = true;
	private TUserChar m_targetChar;
	private int m_targetShipId;



	// Use this for initialization
	void Start () {
        Debug.Log("start");
		if(m_swCrewTutorial){
			m_objMaskTop.SetActive(true);
			// main_fsm is assigned only in this branch, and Update reads it every frame.
			main_fsm = gameObject.GetComponent<PlayMakerFSM>();
		}else{
			gameObject.SetActive(false);
		}
        m_swCrewTutorial = false;
	}
	
	// Update is called once per frame
	void Update () {
		// The label is written only when its text differs from the FSM value.
		if(main_fsm.FsmVariables.GetFsmString("m_message").Value.CompareTo(m_labelWindowMes.text) != 0){
			m_labelWindowMes.text = main_fsm.FsmVariables.GetFsmString("m_message").Value;
		}
	}

	/// 部隊編成遷移のチュートリアルスクリプトを呼び出し ///
	void OnNextFormationScene()
	{
		m_objMaskTop.SetActive(false);
		CharManager.instance.PageMoveCategory = "Formation";
		CharManager.instance.ChangeScenes ("Formation");
	}

	/// 部隊編成遷移マスク解除 ///
	void OnDispFormationObject()
	{
		PartyFormationView formation_view = m_objButtonTutorialFormation.GetComponent<PartyFormationView>();
		// 先頭の部隊を取得
		var target_ship = UserDataManager.Instance.UserShips.First();
		formation_view.SetShipInfo(target_ship.Value,1);
		formation_view.chanageBaseTroop.SetActive(false);

	}

	/// パーティ表示遷移のチュートリアルスクリプトを呼び出し ///
	void OnNextPartyScene()
	{
		m_objMaskFormation.SetActive(false);
		var target_ship = UserDataManager.Instance.UserShips.First();
		// 船に乗っている船員を外す
		target_ship.Value.SetUserChar(null,5);
		
		CharManager.instance.ChangeScenes ("PartyQuest", target_ship.Value);
		m_objButtonTutorialParty.GetComponent<ButtonCrewView>().UnsetCrew();
	}

	/// 船員一覧遷移のチュートリアルスクリプトを呼び出し ///
	void OnNextCharaScene()
	{
		m_objMaskParty.SetActive(false);
		var target_ship = UserDataManager.Instance.UserShips.First();
		// The ship id is kept for OnNextPartyLastScene.
		m_targetShipId = target_ship.Value.ShipId;

		// 1:船員変更モード
		// 2:チュートリアルモード
		CharManager.instance.ChangeScenes ("CharaList",null,m_targetShipId,2,5);
	}

	/// 船員一覧遷移のマスク解除 ///
	void OnDispChangeChar()
	{
		// Keeps characters with Element above zero, sorts them by Rarity descending and takes the
		// first entry as the target; First throws if none qualify.
		Dictionary<int, TUserChar> tmpChar = UserDataManager.Instance.UserChars.Where(pair => pair.Value.Element > 0).OrderByNumDescending(pair => pair.Value.Rarity).ToDictionary(p => p.Key, p => p.Value);
		var first = tmpChar.First();
		m_targetChar = first.Value;
        Debug.Log("OnDispChangeChar:" + first.Value.Name);
		CharaContentUI charaContentUI = m_objButtonTutorialChara.GetComponent<CharaContentUI>();
		charaContentUI.SetCharaInfo(m_targetChar, false,true,false);
		charaContentUI.LoadCharaImage();
	}


	/// 船員一覧遷移のチュートリアルスクリプトを呼び出し ///
	void OnNextCharaPopup()
	{
		///画像マスクを非表示
		m_objMaskChara.SetActive(false);
		
		///船員変更ポップアップ表示
		m_objBasePopup.GetComponent<CharaSwitchingUI>().SetCharaInfo( null , m_targetChar , false );

	}

	/// パーティ表示遷移のチュートリアルスクリプトを呼び出し ///
	void OnNextPartyLastScene()
	{
		m_objMaskPopup.SetActive(false);
		// Seats the chosen character in seat 5 of the ship stored in OnNextCharaScene.
		UserDataManager.Instance.UserShips [m_targetShipId].SetUserChar(m_targetChar,5);
		
		CharManager.instance.ChangeScenes ("PartyQuest");
	}

	public virtual void ConnectionError(string error)
	{
        // Waits 0.3 seconds, closes the transition, then after another 0.5 seconds sends
        // ErrorBack.
        this.WaitThenCallbackRoutine(0.3f, () =>
        {
            main_fsm.SendEvent("TransitionClose");

            this.WaitThenCallbackRoutine(0.5f, () =>
            {
                main_fsm.SendEvent("ErrorBack");
            });
        });
	}

    void OnNextTutorial()
    {
        TutorialStepManager.Instance.Check();
    }
}
