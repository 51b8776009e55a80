/*
 * Fills the sortie selection screen. SetInfo sets the header text, gathers the user's ships, drops
 * those without characters and orders them by ship ID. It shows each ship in a button taken from
 * uiList or newly added to it. SetWindowInfo shows the chosen ship's stats and character slots.
 * LoadPrefab has to run before GetObject needs a new button, since that clones the prefab; Sort
 * then lays the grid out again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MissionSallySelectViewUI : MonoBehaviour
{
	[System.Serializable]
	public class Chara
	{
		public UILabel lv;
		public UITexture charaImage;
		public UISprite charaBG;
	}

	public UILabel hp;
	public UILabel red;
	public UILabel green;
	public UILabel blue;
	public UILabel shipName;
	public UILabel troopName;

	public Chara[] chara;

	public TUserShip ship;

	public UIGrid grid;
	private UIScrollView scroll;

	private GameObject prefab;

	private List<PartyFormationView> uiList = new List<PartyFormationView>();

	/// <summary>
	/// 船情報の設定
	/// </summary>
	public void SetInfo( MissionSallySelectViewController controller, MQuestStageCondition condition )
	{
		//ヘッダーのタイトルのText指定
		MissionManager.instance.titleLabel.text = MissionManager.TitleLabel.SALLY_SELECT;
		//ヘッダーの説明のText指定
		MissionManager.instance.messageLabel.text = MissionManager.MessageLabel.SALLY_SELECT;

		//船情報を保持する
		List<TUserShip> ships = new List<TUserShip>();
		//ユーザデータから船データ一覧を取得してくる
		//Keyに部隊Noが入っているので、そこから船データを取り出す
		List<int> shipNoList = new List<int>( BaseSingleton<UserDataManager>.Instance.UserShips.Keys );
		foreach ( int no in shipNoList )
		{
			// Ships are read through the key list, and the sort below by ShipId ascending sets
			// display order; e.g. IDs 7 and 3 give 7 − 3 = 4, so 3 comes first.
			ships.Add( BaseSingleton<UserDataManager>.Instance.UserShips[no] );
		}

		//LINQで、user_charsが0（キャラデータ0個のデータ）の船をはじく
		ships = ships.Where( ( TUserShip ship ) => { return ship.UserChars.Count > 0; } ).ToList();

		//船の表示順を船ID順にする
		ships.Sort( ( TUserShip x, TUserShip y ) => { return x.ShipId - y.ShipId; } );

		// Runs to the larger of the ship count and the existing button count; e.g. 3 ships with 5
		// buttons fills three and hides the last two, so buttons are reused and never destroyed
		// here.
		for ( int i = 0; i < Mathf.Max( ships.Count, uiList.Count ); i++ )
		{
			//船情報表示して必要な分のUI取得
			PartyFormationView ui = GetObject( i, controller );
			// Troop numbers passed on are 1-based positions in the sorted list.
			if ( i < ships.Count )
			{
				//船情報の反映
				ui.SetShipInfo( ships[i], i + 1 );
				//船がグレーアウトするかどうか
				// Without a condition the grey-out overlay is cleared.
				ui.chanageBaseTroop.SetActive( condition != null && !condition.CheckCondition( ships[ i ] ) );
				//船情報を表示する
				ui.gameObject.SetActive( true );
			}
			else
			{
				//船情報を非表示にする
				ui.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// 選択した船の情報をウインドウに反映
	/// </summary>
	public void SetWindowInfo( TUserShip data, int shipNum )
	{
		ship = data;

		hp.text = data.TotalHp.ToString();
		// Element totals for indices 1, 2 and 3 go into the red, green and blue labels.
		red.text = data.GetElementTotalAttack( 1 ).ToString();
		green.text = data.GetElementTotalAttack( 2 ).ToString();
		blue.text = data.GetElementTotalAttack( 3 ).ToString();
		shipName.text = data.Name;
		troopName.text = "部隊" + shipNum;

		for ( int i = 0; i < chara.Length; i++ )
		{
			// Character slots are keyed from 1, so array entry i shows slot i + 1.
			if ( data.IsSetUserChar( i + 1 ) )
			{
				TUserChar tUserChar = data.UserChars[i + 1];

				chara[i].lv.text = string.Format( "{0}/{1}", tUserChar.Lv, tUserChar.NowMaxLv );
				LoadCharaImage( chara[i].charaImage, tUserChar.CharId );
				// The background sprite name is "chara_back2" followed by the character's element
				// initial.
				chara[i].charaBG.spriteName = "chara_back2" + tUserChar.ElementInitial;
				chara[i].charaBG.flip = UISprite.Flip.Nothing;
				chara[i].charaImage.enabled = true;
			}
			else
			{
				// Empty slots hide the portrait, show "--/--" and use the empty sprite flipped
				// both ways.
				chara[i].charaImage.enabled = false;
				chara[i].lv.text = "--/--";
				chara[i].charaBG.spriteName = "empty00";
				chara[i].charaBG.flip = UISprite.Flip.Both;
			}
		}
	}

	/// <summary>
	/// キャラ画像を読み込む
	/// </summary>
	private void LoadCharaImage( UITexture texture, int chara_id )
	{
		string path = ImagePathDefine.CHARA_ICON + chara_id;

		// The image loads asynchronously; the texture is assigned only when the cache loader calls
		// back.
		StartCoroutine( BaseSingleton<ImagesPoolLoader>.Get().TryToLoadImageFromCache( path, _texture =>
		{
			texture.mainTexture = _texture;
		} ) );
	}

	/// <summary>
	/// 必要な分、ボタンを取得する
	/// </summary>
	/// <param name="index">オブジェクトのインデックス</param>
	/// <returns>オブジェクト</returns>
	public PartyFormationView GetObject( int index, MissionSallySelectViewController controller )
	{
		//すでにプレハブから作成した分に対して、代入
		if ( index < uiList.Count ) return uiList[index];

		//生成したオブジェクト
		GameObject item = NGUITools.AddChild( grid.gameObject, prefab );

		//生成したプレハブからPartyFormationViewを取得。それをリストに格納する
		PartyFormationView ui = item.GetComponent<PartyFormationView>();
		// Only indices at or past the end of uiList reach here, so each new view is appended and
		// later calls with that index reuse it.
		uiList.Add( ui );

		//ボタン押下時のコールバックをここで登録する
		//ボタンを押した時はusership状態になり
		//MissionSally.fsmのLOAD_DATAへ状態遷移するためにここで記載
		UIButton button = item.GetComponent<UIButton>();
		// Each new button reports its click to the controller and forwards NGUI events to the
		// controller's FSM; reused buttons keep the wiring they got when created.
		button.onClick.Add( new EventDelegate( controller.StoreClickedObject ) );

		//ボタンを押したときに、その状態に回す
		NGuiEventsToPlaymakerFsmEvents fsmEvents = item.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		fsmEvents.targetFSM = controller.fsm;
		fsmEvents.enabled = true;

		return ui;
	}

	/// <summary>
	/// ボタン用のプレハブを取得する
	/// </summary>
	public void LoadPrefab()
	{
		// Loaded once and cached for later calls.
		if ( prefab == null ) 	prefab = BundleResource.Load( "Prefabs/Mission/Prepare/Button_Formation00" ) as GameObject;
	}

	/// <summary>
	/// 並び替え
	/// </summary>
	public void Sort()
	{
		// The scroll view is fetched on first use, and the grid is repositioned before the scroll
		// is reset so the reset sees the new layout.
		if ( scroll == null ) 	scroll = grid.GetComponent<UIScrollView>();

		grid.Reposition();
		scroll.ResetPosition();
	}
}
