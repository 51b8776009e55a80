/*
 * Builds the sortie party list for a mission stage. OnEnable turns off back navigation and shows
 * the loading overlay. It then reads the space, mission, stage and story IDs, plus an optional
 * user boss ID, from page_move_args and requests the party list from GameApiManager. On success
 * the reply is parsed into displayPartyListData. An empty list opens the PopupAlert dialog;
 * otherwise the old grid children are destroyed, and SetPartyList runs once they are gone, through
 * EndDestroy and the ChildDestroyEnd coroutine. SetPartyList instantiates one PartyFormationButton
 * per party, hands it the IDs, party data and popup objects, then hides loading and turns back
 * navigation on again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionSallySelectViewController : BaseViewController {

	/// <summary>
	/// Callback that ChildDestroyEnd runs once the grid is empty; it is set to SetPartyList just
	/// before that coroutine starts.
	/// </summary>
	System.Action EndDestroy;
	
	// Serialize var

	public string		spaceID;

	public string		missionID;

	public string		stageID;

	public string		storyID;

	public string		userBossID;

	/// <summary>
	/// メインウィンドウPlayMakerFSM
	/// </summary>
	public PlayMakerFSM fsm;

	/// <summary>
	/// データ用UI配列
	/// </summary>
	public PartyListModel		displayPartyListData; 

	public TextAsset		testPartyListData;

	// UIGrid
	public UIGrid grid;	

	public GameObject PopupObject;

	public GameObject PopupWindowObject;

	public GameObject PopupAlert;

	public GameObject PopupAlert2;

	public GameObject PopupAlert3;

	public BaseSceneManager basescenemanager;

	//内部データ格納用
	GameObject			prefab;

	/// <summary>
	/// メインパネル格納用
	/// </summary>
	public GameObject mainPanel;
	
	// bgm
	protected override string DefaultBGM {
		get {
			return "bgm_1001";
		}
	}
	
	protected override void OnEnable() {
		// Back navigation is turned off here and is turned on again only at the end of
		// SetPartyList.
		basescenemanager.IsBackEnabled = false;
		
		// 親クラス処理
		base.OnEnable();
		
		// MyPageSceneManager.ChangeSceneToMissionSallySelect シーンに戻る
		if(MyPageSceneManager.GetCurrentScene().pageArgs == null)
		{
			// Runs only when the current scene's pageArgs is null; MissionWork then records that
			// null argument list together with the current scene name and page name.
			BaseSingleton<MissionWork>.Instance.MoveWorkObjList = MyPageSceneManager.GetCurrentScene().pageArgs;
			BaseSingleton<MissionWork>.Instance.SceneString = MyPageSceneManager.GetCurrentScene().sceneName;
			BaseSingleton<MissionWork>.Instance.PageString = MyPageSceneManager.GetCurrentScene().pageName;
		}
		
		// TOPのオブジェクトを有効化
		GameObject.Find("TopCamera").transform.FindChild("Top").transform.gameObject.SetActive(true);
		//ローディングON
		BaseSingleton<Loading>.Instance.SetActive(true);
		
		//タイトルアニメーションさせる
		MissionManager manager = MissionManager.instance;
		if (manager != null) {
			manager.SetTitle(MissionManager.TitleLabel.SALLY_SELECT);
			manager.SetTitleMessage(MissionManager.MessageLabel.SALLY_SELECT);
		}

		// Argument layout is index 2 stage, 3 space, 4 mission and 5 story; each as cast leaves
		// the field null when that element is not a string.
		this.spaceID = this.page_move_args[3]		as string;
		this.missionID = this.page_move_args[4]		as string;
		this.stageID = this.page_move_args[2]		as string;
		this.storyID = this.page_move_args[5]		as string;
		// userBossID defaults to empty and is read from index 6 only when the array has at least
		// seven entries, so a six-element array leaves it empty.
		this.userBossID = string.Empty;
		if (this.page_move_args.Length >= 7)
		{
			this.userBossID = this.page_move_args[6] as string;
		}
		// The request is asynchronous: the callbacks run later, so the party buttons appear after
		// the reply arrives, not by the end of OnEnable.
		BaseSingleton<GameApiManager>.Instance.GetMissionParty(
			this.spaceID,
			this.missionID,
			this.stageID,
			this.userBossID,
			(result) =>
			{
				DebugUtils.Log("JsonData=" + ((JsonWrapper)result).Text);
				this.displayPartyListData = new PartyListModel();
				this.displayPartyListData.SetData(((JsonWrapper)result).Dic);

				// With no parties there is nothing to pick, so loading is hidden and the
				// PopupAlert dialog is shown over PopupObject instead of building buttons.
				if (displayPartyListData.PartyDataList.Count == 0)
				{
					BaseSingleton<Loading>.Instance.SetActive(false);
					this.PopupObject.SetActive(true);
					this.PopupAlert.SetActive(true);
				}
				else
				{
					// Buttons from an earlier enable are still under the grid. Destroy only takes
					// effect at the end of the frame, so the new list is built from
					// ChildDestroyEnd after the old children are really gone, which keeps old and
					// new buttons from mixing in the grid.
					if (grid.gameObject.transform.IsChildOf(grid.gameObject.transform))
					{
						foreach (Transform n in grid.gameObject.transform)
						{
							GameObject.Destroy(n.gameObject);
						}
						EndDestroy = this.SetPartyList;
						this.StartCoroutine("ChildDestroyEnd");
					}
					else
					{
						this.SetPartyList();
					}
				}
			},
			(error) =>
			{
				// 通信エラー
			}
		);
	}

	/// <summary>
	/// Loads the party button prefab on first use and caches it in prefab for every later call.
	/// </summary>
	public void LoadPrefab()
	{
		if (prefab == null)
		{
			prefab = ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_PartyFormation", false, false);
		}
	}

	/// <summary>
	/// Polls once per frame until the grid has no children, waits one more frame, then invokes
	/// EndDestroy.
	/// </summary>
	private IEnumerator ChildDestroyEnd()
	{
		while (grid.gameObject.transform.childCount != 0)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return 5;
		EndDestroy();
	}
	
	/// <summary>
	/// Creates one button per PartyDataList entry, in list order, and parents each under grid.
	/// </summary>
	public void SetPartyList()
	{
		//リストの要素数カウント
		int dataNumber = displayPartyListData.PartyDataList.Count;
		
		LoadPrefab();
		
		// ボタン生成
		for (int j = 0; j < dataNumber; j++) {
			GameObject newButton = (GameObject)Instantiate(prefab);
			// Two-digit index suffix: j = 3 gives Button_PartyFormation03, while the visible unit
			// number below is j + 1, shown as 04.
			newButton.name = "Button_PartyFormation" + string.Format("{0:D2}", j);
			
			// ボタンをスクロールビューの子に設定
			newButton.transform.parent = grid.transform;
			// Scale is reset after reparenting so the button is not scaled by the grid's
			// transform.
			newButton.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// ボタンにデータを渡し
			PartyFormationButton button = newButton.GetComponent<PartyFormationButton>();
			
			button.atk_Red_Label.text = displayPartyListData.PartyDataList[j].Attack_Flame.ToString();
			button.atk_Blue_Label.text = displayPartyListData.PartyDataList[j].Attack_Aqua.ToString();
			button.atk_Green_Label.text = displayPartyListData.PartyDataList[j].Attack_Wind.ToString();
			//BaseSceneManager
			button.basesceneManager = basescenemanager;
			// Can_Start 0 shows the canStartOff overlay; any other value hides it.
			if(displayPartyListData.PartyDataList[j].Can_Start == 0)
			{
				//出撃不可
				button.canStartOff.SetActive(true);
			}
			else
			{
				//出撃可能
				button.canStartOff.SetActive(false);
			}
			button.space_id = this.spaceID;
			button.mission_id = this.missionID;
			button.stage_id = this.stageID;
			button.storyID = this.storyID;
			button.partyData = displayPartyListData.PartyDataList[j];
			button.party_id = displayPartyListData.PartyDataList[j].ShipDataDetail.Party_Id.ToString();
			button.userBossID = this.userBossID;
			//ポップアップ関係
			button.popupAlert = this.PopupAlert;
			button.popupAlert2 = this.PopupAlert2;
			button.popupAlert3 = this.PopupAlert3;
			button.hp_Label.text = displayPartyListData.PartyDataList[j].Total_Hp.ToString();
			// Shown as current level over max level, for example 12/50.
			button.Lv_Label.text = displayPartyListData.PartyDataList[j].ShipDataDetail.Lv.ToString() + "/" + displayPartyListData.PartyDataList[j].ShipDataDetail.Max_Lv.ToString();
			// The ship name and image come from master data keyed by the party's Ship_Id, and the
			// texture path uses the master record's Id.
			MShip shipData = MasterDataManager.Instance.MShipList.Get(displayPartyListData.PartyDataList[j].ShipDataDetail.Ship_Id);
			button.ship_NameLabel.text = shipData.Name;
			button.ship_Image.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + shipData.Id.ToString(), true, false);
			button.unit_NumLabel.text = string.Format("{0:D2}", j+1);
			button.unitNum = j+1;
			
			// One slot per CharDataList entry. Index i addresses the button's chara_Bg_Sprite,
			// chara_Image, chara_Lv_String and chara_ID_String arrays, so the list must not be
			// longer than those arrays.
			for (int i = 0; i < displayPartyListData.PartyDataList[j].CharDataList.Count; i++) {

				//キャラがセットされていなかったら空画像を見せる
				string charID = displayPartyListData.PartyDataList[j].CharDataList[i].Char_Id;

				// The literal "empty" marks an unfilled slot: its element background is hidden and
				// the shared empty icon is used. Any other value is parsed as an integer master
				// character ID.
				if (charID != "empty")
				{
					MChar chrData = MasterDataManager.Instance.MCharList.Get(int.Parse(charID));
					button.chara_Bg_Sprite[i].gameObject.SetActive(true);
					button.chara_Bg_Sprite[i].color = GetElementSpriteColor(chrData.Element);
					button.chara_Image[i].mainTexture = ResourceLoader.Load<Texture2D>(
						AssetBundlePath.GetCharacterTexturePath(
							AssetBundlePath.CharacterTextureType.Icon, displayPartyListData.PartyDataList[j].CharDataList[i].Char_Id), true, false);
				}
				else
				{
					button.chara_Bg_Sprite[i].gameObject.SetActive(false);
					button.chara_Image[i].mainTexture = 
						ResourceLoader.Load<Texture2D>(AssetBundlePath.CharacterFolderPath + "/Empty/empty",true,false);
				}
				// Level strings and IDs are stored for every slot, including empty ones, which
				// keep "empty" as their ID.
				button.chara_Lv_String[i] = displayPartyListData.PartyDataList[j].CharDataList[i].NowLv.ToString() + "/" + displayPartyListData.PartyDataList[j].CharDataList[i].MaxLv.ToString();
				button.chara_ID_String[i] = charID;
				button.popupObject = PopupObject;
				button.popupWindowObject = PopupWindowObject;
			}
			
			// ボタンが生成された後にグリッドを再計算し、ボタンをきれいに並べる
			grid.AddChild(button.transform);
			grid.Reposition();
		}
		
		//ローディングOFF
		BaseSingleton<Loading>.Instance.SetActive(false);
		basescenemanager.IsBackEnabled = true;
	}
	
	/// <summary>
	/// Maps element 1, 2 and 3 to the red, green and blue party colors; any other ID gives opaque
	/// white.
	/// </summary>
	private Color GetElementSpriteColor(int elementID)
	{
		if (elementID == 1) //炎
		{
			return ColorDefine.MissionPartyFormationElementRed;
		}
		else if (elementID == 2) //風
		{
			return ColorDefine.MissionPartyFormationElementGreen;
		}
		else if (elementID == 3) //水
		{
			return ColorDefine.MissionPartyFormationElementBlue;
		}
		return new Color(1.0f,1.0f,1.0f,1.0f);
	}

	private string GetElementSpriteName(int elementID)
	{//どれでもない場合は白枠に設定する
		string spriteName = string.Empty;
		if (elementID == 1) //炎
		{
			spriteName = "chara_back2r";
		}
		else if (elementID == 2) //風
		{
			spriteName = "chara_back2g";
		}
		else if (elementID == 3) //水
		{
			spriteName = "chara_back2b";
		}
		return spriteName;
	}

	/// <summary>
	/// Plays the close animation; CancelAnimationEnd hides PopupAlert and the shared PopupObject
	/// once it has finished.
	/// </summary>
	public void OnClickCancel()
	{
		PopupAlert.GetComponent<Animation>().Play("window_close");	
		StartCoroutine("CancelAnimationEnd");
	}
	
	private IEnumerator CancelAnimationEnd()
	{	
		// Checks the Animation every frame, since hiding the window earlier would cut the close
		// animation off.
		while(PopupAlert.GetComponent<Animation>().isPlaying){ yield return 0; }
		
		PopupAlert.SetActive(false);
		PopupObject.SetActive(false);
	}

	//===============================
	// 編成画面へ画面遷移
	//===============================
	public void OnClickPartyChoice()
	{
		MyPageSceneManager.ChangeSceneToPartyMake ();
	}
	
	/// <summary>
	/// Same close sequence as OnClickCancel, applied to PopupAlert2.
	/// </summary>
	public void OnClickCancelParts()
	{
		PopupAlert2.GetComponent<Animation>().Play("window_close");	
		StartCoroutine("CancelAnimationEndParts");
	}
	
	private IEnumerator CancelAnimationEndParts()
	{	
		while(PopupAlert2.GetComponent<Animation>().isPlaying){ yield return 0; }
		
		PopupAlert2.SetActive(false);
		PopupObject.SetActive(false);
	}

	//===============================
	// ドック

	//===============================
	public void OnClickDockTop()
	{
		MyPageSceneManager.ChangeSceneToDockTop ();
	}

	/// <summary>
	/// Same close sequence, applied to PopupAlert3.
	/// </summary>
	public void OnClickCancelLimitMission()
	{
		PopupAlert3.GetComponent<Animation>().Play("window_close");	
		StartCoroutine("OnClickCancelAnimationEndLimitMission");
	}
	
	private IEnumerator OnClickCancelAnimationEndLimitMission()
	{	
		while(PopupAlert3.GetComponent<Animation>().isPlaying){ yield return 0; }
		
		PopupAlert3.SetActive(false);
		PopupObject.SetActive(false);
	}
	
	private void CheckPlayOK()
	{
	}

	public void GoToCrewScene()
	{
		MyPageSceneManager.ChangeSceneToPartyMake ();
	}

	public override void SetPageMoveArgs(object[] args)
	{
		base.SetPageMoveArgs(args);
	}
	
	/// <summary>
	/// Drops references to scene objects, the parsed party data and the cached prefab when the
	/// controller is destroyed.
	/// </summary>
	void OnDestroy()
	{
		this.EndDestroy = null;
		this.fsm = null;
		this.displayPartyListData = null;;
		this.grid = null;
		this.PopupAlert = null;
		this.PopupAlert2 = null;
		this.PopupAlert3 = null;
		this.PopupObject = null;
		this.PopupWindowObject = null;
		this.basescenemanager = null;
		this.mainPanel = null;
		this.prefab = null;
	}
}
