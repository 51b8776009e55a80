/*
 * Holds guild battle party data parsed from server dictionaries and drives the NGUI widgets on the
 * party editing screen that show characters, ships, party summaries and passive skills.
 * GuildBattlePartyUserInfo rebuilds its selected party id, its party map keyed by party id and its
 * entry time list from one dictionary, while OverwritePartyData replaces only the parties present
 * in new data. A member character widget needs Init before ShowStatus, because Init builds the
 * lamp list that ShowStatus indexes. Character selection, long touches and party selection are
 * forwarded to the nearest parent UI component. Party summaries read the shared GuildBattlePartyUI
 * instance to mark the viewed party and the deployed one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギルドバトル、編成解放更新に使える情報。
/// サーバーのユーザー情報のうち、編成に関わる内容のデータ。
/// </summary>
public class GuildBattlePartyUserInfo
{
	#region 変数.

	/// <summary>
	/// 選択中の出撃部隊ID.
	/// </summary>
	private int selectedPartyId = -1;

	/// <summary>
	/// エントリー時間リスト.
	/// </summary>
	private List<GuildBattlePartyEntryTime> entryTimeList = new List<GuildBattlePartyEntryTime>();

	/// <summary>
	/// 編成リスト。
	/// </summary>
	private Dictionary<int, GuildBattlePartyPartyInfo> partyInfo = new Dictionary<int, GuildBattlePartyPartyInfo>();

	#endregion

	#region プロパティ.

	/// <summary>
	/// 選択中の出撃部隊ID.
	/// </summary>
	public int SelectedPartyId
	{
		get
		{
			return selectedPartyId;
		}
		set
		{
			selectedPartyId = value;
		}
	}

	/// <summary>
	/// エントリー時間リスト.
	/// </summary>
	public List<GuildBattlePartyEntryTime> EntryTimeList
	{
		get
		{
			return entryTimeList;
		}
	}

	/// <summary>
	/// 編成リスト。
	/// </summary>
	public Dictionary<int, GuildBattlePartyPartyInfo> PartyInfo
	{
		get
		{
			return partyInfo;
		}
	}

	#endregion

	#region 関数.

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name='data'>全体情報.</param>
	public GuildBattlePartyUserInfo( Dictionary<string, object> data )
	{
		// The constructor only delegates to SetData, so a new instance is filled exactly as a
		// later full refresh would refill it.
		SetData( data );
	}

	/// <summary>
	/// 編成情報の設定.
	/// </summary>
	/// <param name='data'>編成情報.</param>
	private void SetPartyData( List<object> data )
	{
		// Each element must be a Dictionary<string, object>, or the cast throws. Parties are keyed
		// by the PartyId the party info reports, and a later element with the same id replaces an
		// earlier one: for ids [1, 2, 1] the map gains two entries, and id 1 holds the third
		// element. Entries whose ids are absent from data are left as they were.
		for( int i=0; i<data.Count; i++ )
		{
			Dictionary<string, object> orgData = (Dictionary<string, object>)data[i];
			GuildBattlePartyPartyInfo party = new GuildBattlePartyPartyInfo( orgData );
			if( !partyInfo.ContainsKey( party.PartyId ) )
			{
				partyInfo.Add( party.PartyId, party );
			}
			else
			{
				partyInfo[party.PartyId] = party;
			}
		}
	}

	/// <summary>
	/// 既にあるデータに編成情報を上書き.
	/// </summary>
	/// <param name='data'>編成情報.</param>
	public void OverwritePartyData( Dictionary<string, object> data )
	{
		// 編成情報.
		if( data.ContainsKey( "party_info" ) )
		{
			// No Clear happens here, unlike in SetData, so parties missing from this data keep
			// their earlier values. The selected party id and the entry times are not touched.
			SetPartyData( data.GetObject<List<object>>( "party_info", false ) );
		}
	}

	/// <summary>
	/// データの設定.
	/// </summary>
	/// <param name='data'>全体情報.</param>
	public void SetData( Dictionary<string, object> data )
	{
		// 出撃編成情報.
		if( data.ContainsKey( "selected_party_id" ) )
		{
			// When the key is absent, selectedPartyId keeps its previous value, which starts at
			// -1.
			selectedPartyId = data.GetObject<int>( "selected_party_id", false );
		}

		// 編成情報.
		partyInfo.Clear();
		// The map was cleared just before this, so a full SetData drops parties that are not in
		// data. If "party_info" is missing, the map ends empty.
		if( data.ContainsKey( "party_info" ) )
		{
			SetPartyData( data.GetObject<List<object>>( "party_info", false ) );
		}

		// エントリー時間.
		entryTimeList.Clear();
		// Entry times were cleared just before this and are rebuilt in the order the server sends
		// them. Each element is cast to a dictionary and becomes one GuildBattlePartyEntryTime,
		// with no duplicate check.
		if( data.ContainsKey( "guild_battle_entry_time" ) )
		{
			List<object> list = data.GetObject<List<object>>( "guild_battle_entry_time", false );
			for( int i=0; i<list.Count; i++ )
			{
				Dictionary<string, object> orgData = (Dictionary<string, object>)list[i];
				GuildBattlePartyEntryTime etTime = new GuildBattlePartyEntryTime( orgData );
				entryTimeList.Add( etTime );
			}
		}
	}

	#endregion
}

/// <summary>
/// ギルドバトル編成、キャラの単体情報.
/// </summary>
[InspectorGroup(InspectorGroupAttribute.GroupingType.Alphabet)]
public class GuildBattlePartySelectMemberChar : MonoBehaviour
{
	/// <summary>
	/// Groups the five labels of one skill panel, and is serializable so the inspector can fill one
	/// instance for the regular skill and one for the support skill.
	/// </summary>
	[System.Serializable]
	private class SkillViewInfo
	{
		public UILabel nameLabel;
		public UILabel lvLabel;
		public UILabel useCountLabel;
		public UILabel tpLabel;
		public UILabel descriptionLabel;
		/// <summary>
		/// Shows SKILL_NONE as the name and blanks the other four labels.
		/// </summary>
		public void SetEmpty()
		{
			nameLabel.text = SKILL_NONE;
			lvLabel.text = string.Empty;
			tpLabel.text = string.Empty;
			useCountLabel.text = string.Empty;
			descriptionLabel.text = string.Empty;
		}
	}

	#region 変数（Inspector）.

	/// <summary>
	/// インスペクタ設定.
	/// キャラテクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture charTexture;

	/// <summary>
	/// インスペクタ設定.
	/// キャラLv.
	/// </summary>
	[SerializeField]
	private UILabel charLvLabel;

	/// <summary>
	/// インスペクタ設定.
	/// キャラ体力.
	/// </summary>
	[SerializeField]
	private UILabel hpLabel;

	/// <summary>
	/// インスペクタ設定.
	/// キャラ攻撃力.
	/// </summary>
	[SerializeField]
	private UILabel atkLabel;

	/// <summary>
	/// インスペクタ設定.
	/// コスト.
	/// </summary>
	[SerializeField]
	private UILabel costLabel;

	/// <summary>
	/// インスペクタ設定.
	/// キャラ名.
	/// </summary>
	[SerializeField]
	private UILabel charNameLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 前衛後衛スプライト.
	/// </summary>
	[SerializeField]
	private UISprite positionSprite;

	/// <summary>
	/// インスペクタ設定.
	/// エレメントスプライト.
	/// </summary>
	[SerializeField]
	private UISprite elementSprite;

	/// <summary>
	/// インスペクタ設定.
	/// エレメント背景色変更用スプライト.
	/// </summary>
	[SerializeField]
	private UISprite elementColorBackgroundSprite;

	/// <summary>
	/// 覚醒LVスプライト.
	/// </summary>
	[SerializeField]
	private UISprite awakeningLvSprite;

	/// <summary>
	/// インスペクタ設定.
	/// ステータス、表示コンテンツリスト.
	/// </summary>
	[SerializeField]
	private List<GameObject> statusChangeList = new List<GameObject>();
	
	/// <summary>
	/// インスペクタ設定.
	/// スキル情報（通常）.
	/// </summary>
	[SerializeField]
	private SkillViewInfo regularSkillView;
	
	/// <summary>
	/// インスペクタ設定.
	/// スキル情報（サポート）.
	/// </summary>
	[SerializeField]
	private SkillViewInfo supportSkillView;

	/// <summary>
	/// インスペクタ設定.
	/// ステータスページ切り替えランプ生成用グリッド.
	/// </summary>
	[SerializeField]
	private UIGrid statusPageLampGrid;
	
	/// <summary>
	/// インスペクタ設定.
	/// ステータスページ切り替えランプ.
	/// </summary>
	[SerializeField]
	private UISprite statusPageLamp;
	
	/// <summary>
	/// インスペクタ設定.
	/// レアリティアイコン.
	/// </summary>
	[SerializeField]
	private UISprite rareIcon;

	/// <summary>
	/// インスペクタ設定.
	/// 空アイコン.
	/// </summary>
	[SerializeField]
	private UISprite emptyIcon;

	/// <summary>
	/// インスペクタ設定.
	/// キャラッチコライダー.
	/// </summary>
	[SerializeField]
	private BoxCollider charButtonCollider;

	/// <summary>
	/// インスペクタ設定.
	/// キャラドラッグ.
	/// </summary>
	[SerializeField]
	private NguiScrollViewItemDrag charDrag;

	#endregion
	
	#region 変数.
	
	/// <summary>
	/// デフォルトステータスページ切り替えランプ画像名.
	/// </summary>
	private static readonly string DISABLE_LAMP_SPRITE_NAME = "page_lanp00";
	
	/// <summary>
	/// アクティブステータスページ切り替えランプ画像名.
	/// </summary>
	private static readonly string ENABLE_LAMP_SPRITE_NAME = "page_lanp01";

	/// <summary>
	/// 背景：赤属性.
	/// </summary>
	public static readonly Color BgColorElementRed = new Color(255f, 0f, 35f, 204f) / 255f;
	/// <summary>
	/// 背景：緑属性.
	/// </summary>
	public static readonly Color BgColorElementGreen = new Color(0f, 170f, 0f, 204f) / 255f;
	/// <summary>
	/// 背景：青属性.
	/// </summary>
	public static readonly Color BgColorElementBlue = new Color(0f, 130f, 200f, 204f) / 255f;

	/// <summary>
	/// スキルなし文字列.
	/// </summary>
	private static readonly string SKILL_NONE = "なし";

	/// <summary>
	/// 情報.
	/// </summary>
	private TUserChar userChar;

	/// <summary>
	/// 自分のインデックス.
	/// </summary>
	private int positionIndex = -1;

	/// <summary>
	/// 現在のステータスページインデックス.
	/// </summary>
	private int showStatusIndex = -1;

	/// <summary>
	/// ステータスページのランプリスト.
	/// </summary>
	private List<UISprite> statusPageLampList = new List<UISprite>();
	
	#endregion

	#region プロパティ、参照.

	/// <summary>
	/// ドラッグ.
	/// </summary>
	public NguiScrollViewItemDrag CharDrag
	{
		get
		{
			return charDrag;
		}
	}

	/// <summary>
	/// ユーザーチャー情報.
	/// </summary>
	public TUserChar UserChar
	{
		get { return userChar; }
	}

	/// <summary>
	/// 自身のインデックス.
	/// </summary>
	public int PositionIndex
	{
		get
		{
			return positionIndex;
		}
	}

	#endregion

	#region 関数.
	
	/// <summary>
	/// 編成、対象者選択時.
	/// </summary>
	public void OnSelected()
	{
		// Looks up GuildBattlePartySelectMemberUI on this object or its ancestors at each call, so
		// the widget must sit under that UI. It passes itself so the parent can read UserChar and
		// PositionIndex.
		base.gameObject.GetComponentInParent<GuildBattlePartySelectMemberUI>().OnSelectedChar( this );
	}

	/// <summary>
	/// 長押しでドラッグ開始.
	/// </summary>
	public void OnLongTouch()
	{
		// Forwards the long touch to the same parent UI, which handles the start of dragging.
		base.gameObject.GetComponentInParent<GuildBattlePartySelectMemberUI>().OnLongTouchChar( this );
	}

	/// <summary>
	/// 位置情報の設定.
	/// </summary>
	/// <param name="position">Position.</param>
	public void SetPositionIndex( int position )
	{
		// The position sprite name is built by appending the number, so position 2 gives
		// "GBC_tx2", and a sprite with that name must exist for each index used.
		positionIndex = position;
		positionSprite.spriteName = "GBC_tx" + position;
	}

	/// <summary>
	/// ステータスの表示ページ切り替え.
	/// </summary>
	/// <param name="index">インデックス.</param>
	public void ShowStatus( int index )
	{
		// Only one status page and its lamp are active at a time. The previous index is switched
		// back to the disabled lamp and hidden first; it is -1 before the first call, so nothing
		// is restored then. index must be valid in both lists, which Init keeps the same length.
		if( showStatusIndex != -1 )
		{
			// デフォルト画像に戻す.
			statusPageLampList[showStatusIndex].spriteName = DISABLE_LAMP_SPRITE_NAME;
			// 非更新.
			statusChangeList[showStatusIndex].SetActive( false );
		}
		showStatusIndex = index;
		statusPageLampList[showStatusIndex].spriteName = ENABLE_LAMP_SPRITE_NAME;
		statusChangeList[showStatusIndex].SetActive( true );
	}

	/// <summary>
	/// モード変更.
	/// </summary>
	/// <param name="mode">選択から、ドラッグモードへ変更.</param>
	public void ChangeMode( GuildBattlePartySelectMemberUI.CharChangeModeType mode )
	{
		// The collider on this object and charButtonCollider are switched so that one of them
		// takes input. Normal enables the button collider for selection, and Drag enables this
		// object's collider for dragging. Any other mode value leaves both unchanged.
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		switch( mode )
		{
		case GuildBattlePartySelectMemberUI.CharChangeModeType.Normal:
			// ドラッグをオフに、選択をオン.
			boxCollider.enabled = false;
			charButtonCollider.enabled = true;
			break;
			
		case GuildBattlePartySelectMemberUI.CharChangeModeType.Drag:
			// ドラッグをオン、選択をオフ。
			boxCollider.enabled = true;
			charButtonCollider.enabled = false;
			break;
		}
	}

	/// <summary>
	/// ステータスの設定.
	/// </summary>
	/// <param name="charInfo">Char info.</param>
	public void SetStatus( TUserChar charInfo )
	{
		// userChar is stored before the branch, so UserChar reflects the last call even when it is
		// null. A null character shows the empty icon and blanks every label and icon.
		userChar = charInfo;
		//表示設定
		if( userChar == null )
		{
			// 情報なしの場合、ブランクを表示する.
			emptyIcon.gameObject.SetActive( true );
			charTexture.gameObject.SetActive( false );
			charLvLabel.text = string.Empty;
			charNameLabel.text = string.Empty;
			hpLabel.text = string.Empty;
			atkLabel.text = string.Empty;
			costLabel.text = string.Empty;
			rareIcon.gameObject.SetActive( false );
			regularSkillView.SetEmpty();
			supportSkillView.SetEmpty();
			// An empty slot gets the same white background as an element outside red, green and
			// blue.
			elementColorBackgroundSprite.color = Color.white;

			elementSprite.gameObject.SetActive( false );
			awakeningLvSprite.gameObject.SetActive( false );
		}
		else
		{
			emptyIcon.gameObject.SetActive( false );
			charTexture.gameObject.SetActive( true );
			// Texture設定.
			string gvgTexturePath = AssetBundlePath.GetCharacterTexturePath( AssetBundlePath.CharacterTextureType.GvgSkill, userChar.CharId );
			// The texture path uses the GvgSkill character texture type and CharId, and the
			// texture is loaded again on each SetStatus call.
			charTexture.mainTexture = ResourceLoader.Load<Texture2D>( gvgTexturePath, true, false );
			
			// For Lv 40, NowMaxLv 60 and Plus 3, this gives "40/60(+3)". With Plus 0 it gives
			// "40/60".
			charLvLabel.text = userChar.Lv + "/" + userChar.NowMaxLv + ( userChar.Plus > 0 ? "(+" + userChar.Plus + ")" : string.Empty );
			charNameLabel.text = userChar.Name;
			hpLabel.text = userChar.Hp.ToString();
			atkLabel.text = userChar.Attack.ToString();
			costLabel.text = userChar.Cost.ToString();
			
			rareIcon.gameObject.SetActive( true );
			// Rarity is formatted with two digits, so rarity 5 gives "chara_rank05".
			rareIcon.spriteName = "chara_rank" + userChar.Rarity.ToString( "00" );

			//エレメントスプライト設定.
			elementSprite.gameObject.SetActive( true );
			// The raw Element value is cast to Element.ELEMENT, and Element.GetSpriteName picks
			// the icon.
			elementSprite.spriteName = Element.GetSpriteName( (Element.ELEMENT)userChar.Element );

			// 背景色設定.
			switch( (Element.ELEMENT)userChar.Element )
			{
			// Only RED, GREEN and BLUE get a tint; any other value falls through to white. Each
			// tint's channels are 0–255 values divided by 255, so an alpha of 204 becomes 0.8.
			case Element.ELEMENT.RED:
				elementColorBackgroundSprite.color = BgColorElementRed;
				break;
			case Element.ELEMENT.GREEN:
				elementColorBackgroundSprite.color = BgColorElementGreen;
				break;
			case Element.ELEMENT.BLUE:
				elementColorBackgroundSprite.color = BgColorElementBlue;
				break;
			default:
				elementColorBackgroundSprite.color = Color.white;
				break;
			}
			
			//覚醒レベル表示スプライト.
			if( userChar.PotentialLv > 0 ){
				// A potential level above zero shows the icon, so 3 gives "PotentialIcon_Lv03".
				// Zero or below hides it.
				awakeningLvSprite.gameObject.SetActive( true );
				awakeningLvSprite.spriteName = "PotentialIcon_Lv" + userChar.PotentialLv.ToString("00");
			}
			else
			{
				awakeningLvSprite.gameObject.SetActive( false );
			}

			// スキル更新.
			if( userChar.GvGRegularSkill != null )
			{
				// TP cost and use count come from the skill, evaluated at the character's current
				// regular skill level. The level label reads like "3/10", which is current level
				// over MaxLevel.
				regularSkillView.nameLabel.text = userChar.GvGRegularSkill.Name;
				regularSkillView.lvLabel.text = userChar.GvGRegularSkillLv + "/" + userChar.GvGRegularSkill.MaxLevel;
				regularSkillView.tpLabel.text = userChar.GvGRegularSkill.GetUseTP( userChar.GvGRegularSkillLv ).ToString();
				regularSkillView.useCountLabel.text = userChar.GvGRegularSkill.GetMaxUseNum( userChar.GvGRegularSkillLv ).ToString();
				regularSkillView.descriptionLabel.text = userChar.GvGRegularSkill.Description;
			}
			else
			{
				// With no regular skill, the panel is blanked and shows SKILL_NONE as its name.
				regularSkillView.SetEmpty();
				regularSkillView.nameLabel.text = SKILL_NONE;
			}

			// The support skill follows the same pattern, using its own skill level.
			if( userChar.GvGSupportSkill != null )
			{
				supportSkillView.nameLabel.text = userChar.GvGSupportSkill.Name;
				supportSkillView.lvLabel.text = userChar.GvGSupportSkillLv + "/" + userChar.GvGSupportSkill.MaxLevel;
				supportSkillView.tpLabel.text = userChar.GvGSupportSkill.GetUseTP( userChar.GvGSupportSkillLv ).ToString();
				supportSkillView.useCountLabel.text = userChar.GvGSupportSkill.GetMaxUseNum( userChar.GvGSupportSkillLv ).ToString();
				supportSkillView.descriptionLabel.text = userChar.GvGSupportSkill.Description;
			}
			else
			{
				supportSkillView.SetEmpty();
				supportSkillView.nameLabel.text = SKILL_NONE;
			}
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init()
	{
		// The inspector lamp is the first entry and keeps its own sprite. One clone is added under
		// the grid for each remaining status page, so three pages give the original plus Lamp_1
		// and Lamp_2. Calling Init again appends further lamps.
		statusPageLampList.Add( statusPageLamp );
		for( int i=1; i<statusChangeList.Count; i++ )
		{
			// ランプ画像を生成.
			UISprite lamp = UnityEngine.Object.Instantiate<UISprite>( statusPageLamp );
			lamp.transform.SetParent( statusPageLampGrid.transform );
			// SetParent keeps world placement by default, so local position and scale are reset to
			// let the grid lay out clones like the original.
			lamp.transform.localPosition = Vector3.zero;
			lamp.transform.localScale = Vector3.one;
			lamp.name = "Lamp_"+i;
			lamp.spriteName = DISABLE_LAMP_SPRITE_NAME;
			statusPageLampList.Add( lamp );
		}
		// Asks the NGUI grid to rearrange its children, now including the new lamps.
		statusPageLampGrid.repositionNow = true;

		// All pages are hidden and then ShowStatus(0) shows the first one. showStatusIndex is
		// still -1 here on the first call, so ShowStatus restores nothing.
		for( int i=0; i<statusChangeList.Count; i++ )
		{
			statusChangeList[i].SetActive( false );
		}
		ShowStatus( 0 );
	}

	/// <summary>
	/// 起動時処理.
	/// </summary>
	void Awake()
	{
	}
	#endregion
}

/// <summary>
/// ギルドバトル、船選択.
/// </summary>
public class GuildBattlePartySelectMemberShip : MonoBehaviour
{
	#region 変数（Inspector）.
	
	/// <summary>
	/// インスペクタ設定.
	/// 船テクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture shipTexture;
	
	/// <summary>
	/// インスペクタ設定.
	/// 船Lv.
	/// </summary>
	[SerializeField]
	private UILabel shipLvLabel;
	
	/// <summary>
	/// インスペクタ設定.
	/// 船体力補正.
	/// </summary>
	[SerializeField]
	private UILabel hpLabel;
	
	/// <summary>
	/// インスペクタ設定.
	/// 船攻撃力補正.
	/// </summary>
	[SerializeField]
	private UILabel atkLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 船名.
	/// </summary>
	[SerializeField]
	private UILabel shipNameLabel;
	
	#endregion

	#region 関数.

	/// <summary>
	/// ステータスの設定.
	/// </summary>
	/// <param name="partyInfo">編成情報.</param>
	public void SetStatus( GuildBattlePartyPartyInfo partyInfo )
	{
		// Reads the ship from the party info. Level shows as Lv over MaxLv, such as "5/20", and HP
		// and attack corrections get a percent sign, so 15 gives "15%".
		TUserShip ship = partyInfo.ShipData;
		// Texture設定.
		string gvgTexturePath = AssetBundlePath.GetShipTexturePath( ship.ShipId );
		shipTexture.mainTexture = ResourceLoader.Load<Texture2D>( gvgTexturePath, true, false );
		shipLvLabel.text = ship.Lv + "/" + ship.MaxLv;
		shipNameLabel.text = ship.Name;
		hpLabel.text = ship.BaseHpCorrection + "%";
		atkLabel.text = ship.BaseAttackCorrection + "%";
	}
	#endregion
}

/// <summary>
/// 編成表示、編成欄スクロール内情報.
/// </summary>
public class GuildBattlePartySelectPartyObject : MonoBehaviour
{
	#region 変数（Inspector）.

	/// <summary>
	/// インスペクタ設定.
	/// 編成リーダーテクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture leaderCharTexture;

	/// <summary>
	/// インスペクタ設定.
	/// 船テクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture shipTexture;

	/// <summary>
	/// インスペクタ設定.
	/// 合計体力.
	/// </summary>
	[SerializeField]
	private UILabel hpLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 合計攻撃力.
	/// </summary>
	[SerializeField]
	private UILabel atkLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 合計コスト.
	/// </summary>
	[SerializeField]
	private UILabel costLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 編成名.
	/// </summary>
	[SerializeField]
	private UILabel partyNameLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 選択オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject selectedObject;

	/// <summary>
	/// インスペクタ設定.
	/// 本編成選択オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject gvgPartySelectedObject;

	/// <summary>
	/// インスペクタ設定.
	/// コピー先になっていることを知らせるオブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject copySelectedMessageObject;

	#endregion

	#region 変数.

	/// <summary>
	/// 編成ID.
	/// </summary>
	private int partyId = -1;

	#endregion

	#region プロパティ、参照.

	/// <summary>
	/// 編成ID.
	/// </summary>
	public int PartyId
	{
		get
		{
			return partyId;
		}
	}

	#endregion

	#region 関数.

	/// <summary>
	/// 選択表示更新.
	/// </summary>
	public void UpdateSelectedView()
	{
		// ギルドバトル本編成かどうか。
		bool isGVGParty = ( PartyId == GuildBattlePartyUI.Instance.UserInfo.SelectedPartyId );
		// 閲覧中のものかどうか。
		bool isSelecting = ( PartyId == GuildBattlePartyUI.Instance.SelectedPartyId );

		// 選択時.
		selectedObject.SetActive( isSelecting );
		// ギルドバトル本編成時.
		gvgPartySelectedObject.SetActive( isGVGParty );
	}

	/// <summary>
	/// コピー先の表示.
	/// </summary>
	public void SetCopyMessageActive( bool active )
	{
		// The caller decides which party is the copy target; this only toggles the notice.
		copySelectedMessageObject.SetActive( active );
	}

	/// <summary>
	/// 編成の選択時.
	/// </summary>
	public void OnSelectedParty()
	{
		// Forwards to the GuildBattlePartySelectPartyUI found on this object or an ancestor,
		// passing itself so the parent can read PartyId.
		base.gameObject.GetComponentInParent<GuildBattlePartySelectPartyUI>().OnSelectedParty( this );
	}

	/// <summary>
	/// ステータスの設定.
	/// </summary>
	/// <param name="info">Info.</param>
	public void SetStatus( GuildBattlePartyPartyInfo info )
	{
		// リーダーチャー取得.
		TUserChar leaderChar = info.GetLeaderChar();
		#region 存在しないリーダーチャーを使用中だった場合.
		// When the party's leader cannot be resolved, the user's leader, looked up through
		// LeaderCharIf in UserChars, is used instead. If that is absent too, the first non-null
		// character in the dictionary's enumeration order is used.
		if( leaderChar == null )
		{
			// 自分のリーダーを探す.
			if( BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey( BaseSingleton<UserDataManager>.Instance.User.LeaderCharIf ) )
			{
				leaderChar = BaseSingleton<UserDataManager>.Instance.UserChars[ BaseSingleton<UserDataManager>.Instance.User.LeaderCharIf ];
			}
			else
			{
				// なければ見つかったキャラを使用する.
				foreach( KeyValuePair<int, TUserChar> c in BaseSingleton<UserDataManager>.Instance.UserChars )
				{
					if( c.Value == null )
					{
						continue;
					}
					leaderChar = c.Value;
					break;
				}
			}
		}
		#endregion
		// Texture設定.
		string charTexturePath = AssetBundlePath.GetCharacterTexturePath( AssetBundlePath.CharacterTextureType.GvgSkill, leaderChar.CharId );
		// The leader and ship textures are loaded again on each call, from paths built from CharId
		// and the party's ShipId.
		leaderCharTexture.mainTexture = ResourceLoader.Load<Texture2D>( charTexturePath, true, false );

		// 船テクスチャ設定.
		string shipTexturePath = AssetBundlePath.GetShipTexturePath( info.ShipId );
		shipTexture.mainTexture = ResourceLoader.Load<Texture2D>( shipTexturePath, true, false );

		// パラメータ設定.
		hpLabel.text = info.TotalHp.ToString();
		atkLabel.text = info.TotalAttack.ToString();
		// Shows the party's total cost over the user's cost, so 85 and 100 give "85/100".
		costLabel.text = info.TotalCost + "/" + BaseSingleton<UserDataManager>.Instance.User.Cost;

		// 編成ID設定.
		partyId = info.PartyId;
		// 編成名.
		partyNameLabel.text = info.PartyName;
		// Parties with CanChanged true use the default name color, and the others use the
		// recommended color. Both colors come from the shared GuildBattlePartyUI instance.
		partyNameLabel.color = info.CanChanged ? GuildBattlePartyUI.Instance.PartyNameDefaultColor : GuildBattlePartyUI.Instance.PartyNameRecommendedColor;
	}

	#endregion
}

/// <summary>
/// ギルドバトル、編成、選択されている船のスキル情報表示.
/// </summary>
public class GuildBattlePartyShipSkillInfo : MonoBehaviour
{
	#region 変数.

	/// <summary>
	/// インスペクタ設定.
	/// 船名.
	/// </summary>
	[SerializeField]
	private UILabel dataNameLabel;

	/// <summary>
	/// インスペクタ設定.
	/// 説明.
	/// </summary>
	[SerializeField]
	private UILabel descriptionLabel;

	/// <summary>
	/// インスペクタ設定.
	/// スキル名の和属性背景色.
	/// </summary>
	[SerializeField]
	private UISprite skillNameBgSprite;

	/// <summary>
	/// インスペクタ設定.
	/// 船スキルの背景色.
	/// </summary>
	[SerializeField]
	private Color shipBgColor = new Color( 60, 150, 255, 128 ) / 255f;

	/// <summary>
	/// インスペクタ設定.
	/// 船スキルの文字色.
	/// </summary>
	[SerializeField]
	private Color shipLabelColor = new Color( 60, 150, 255, 128 ) / 255f;
	
	/// <summary>
	/// インスペクタ設定.
	/// パーツスキルの背景色.
	/// </summary>
	[SerializeField]
	private Color partsBgColor = new Color( 255, 200, 60, 128 ) / 255f;

	/// <summary>
	/// インスペクタ設定.
	/// パーツスキルの文字色.
	/// </summary>
	[SerializeField]
	private Color partsLabelColor = new Color( 255, 200, 60, 128 ) / 255f;

	/// <summary>
	/// ウィンドウ表示名（船）.
	/// </summary>
	private static readonly string SHIP_WINDOW_TITLE = "船スキル";

	/// <summary>
	/// ウィンドウ表示名（パーツ）.
	/// </summary>
	private static readonly string PARTS_WINDOW_TITLE = "パーツスキル";

	#endregion

	#region 関数.

	/// <summary>
	/// 船情報をセット.
	/// </summary>
	/// <param name='skill'>船スキル情報.</param>
	public void SetData( GuildBattlePartyPassiveSkillInfo skill )
	{
		// 非アクティブだったらグレー表示.
		UIWidget widget = base.gameObject.GetComponent<UIWidget>();
		// An active skill gets alpha 1 and an inactive one 0.5. With no UIWidget on this object,
		// no dimming is applied.
		if( widget != null )
		{
			widget.alpha = ( skill.IsActive ? 1f : 0.5f );
		}
		descriptionLabel.text = skill.SkillDescription;

		// スキルにより表示文言を切り替え.
		switch( skill.SkillType )
		{
		// Only the Parts and Ship types set the title and colors; any other type keeps whatever
		// the object showed before.
		case GuildBattlePartyPassiveSkillInfo.PassiveSkillType.Parts:
			dataNameLabel.text = PARTS_WINDOW_TITLE;
			skillNameBgSprite.color = partsBgColor;
			dataNameLabel.effectColor = partsLabelColor;
			break;
		case GuildBattlePartyPassiveSkillInfo.PassiveSkillType.Ship:
			dataNameLabel.text = SHIP_WINDOW_TITLE;
			skillNameBgSprite.color = shipBgColor;
			dataNameLabel.effectColor = shipLabelColor;
			break;
		}

		// The object is renamed from the numeric skill type and the skill id, so a type value of 1
		// with skill id 20 gives "_1_20".
		this.gameObject.name = "_" + (int)skill.SkillType + "_" + skill.SkillId;
	}

	#endregion
}

/// <summary>
/// ギルドバトル編成、ベース.
/// </summary>
public class GuildBattlePartyPageBase : MonoBehaviour
{
	#region 関数.

	/// <summary>
	/// シーン終了時.
	/// </summary>
	public virtual void OnSceneDisable()
	{
	}

	/// <summary>
	/// アクティブ設定.
	/// </summary>
	/// <param name='active'>アクティブ.</param>
	/// <param name='isBack'>戻る場合.</param>
	public virtual void SetPageActive( bool active, bool isBack )
	{
		// The default only toggles the GameObject and ignores isBack. The method is virtual, so
		// derived pages can add behavior for going back.
		base.gameObject.SetActive( active );
	}

	#endregion
}
