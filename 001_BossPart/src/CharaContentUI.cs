/*
 * Fills and controls one character cell in a character list. SetCharaInfo copies the name, level
 * or inheritance rate, rarity, element, potential and favorite marks from a TUserChar into the
 * widgets, and greys the cell out when it must not be pressed. LoadCharaImage and
 * ChangeContentOnSorting read the stored character, so SetCharaInfo must run first. Drag and press
 * events set flags on the parent list controller, and HideContent makes an off-screen cell almost
 * transparent until the next SetCharaInfo restores it.
 */
using UnityEngine;

/// <summary>
///　**一覧の要素コンテンツ表示部の制御
/// </summary>
public class CharaContentUI : MonoBehaviour
{
	#region 変数（インスペクタ指定）
	//要素イメージ
	public UITexture chara_image;
	//キャラクター名表示用ラベル
	public UILabel chara_name_lbl;
	//LvとMAXレベル表示用ラベル
	public UILabel lv_with_max_lbl;
	//成長段階表示用ラベル （+0等）
	public UILabel succession_num_lbl;
	//ソートしている項目のパラメータ表示用ラベル
	public UILabel sort_content_lbl;
	//Lvとナピスレティオプレイ切り替え用
	public UILabel lv_head_lbl;
	
	//コスト超え警告用
	public UISprite cost_over_sp;
	//レア度表示用Sprite
	public UISprite rare_sp;
	//属性表示用Sprite
	public UISprite element_sp;
	//背景表示用Sprite
	public UISprite back_sp;
	//ポテンシャル
	public UISprite potential_sp;
	//お気に入り
	public UISprite favorite_sp;

	public UILabel hp_lbl;
	public UILabel atk_lbl;
	//クエストスキル表示用ラベル
	public UILabel mission_skill_lbl;
	//オーバーロードスキル表示用ラベル
	public UILabel gvg_skill_lbl;

	//コンテンツのボタン
	public UIButton btn;
	
	//選択枠表示用Sprite
	public UISprite selected_sp;
	//限界突破済みマークSprite
	public UISprite max_sp;
	
	public GameObject cost_caption_sp;
	public GameObject hp_caption_sp;
	public GameObject atk_caption_sp;

	//選択不可時にグレーアウトさせる
	public GameObject grayOut;

	/// <summary>
	/// HideInInspector covers only chara_selected; compose_material below stays visible in the
	/// Inspector.
	/// </summary>
	[HideInInspector]
	public bool chara_selected = false;		//このコンテンツが選択されているかどうか
	/// <summary>
	/// SetCharaInfo does not write this field, because its parameter of the same name shadows it.
	/// </summary>
	public bool compose_material = false;	//合成素材として選択可能かどうか

	//親GameObjectのClass
	[HideInInspector]
	public CharaListViewController m_parentClass = null;
	/// <summary>
	/// Enabled by SetCharaInfo and disabled by HideContent.
	/// </summary>
	public NGuiEventsToPlaymakerFsmEvents ngui_to_playmaker;
	public UIWidget uiwidget;
	//開発ビルドかどうか
	private bool m_bIsDebug = false;

	/// <summary>
	/// Enable state from the previous SetCharaInfo call; the grey-out colours change only when this
	/// value flips.
	/// </summary>
	public bool m_buttonEnable = true;

    #endregion

    //渡されたデータ
    private TUserChar chara_info;
	/// <summary>
	/// Null until SetCharaInfo has run.
	/// </summary>
	public TUserChar CharaInfo { get { return chara_info; } }

