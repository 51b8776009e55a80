/*
 * Shows a stage's reward conditions and drop items in two scrollable lists. OnEnable turns off
 * back navigation, loads the three button prefabs, shows loading and destroys any rows left in
 * conditionGrid and luckGrid. ChildDestroyEnd waits until both grids are empty and then calls
 * SetDropList through EndDestroy. SetDropList reads the stage from page_move_args[2], builds one
 * condition row per Requirement_DropList entry and one drop row per DropDataList entry, and picks
 * each icon through ItemCategorySelector. It enables scrolling only for long lists, opens the
 * condition panel, then hides loading and turns back navigation on again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageDropListViewController : BaseViewController {

	/// <summary>
	/// Run by ChildDestroyEnd after both grids are empty; it is set to SetDropList before the
	/// coroutine starts.
	/// </summary>
	System.Action EndDestroy;
	
	public GameObject conditionObject;
	public GameObject luckObject;

	public UIGrid conditionGrid;
	public UIGrid luckGrid;
	
	//スクロールバー
	public UIScrollBar conditionBar;
	//スクロールバー2
	public UIScrollBar luckBar;

	//ドロップデータがないときのラベル
	public UILabel NonConditionItem;

	//内部データ格納用
	GameObject prefabCondition;
	GameObject prefabLuck;
	GameObject prefabLuckChar;

	/// <summary>
	/// Stage read from page_move_args[2]; it holds both the condition list and the drop list.
	/// </summary>
	StageListModel.StageData selectStageData;

	/// <summary>
	/// Scratch text shared with ItemCategorySelector: the condition loop seeds it with the item
	/// name, ItemCategorySelector may rewrite it, and the result becomes the reward label.
	/// </summary>
	public string setItemString;
	public BaseSceneManager basescenemanager;
	
	protected override void OnEnable() {
		//戻るボタン無効化
		basescenemanager.IsBackEnabled = false;
		
		// 親クラス処理
		base.OnEnable();
		
		// プレハブ読み込み
		this.LoadPrefab();
		
		//ローディングON
		BaseSingleton<Loading>.Instance.SetActive(true);

		// Destroyed rows stay in the hierarchy until the end of the frame, so building the new
		// rows is deferred to ChildDestroyEnd rather than done here.
		if (conditionGrid.gameObject.transform.IsChildOf (conditionGrid.gameObject.transform) ||
		    luckGrid.gameObject.transform.IsChildOf (luckGrid.gameObject.transform)) 
		{
			foreach (Transform child in this.conditionGrid.gameObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			foreach (Transform child in this.luckGrid.gameObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			EndDestroy = this.SetDropList;
			this.StartCoroutine("ChildDestroyEnd");
		} 
		else
		{
			this.SetDropList();
		}
	}

	/// <summary>
	/// Waits a frame at a time until conditionGrid has no children, then does the same for
	/// luckGrid, with one extra frame after each, before calling EndDestroy.
	/// </summary>
	private IEnumerator ChildDestroyEnd()
	{
		while (conditionGrid.gameObject.transform.childCount != 0)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return 5;
		while (luckGrid.gameObject.transform.childCount != 0)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return 5;
		EndDestroy();
	}

	public void SetDropList()
	{
		//前画面から受け取ったデータをキャスト
		selectStageData = this.page_move_args[2] as StageListModel.StageData;
		//出現条件データの数だけループしボタン生成
		int conditionNumber = selectStageData.Requirement_DropList.Count;
		conditionBar.gameObject.SetActive (true);

		// The no-item label is shown only when the stage has no condition entries.
		NonConditionItem.gameObject.SetActive (conditionNumber <= 0);
		
		for (int j = 0; j < conditionNumber; j++) 
		{
			//ボタン生成
			GameObject newButton = (GameObject)Instantiate (prefabCondition);
			newButton.name = "Button_DropRequirementList" + string.Format ("{0:D2}", j);
			//ボタンをスクロールビューの子に設定
			newButton.transform.parent = conditionGrid.transform;
			newButton.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

			// ボタンにデータを渡し
			StageDropConditionSetting setting = newButton.GetComponent<StageDropConditionSetting> ();
			setting.Label_Condition.text = selectStageData.Requirement_DropList[j].Requirement;
			setting.Label_Reward.text = selectStageData.Requirement_DropList[j].Name;

			// アイテムの種類によってテクスチャを呼び分ける
			string itemName = selectStageData.Requirement_DropList[j].Name;
			// Seeding the text with the plain name means that types ItemCategorySelector does not
			// rewrite keep the name unchanged.
			setItemString = itemName;
			this.ItemCategorySelector(selectStageData.Requirement_DropList[j].Item_Type, selectStageData.Requirement_DropList[j].Item_Id, setting.Texture_Reward, selectStageData.Requirement_DropList[j].Name, setItemString);

			setting.Label_Reward.text = setItemString;

			// クリア状況によって表示するステータスを変更
			if(selectStageData.Requirement_DropList[j].Item_Type == 2 || selectStageData.Requirement_DropList[j].Item_Type == 5)
			{
				setting.StarObj.SetActive(true);
				setting.Label_StarNum.text = selectStageData.Requirement_DropList[j].Rank.ToString();
			}
			else
			{
				setting.StarObj.SetActive(false);
			}

			// A Clear_Flag above zero selects the cleared sprite; zero or less selects the
			// not-cleared sprite.
			if(selectStageData.Requirement_DropList[j].Clear_Flag > 0)
			{
				// クリア済み表示
				setting.Sprite_Clear.spriteName = "missionselect_cleared_on";
			}
			else
			{
				// 未クリア表示
				setting.Sprite_Clear.spriteName = "missionselect_cleared_off";
			}

			// ボタンが生成された後にグリッドを再計算し、ボタンをきれいに並べる
			conditionGrid.AddChild (newButton.transform);
			
		}
		
		//セットしたグリッドを初期位置に
		this.conditionGrid.repositionNow = true;

		//項目数に合わせてスクロールバーの有効化
		if (selectStageData.Requirement_DropList.Count > 4) 
		{
			// More than four condition rows turns on the scroll bar and scroll view; four or fewer
			// hides the bar and disables scrolling.
			this.conditionBar.gameObject.SetActive (true);
			this.conditionGrid.GetComponent<UIScrollView>().OnScrollBar();
			this.conditionGrid.GetComponent<UIScrollView>().enabled = true;
		}
		else
		{
			this.conditionBar.gameObject.SetActive (false);
			this.conditionGrid.GetComponent<UIScrollView>().enabled = false;
		}
		
		// ドロップアイテム
		int dropDataNumber = selectStageData.DropDataList.Count;
		
		this.luckBar.gameObject.SetActive (true);

		// ボタン生成
		for (int i = 0; i < dropDataNumber; i++) {

			GameObject newButtonLuck;
			// Character drops (type 5) use the character row prefab; all other types share
			// prefabLuck.
			if (selectStageData.DropDataList [i].Item_Type == 5) 
			{
				newButtonLuck = (GameObject)Instantiate (prefabLuckChar);
			} else {
				newButtonLuck = (GameObject)Instantiate (prefabLuck);
			}
			newButtonLuck.name = "Button_DropRequirementList" + string.Format ("{0:D2}", i);

			newButtonLuck.transform.parent = luckGrid.transform;
			newButtonLuck.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			
			// ボタンにデータを渡し
			StageDropLuckSetting setting = newButtonLuck.GetComponent<StageDropLuckSetting> ();
			setting.Label_PartsName.text = selectStageData.DropDataList [i].Name;
			setting.Label_PartsPosition.text = selectStageData.DropDataList [i].Description;
			// The star count is hidden for rank 0 and for characters, which show a rank sprite
			// instead.
			if (selectStageData.DropDataList [i].Rank == 0 || selectStageData.DropDataList [i].Item_Type == 5) 
			{
				setting.Star_Object.SetActive(false);

			} else 
			{
				setting.Star_Object.SetActive(true);
				setting.Label_StarNum.text = selectStageData.DropDataList [i].Rank.ToString();
			}
			if(selectStageData.DropDataList [i].Item_Type == 5)
			{
				//星
				setting.Sprite_Star.gameObject.SetActive(true);
				// Rank is appended after a literal 0, so Rank 3 gives missionselect_chara_rank03.
				setting.Sprite_Star.spriteName = "missionselect_chara_rank0" + selectStageData.DropDataList [i].Rank.ToString();
			}
			
			// An empty name and text skip every label rewrite in ItemCategorySelector, so only the
			// icon is set for drop rows.
			this.ItemCategorySelector(selectStageData.DropDataList[i].Item_Type, selectStageData.DropDataList[i].Item_Id, setting.Texture_Reward, string.Empty, string.Empty);
			
			// ボタンが生成された後にグリッドを再計算し、ボタンをきれいに並べる
			this.luckGrid.AddChild (newButtonLuck.transform);
		}
		
		//セットしたグリッドを初期位置に
		this.luckGrid.repositionNow = true;

		//項目数に合わせてスクロールバーの有効化
		if (selectStageData.DropDataList.Count > 6) 
		{
			// More than six drop rows enables scrolling; in both branches the scroll view is reset
			// to its start.
			this.luckBar.gameObject.SetActive (true);
			this.luckGrid.GetComponent<UIScrollView>().OnScrollBar();
			this.luckGrid.GetComponent<UIScrollView>().ResetPosition();
			this.luckGrid.GetComponent<UIScrollView>().enabled = true;
		}
		else
		{
			this.luckBar.gameObject.SetActive (false);
			this.luckGrid.GetComponent<UIScrollView>().ResetPosition();
			this.luckGrid.GetComponent<UIScrollView>().enabled = false;
		}
		//初期状態は出現条件を開く
		this.DisplayDropChange (ENUM_DROP_TYPE.CONDITION);

		//ローディングOFF
		BaseSingleton<Loading>.Instance.SetActive(false);
		// Back navigation is turned on again only after both lists are built.
		basescenemanager.IsBackEnabled = true;
	}
	
	/// <summary>
	/// 種類に合わせてテクスチャを設定する
	/// </summary>
	/// <param name="dropDataIdType">Drop data identifier type.</param>
	/// <param name="dropDataId">Drop data identifier.</param>
	/// <param name="setTexture">Set texture.</param>
	public void ItemCategorySelector(int dropDataIdType, int dropDataId, UITexture setTexture ,string itemName, string setText)
	{
		// Sets setTexture from a folder chosen by dropDataIdType. When both itemName and setText
		// are non-empty, it may rewrite setItemString with a count or a prefix. Types without a
		// case body, and unknown types, leave both the texture and the text untouched.
		switch(dropDataIdType)
		{
		case 1 :
			//アイテム
			setTexture.mainTexture = 
				ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + dropDataId.ToString(),true,false);
			// Item and part labels get a fixed count, so the name N becomes "N × 1".
			if(itemName != string.Empty && setText != string.Empty)
			{
				setItemString = itemName + " × 1";
			}
			break;
		case 2 :
			//パーツ
			setTexture.mainTexture = 
				ResourceLoader.Load<Texture2D>("Textures/parts/" + dropDataId.ToString(),true,false);
			if(itemName != string.Empty && setText != string.Empty)
			{
				setItemString = itemName + " × 1";
			}
			break;
		case 3 :
			//艦
			setTexture.mainTexture = 
				ResourceLoader.Load<Texture2D>("Textures/ships/" + dropDataId.ToString(),true,false);
			break;
		// Only the last digit of the ID picks the icon, so 23 loads Textures/Mission/Item/4_3.
		case 4 :
			//征服度
			setTexture.mainTexture = 
				ResourceLoader.Load<Texture2D>(
					"Textures/Mission/Item/" + "4_" + (dropDataId%10).ToString(),true,false);
			break;
		case 5:
			//キャラ
			setTexture.mainTexture = 
				ResourceLoader.Load<Texture2D>(
					AssetBundlePath.GetCharacterTexturePath(
						AssetBundlePath.CharacterTextureType.Icon, dropDataId.ToString()),
					true, false);
			break;
		case 6:
			//未知の機械
			break;
		// Types 11 to 13 use one fixed icon per type and put dropDataId in front of the name, so 5
		// and N give "5N".
		case 11:
            //機密データ
            setTexture.mainTexture =
                ResourceLoader.Load<Texture2D> ("Textures/MyPage/Item/" + 11.ToString (), true, false);
            if (itemName != string.Empty && setText != string.Empty) {
                setItemString = dropDataId + itemName;
            }
			break;
		case 12:
            //造船計画データ
            setTexture.mainTexture =
                ResourceLoader.Load<Texture2D> ("Textures/MyPage/Item/" + 12.ToString (), true, false);
            if (itemName != string.Empty && setText != string.Empty) {
                setItemString = dropDataId + itemName;
            }
			break;
		case 13:
            //設計図データ
            setTexture.mainTexture =
                ResourceLoader.Load<Texture2D> ("Textures/MyPage/Item/" + 13.ToString (), true, false);
            if (itemName != string.Empty && setText != string.Empty) {
                setItemString = dropDataId + itemName;
            }
			break;
		// Types 14 and 15 treat dropDataId as the count, so 3 gives "N × 3".
		case 14:
            //エレメンタルダイス
            setTexture.mainTexture =
                ResourceLoader.Load<Texture2D> ("Textures/MyPage/Item/" + 14.ToString (), true, false);
            if (itemName != string.Empty && setText != string.Empty) {
                setItemString = itemName + " × " + dropDataId;
            }
			break;
		case 15:
            //造船ドック拡張キット
            setTexture.mainTexture =
                ResourceLoader.Load<Texture2D> ("Textures/MyPage/Item/" + 15.ToString (), true, false);
            if (itemName != string.Empty && setText != string.Empty) {
                setItemString = itemName + " × " + dropDataId;
            }
			break;
		case 16:
            //海図データ
			break;
		case 21:
            //文字鑑定コイン
			break;
		case 22:
			//時空文字鑑定コイン
			break;
		case 101:
			//空域画像
			break;
		case 102:
			//隣接空域画像
			break;
		case 103:
			//先駆者画像
			break;
		case 104:
			//戦利品
			break;
		case 111:
			//鎮守府画像
			break;
		default:
			break;
		}
	}
	//===============================
	// プレハブのロード
	// Prefabファイルのロードを行う
	// 現在は、ボタンのみ動的生成
	//===============================
	public void LoadPrefab()
	{
		// Each prefab is loaded once and cached, and later enables reuse it.
		if (prefabCondition == null)
		{
			this.prefabCondition = 
				ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_StageDrop_Condition", 
			                                false, 
			                                false);
		}
		if (prefabLuck == null)
		{
			this.prefabLuck = 
				ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_StageDrop_Luck", 
			                                false, 
			                                false);
		}
		if (prefabLuckChar == null)
		{
			this.prefabLuckChar = 
				ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_StageDrop_Luck_Chara", 
			                                false, 
			                                false);
		}
	}
	
	/// <summary>
	/// //出現条件と戦利品の表示切替
	/// </summary>
	public void DisplayDropChange(ENUM_DROP_TYPE dropType)
	{
		// The two panels are exclusive; a value other than CONDITION or LUCK changes nothing.
		if (dropType == ENUM_DROP_TYPE.CONDITION)
		{
			//戦利品
			luckObject.SetActive (false);
			
			//出現条件
			conditionObject.SetActive (true);
		}
		if (dropType == ENUM_DROP_TYPE.LUCK)
		{
			//出現条件
			conditionObject.SetActive (false);
			
			//戦利品
			luckObject.SetActive (true);
		}
	}

	/// <summary>
	/// Destroys the rows of both grids when the view is disabled, so stale rows are not shown when
	/// it is enabled again.
	/// </summary>
	void OnDisable()
	{
		if (conditionGrid.gameObject.transform.IsChildOf (conditionGrid.gameObject.transform)) 
		{
			foreach (Transform child in this.conditionGrid.gameObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		if (luckGrid.gameObject.transform.IsChildOf (luckGrid.gameObject.transform)) 
		{
			foreach (Transform child in this.luckGrid.gameObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Drops references to scene objects, prefabs and stage data when the controller is destroyed.
	/// </summary>
	void OnDestroy()
	{
		this.EndDestroy = null;
		this.conditionObject = null;
		this.luckObject = null;
		this.conditionGrid = null;
		this.luckGrid = null;
		this.conditionBar = null;
		this.luckBar = null;
		this.prefabCondition = null;
		this.prefabLuck = null;
		this.prefabLuckChar = null;
		this.selectStageData = null;
		this.basescenemanager = null;
	}
	
	/// <summary>
	/// Selects which panel DisplayDropChange shows.
	/// </summary>
	public enum ENUM_DROP_TYPE
	{
		CONDITION = 0,
		LUCK      = 1,
	}
}