	#region 毎フレームの呼び出し処理
	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake ()
	{
		// Gates the null-parent logs in OnDrag and OnPress.
		m_bIsDebug = Debug.isDebugBuild;
	}
	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		if (!chara_name_lbl) {
			chara_name_lbl.text = string.Empty;
		}
		if (!lv_with_max_lbl) {
			lv_with_max_lbl.text = string.Empty;
		}
		if (!succession_num_lbl) {
			succession_num_lbl.text = string.Empty;
		}
		if (!sort_content_lbl) {
			sort_content_lbl.text = string.Empty;
		}
		if (!chara_image) {
			chara_image.mainTexture = null;
		}
	}

	public void SetCharaInfo(TUserChar data, bool compose_material, bool button_enable, bool status_max = false)
	{
		chara_info = data;

		chara_name_lbl.text = data.Name;
		uiwidget.alpha = 1.0f;

		//合成素材選択時とその他で表示切り替え
		if (compose_material) {
			if (lv_head_lbl != null) {
				lv_head_lbl.gameObject.SetActive(false) ;
			}
			// Shows the inheritance rate instead of the level, e.g. ComposeValue 25 shows 継承率25%;
			// a favorite character is then forced to be unpressable.
			lv_with_max_lbl.text = "継承率" + data.ComposeValue + "%";

			// 合成時は、お気に入り状態のものはキャラクターボタンをグレーアウトさせ、押せないようにする。
			if (data.Favorite != 0)
				button_enable = false;
		}
		else {
			if (lv_head_lbl != null) {
				lv_head_lbl.gameObject.SetActive(true) ;
			}
			//Lv表示はキャラ毎に最大レベルが異なるので分けて表示
			lv_with_max_lbl.text = data.Lv + "/" + data.NowMaxLv;
		}
		
		//合成数
		succession_num_lbl.text = "(+" + data.Plus + ")";
		
		//レア度表示
		rare_sp.enabled = true;
		// Sprite names are built by concatenation, e.g. rarity 3 gives chara_rank03.
		rare_sp.spriteName = "chara_rank0" + data.Rarity;

		//キャラの属性アイコン
		element_sp.enabled = true;
		element_sp.spriteName = "type_icon_" + data.ElementInitial;

		//背景表示
		back_sp.enabled = true;
		back_sp.spriteName = "chara_back5" + data.ElementInitial;

        // キャラポテンシャル表示
        if (data.HasCharPotential)
        {
            potential_sp.enabled = true;
            potential_sp.spriteName = "PotentialIcon_Lv0" + data.PotentialLv;
        }
        else
        {
            potential_sp.enabled = false;
        }

		//ユーザーが保存しているキャラクターのお気に入りマーク
		if (data.Favorite != 0) {
			favorite_sp.gameObject.SetActive(true);
		} else {
			favorite_sp.gameObject.SetActive(false);
		}

		//コスト関係
		cost_over_sp.enabled = false;	//初期状態では非表示

		//畳み込んである選択枠を解除する
		SelectedChara(false);

		//プレイメイカーの呼び出しを開始
		ngui_to_playmaker.enabled = true;

		//限界突破済みの場合にはMAXマークを表示
		max_sp.enabled = status_max;

		//ボタン押下可能かどうか
		if (!button_enable) {
			//ボタン押下できない場合にはタッチに反応しないようにする
			if (m_buttonEnable == true) {
				// Runs only on the change from enabled to disabled: the overlay is shown and the
				// UIButton on this object is tinted half grey.
				grayOut.SetActive(true) ;

				UIButton tmpButton ;
				tmpButton = this.gameObject.GetComponent<UIButton> () ;
				tmpButton.defaultColor = new Color(0.5f , 0.5f , 0.5f ) ;
				tmpButton.hover = new Color(0.5f , 0.5f , 0.5f ) ;
			}
		}
		else {
			// On the change back, the overlay is hidden and white is restored on btn.
			if (m_buttonEnable == false) {
				grayOut.SetActive(false) ;

				UIButton tmpButton ;
				tmpButton = btn ;
				tmpButton.defaultColor = new Color(1.0f , 1.0f , 1.0f ) ;
				tmpButton.hover = new Color(1.0f , 1.0f , 1.0f ) ;
			}
		}
		// Saved so the next call can tell whether the state changed.
		m_buttonEnable = button_enable ;	//変更前の値を保存しておく
    }

	/// <summary>
	/// Needs SetCharaInfo first, because the image is looked up by the stored CharId.
	/// </summary>
	public void LoadCharaImage()
	{
		//画像は外部から参照しているのでテクスチャをここで立ち上げることはしない
		chara_image.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.LoadImage(AssetBundlePath.CharacterTextureType.Icon, chara_info.CharId);
	}
	
	/// <summary>
	/// 選択状態の切替(拘束などで外部からは呼ばずに変数をセットするだけに変更)
	/// </summary>
	public void SelectedChara(bool selected)
	{
		selected_sp.enabled = selected;
		chara_selected = selected;
	}

	//ドラッグイベント
	void OnDrag(Vector2 delta)
	{
		//初期化できていないと描画位置を変えられない
		if(m_parentClass == null) {
			if(m_bIsDebug) {
				Debug.Log("OnDrag m_parentClass is null.");
			}
			return;
		}

		//OnPressはしないが、ドラッグはしている状態
		//OnDragが呼び出される場合のみ
		m_parentClass.btn_pushing_time = 0.0f;
		// A drag clears the parent's press timer and marks the icon as moving; OnPress(true)
		// clears that flag again.
		m_parentClass.m_iconMove = true;
	}
	void OnPress(bool isDown)
	{
		if(isDown) {
			//初期化できていないと描画位置を変えられない
			if(m_parentClass == null) {
				if(m_bIsDebug) {
					Debug.Log("OnPress m_parentClass is null.");
				}
				return;
			}
			//ボタンを押したがドラッグはしていない状態
			m_parentClass.m_iconMove = false;
		}
		else {
			// When a disabled cell is released, its grey overlay is shown again.
			if (m_buttonEnable == false) {
				grayOut.SetActive(true) ;
			}
		}
	}
	
	/// <summary>
	/// ボーダーからはみ出している時にキャラクターの描画を消す
	/// </summary>
	public void HideContent()
	{
		//表示させない。
		uiwidget.alpha = 0.004f;
		
		//シナリオ調査用に画面から消えているキャラクター一覧を表示させないようにする。
		ngui_to_playmaker.enabled = false ;
	}
	
	/// <summary>
	/// キャラクター一覧をソートしたタイプに合わせてコンテンツを変更
	/// </summary>
	public void ChangeContentOnSorting(string sort_category)
	{
		// HP and ATK show that stat with its caption; any other key, null included, falls back to
		// cost.
		switch (sort_category)
		{
		case "HP":
			cost_caption_sp.SetActive(false);
			hp_caption_sp.SetActive(true);
			atk_caption_sp.SetActive(false);
			sort_content_lbl.text = chara_info.Hp.ToString();
			break;
		case "ATK":
			cost_caption_sp.SetActive(false);
			hp_caption_sp.SetActive(false);
			atk_caption_sp.SetActive(true);
			sort_content_lbl.text = chara_info.Attack.ToString();
			break;
		default:
			cost_caption_sp.SetActive(true);
			hp_caption_sp.SetActive(false);
			atk_caption_sp.SetActive(false);
			sort_content_lbl.text = chara_info.Cost.ToString();
			break;
		}
	}
}
