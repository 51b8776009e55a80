/*
 * Runs the story scene. It loads the story rows for one sheet, or for a chapter stage, from master
 * data, downloads each character's full-size image, and then steps through the rows one tap at a
 * time. Awake reads the sheet id and the destination from the current page arguments, and OnEnable
 * queries master data. The query callback builds the texture dictionary and starts
 * GetTextureDataAction, which hands over to StoryEventAction when loading ends. StoryEventAction
 * advances nowStoryIndex, moves or fades characters through StoryCharacter, applies background,
 * sound, fade and shake effects, and writes the line. OnPress, the skip and OK buttons and Update
 * read and clear the shared busy flags, and leaving a finished or skipped story goes through
 * StorySceneChange.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
/**
 * ストーリー画面のコントロールクラス
 **/
public class StoryViewController : BaseViewController
{
	// ストーリーシーンシート番号
	public enum Enum_Story_Type
	{
		BEFORE_QUEST = 1,
		AFTER_QUEST  = 2,
		START_MISSION = 3,
	}
	/**
	 * インスタンス格納
	 **/
	private static StoryViewController instance;
	/// <summary>
	/// Holds the most recently awakened controller. Awake assigns it and nothing in this class
	/// clears it.
	/// </summary>
	public static StoryViewController Instance { get {return instance;} }
	/**
	 * キャラポジション　キャラクターが最大４名表示可能な為、シーン側で４つ配置しておく
	 **/
	[SerializeField]	private GameObject[]		charPositions;
	/// <summary>
	/// Four scene objects are expected, one for each of the four character slots in a row's
	/// CharaTalkIdList.
	/// </summary>
	public	  GameObject[] CharPositions { get {return charPositions;} }
	/**
	 * メッセージ送り用アニメーション
	 */
	[SerializeField] private Animation messageWindowArrow;
	/// <summary>
	/// StoryEventAction plays this clip when the next row has not been reached before, by comparing
	/// against readStoryIndex. The READED clip plays when a row is revisited.
	/// </summary>
	private static readonly string MESSAGE_ARROW_ANIM_DEFAULT = "Common_MessageWindow_Arrow";
	private static readonly string MESSAGE_ARROW_ANIM_READED = "Common_MessageWindow_ArrowReaded";

	/**
	 * ストーリーシート内の演出パラメータ定数
	 **/
	private const int		DEFINE_POPUP_MESSAGE					= 99;      // 特殊処理：ポップアップを使用
	private const int 		DEFINE_DEPTH_FORWARD 					= 2;
	private const int 		DEFINE_DEPTH_REAR 						= 1;
	/// <summary>
	/// Sentinel for "no previous row". CharaAction uses it as befChara on the first row, so every
	/// non-speaker takes the RGB down clip.
	/// </summary>
	private const int 		DEFINE_TALK_CHAR_ID						= -99;	   // 特殊処理：なし
	/// <summary>
	/// StoryEventAction uses this size when Cutin_Object_Id is 0. Any other value is used directly
	/// as the font size.
	/// </summary>
	private const int 		DEFINE_BASE_FONT_SIZE 					= 26;	   // セリフテキストの初期フォントサイズ
	private readonly string CHARA_ANIMATION_RGBDOWN_STRING         	= "Story_Chara_RGB_Down";
	private readonly string CHARA_ANIMATION_RGBUP_STRING         	= "Story_Chara_RGB_Up";
	private readonly string CHARA_ANIMATION_DEFAULT_STRING         	= "Story_Chara_RGB_128";
	private readonly string CHARA_ANIMATION_DEFAULT_ON_STRING      	= "Story_Chara_RGB_255";
	/// <summary>
	/// Prefix completed with a two-digit Cutin_Object_Category. For example, category 3 gives
	/// Story_Chara_Action_03.
	/// </summary>
	private readonly string CHARA_ANIMATION_ACTION					= "Story_Chara_Action_";
	/// <summary>
	/// Completed with a two-digit Fade_Id. For example, Fade_Id 1 gives Story_FadeColor_01.
	/// </summary>
	private readonly string DISPLAY_FADE_COLOR_STRING				= "Story_FadeColor_";
	/// <summary>
	/// Completed with a two-digit Shake_Id when it is above 0. Otherwise the None clip below plays.
	/// </summary>
	private readonly string DISPLAY_SHAKE_STRING					= "Story_StoryPanel_Shake_";
	private readonly string DISPLAY_SHAKE_OFFSET_STRING				= "Story_StoryPanel_Shake_None";
	/// <summary>
	/// Completed with Filter_Color when it parses as an integer, so "7" gives
	/// Story_FadeChangeScreen_07. Otherwise it is completed with Default.
	/// </summary>
	private readonly string DISPLAY_FADE_CHANGE_STRING				= "Story_FadeChangeScreen_";
	
	private const string 	WINDOW_ANIMATION_OPEN					= "Common_MessageWindow_Open";
	private const string 	WINDOW_ANIMATION_CLOSE					= "Common_MessageWindow_Close";
	private const string 	POPUP_ANIMATION_OPEN					= "Common_PopUpWindow_Open";		// ポップアップモーダル
	private const string 	POPUP_ANIMATION_CLOSE					= "Common_PopUpWindow_Close";		// ポップアップモーダル
  	/// <summary>
  	/// AnimationWait treats the end of this clip specially. It blocks further taps and, outside
  	/// chapter-only mode, starts StorySceneChange.
  	/// </summary>
  	private const string	OPENING_ANIMATION						= "Story_OPPanel_Open";			
	
	/// <summary>
	/// The tag must be followed by exactly two digits giving characters per second. Only the text
	/// before the tag is shown, and anything after the two digits is dropped.
	/// </summary>
	private const string 	STRING_TYPE_WRITER 						= "<MessageSpeed>";
	/// <summary>
	/// PlayChapter expects &lt;Scenario&gt;, &lt;Title&gt; and &lt;SubTitle&gt; in that order. Each
	/// label takes the text up to the next tag.
	/// </summary>
	private const string 	STRING_TYPE_SCENARIO 					= "<Scenario>";
	private const string 	STRING_TYPE_TITLE   					= "<Title>";
	private const string 	STRING_TYPE_SUBTITLE					= "<SubTitle>";
	// タイプライター無効を示す値
	private const int		TYPEWRITE_DISABLED_POS					= -1;
  	
	// ※シーン間の連携用
	private string story_id = string.Empty;                 	// ストーリーシートID
  	/// <summary>
  	/// Filled from pageArgs[10] in Awake. The value Communication selects the mission connect
  	/// webview in StorySceneChange.
  	/// </summary>
  	private string next_scene = string.Empty;
	/// <summary>
	/// Filled from pageArgs[11]. A value containing '/' is appended to BaseURL as a webview path;
	/// otherwise it is passed to ChangeSceneAsync.
	/// </summary>
	private string next_page = string.Empty;
	
	/**
	 * Usually Attribute 
	 **/
	#region inspector
		/**
		 * テキスト系
		 **/	
		public UILabel 				StoryText;				// ストーリーメッセージ
		public UILabel				CharNameText;			// 発言キャラクター名
		public UILabel				PopUpText;				// ポップアップテキスト
		
		/**
		 * テクスチャ系
		 **/
		public UITexture			BackGroundTexture;		// 背景テクスチャ
		/// <summary>
		/// Needs UISprite, Animation and AnimatedAlpha components. GetFadeColor tints it, and
		/// StoryEventAction plays the Fade_Id clips on it.
		/// </summary>
		public GameObject 			BackGroundFadeColor;
		/// <summary>
		/// Needs an Animation component. A shake clip or the None clip is played on it for every
		/// spoken row.
		/// </summary>
		public GameObject			DisplayShake;

		public GameObject			PopUpWindow;					// ポップアップウインドウ
		public GameObject			TextWindow;						// テキスト表示用ウインドウ
		public GameObject			OkButton;
		public GameObject			SkipButton;
		/// <summary>
		/// Needs an Animation component. StoryEventAction activates it and plays a fade-change clip
		/// on every row.
		/// </summary>
		public GameObject			Bg_FadeInOut;					// シーン切り替え時のフェードオブジェクト
  		
		/**
		 * Contorol 
		 **/
		public PlayMakerFSM			fsm;							// ファイナル用FSM
		/// <summary>
		/// Enabled only for rows that contain &lt;MessageSpeed&gt;. OnPress clears IsUpdate before
		/// Reset, and Update sets it again every frame.
		/// </summary>
		public TypewriterEffect 	TypeWriterMode;					// テキスト送り機能
		public GameObject 			StoryPanelObj;					// ストーリーパネル
		public GameObject 			OpeningPanelObj;				// Op用パネル
		public GameObject			NameObject;						// 発言キャラ名前部分
		
		public GameObject			LoadingObject;					// ロード画面オブジェクト
		public GameObject			OpAnimeObject;
	
		/// <summary>
		/// Holds the IndexOf result for the tag, so -1 means no typewriter for the row. OnPress
		/// treats a value above 0 as a typewriter line that may still be running.
		/// </summary>
		public int				    type_writer_pos;				// タイプライター位置  タグ <MessageSpeed> 高速化実装用
		
		public UILabel				Scenario_Label;					// シナリオテキストラベル		
		public UILabel              Title_Label;					// タイトルテキストラベル
  		public UILabel              Subtitle_Label;					// サブタイトルテキストラベル	
		/// <summary>
		/// Disabled whenever a scene change begins, at the same time as UICamera.fallThrough is
		/// cleared, so no further taps arrive.
		/// </summary>
		public BoxCollider          skipCollider;
	#endregion
	/**
	 * InnerParams 
	 **/
	private  string							storyDisplayText;					// タイプライター表示用セリフ
	/// <summary>
	/// The text before the tag after &lt;username&gt; replacement. OnPress compares the label with
	/// it to tell whether the typewriter line has finished.
	/// </summary>
	private  string							prepareText;						// タイプライター表示前のメッセージテキスト
	// フラグ
	private  bool							chapterAnimationFlgBegin;			// チャプターアニメーション再生フラグ
	/// <summary>
	/// Starts at -1 before the first row. StoryEventAction moves it by one, and it equals the row
	/// count once the sheet has run past its last row.
	/// </summary>
	private  int							nowStoryIndex;						// 現在のストーリー番号
	/// <summary>
	/// Set on the last row and past the end. OnPress checks it before animationFlg, so the next tap
	/// changes scene.
	/// </summary>
	private  bool 							oneStoryEndFLG;						// 終了フラグ
	/// <summary>
	/// Stays true after a popup row until OnOkButton clears it, which keeps OnPress from advancing.
	/// </summary>
	private  bool							animationFlg;						// アニメーション中フラグ
	/// <summary>
	/// CharaAction sets this flag itself before returning, so StoryEventAction's wait on it ends
	/// without yielding a frame.
	/// </summary>
	private  bool							charaActionFlg;						// キャラアニメーション中フラグ
	private  bool 							popupActionFlg;						// ポップアップ中フラグ
	/// <summary>
	/// Copied from each row's Fade_Id. Update resets it to 0 in the first frame in which any
	/// character passes its checks, and fades every such character out when the value is 2. The
	/// initial -1 is nonzero too, so it is reset the same way.
	/// </summary>
	private  int							flashAnimationId = -1;				// フラッシュアニメーション指定
	/// <summary>
	/// Set once by OnSkipButton and never cleared in this class. OnOkButton checks it to finish a
	/// skip that stopped on a popup.
	/// </summary>
	private  bool 							skipActionFlg;						// スキップ実行中フラグ
	/// <summary>
	/// Set when a transition starts. OnPress ignores presses while it is true, and OnEnable clears
	/// it.
	/// </summary>
	private  bool 							scenechange;						// タップの重ね押し防止
	// マスターパラメータフィールド群
	MQuestStory								befstorydata;
	MQuestStory								storydata;
	/// <summary>
	/// Replaced by the query result list in StoryInitialization.
	/// </summary>
	private  List<MQuestStory>				MasterQuestStoryList = new List<MQuestStory>();
	private  string							userName;
  
	/// <summary>
	/// Keyed by character id, with one inactive UITexture child for each distinct id above 0 found
	/// in the first four slots of any row. GetTextureDataAction fills in the downloaded textures.
	/// </summary>
	public	 Dictionary<int,UITexture>		StoryTextureDictionary = new Dictionary<int,UITexture>();
	/// <summary>
	/// Position in the dictionary currently being downloaded. It starts at -1 so that the first
	/// pass works on index 0.
	/// </summary>
	private  int             				GetTextureDictionaryIndex;
 
	/// <summary>
	/// Copy of every current pageArgs entry in order, so StorySceneChange can read indices 1 to 4
	/// from it.
	/// </summary>
	public   List<object> 					SendNextSceneArgs = new List<object>(); // 次のシーン用引数データ  
	
	
	System.Action<string> errorAction;
	#region  初期化関連
		public bool NowLoading { get; private set; }
		/**
		 * シーン初期化
		 **/
		private int readStoryIndex = -1;
		
		/// <summary>
		/// Receives presses because OnEnable makes this object UICamera.fallThrough. Checks run in
		/// priority order. Chapter-only mode leaves on any press event. A pending transition or a
		/// sliding character swallows the press. A finished story starts the transition. Only when
		/// every busy flag is clear and the row index is valid does the press either complete a
		/// running typewriter line or advance to the next row.
		/// </summary>
		private void OnPress(bool pressed)
		{
			// チャプター再生専用処理
			if (StoryManager.instance.IsChapterPlayOnly)
			{
				// This runs before the pressed check, so a release event also leaves for the back
				// URL.
				BaseSingleton<GameWork>.Instance.simple_webview_url = StoryManager.BackURL;
				TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
				return;
			}
			
			if(pressed)
			{
				//　スキップ中は何もしない　
				if (scenechange)
				{
					return;
				}
				
				// キャラアニメーション中は処理しない
				if (StoryCharacter.IsCharSlideAnimation())
				{
					return;
				}
				//　ストーリー終了後のタップで画面遷移
				if(oneStoryEndFLG && !scenechange)
				{
					// Clearing fallThrough and the skip collider stops further taps from reaching
					// this object during the transition.
					UICamera.fallThrough = null;
					skipCollider.enabled = false;
					scenechange = true;
					//　クエスト遷移
	  					StorySceneChange();
	  						return;
				}
				//　一定以上のストーリーのアニメーション中はスルー
				if(!animationFlg && !popupActionFlg && !skipActionFlg && nowStoryIndex>=0 && storydata!=null && nowStoryIndex < MasterQuestStoryList.Count )
				{
					// A line counts as still typing while the label differs from prepareText and
					// the tag sits after at least one character. Example: for "Hi<MessageSpeed>15"
					// the position is 2, so a tap at that point shows "Hi" at once and sets the
					// position to -1, and the following tap advances.
					if( prepareText != StoryText.text && type_writer_pos > 0 )
                    {
						DebugUtils.Log("文字送り機能なし");
                        // タイプライター中なら前回セリフを表示する
                        TypeWriterMode.enabled = false;
                        StoryText.text = prepareText;
						type_writer_pos = TYPEWRITE_DISABLED_POS;
                    }
                    else
                    {
                    	// Clearing IsUpdate before Reset keeps the typewriter still until the next
                    	// Update sets it again. StoryEventAction then writes the new line.
                    	TypeWriterMode.IsUpdate = false;
						StoryText.text = string.Empty;
       	   				TypeWriterMode.Reset();
					
						StartCoroutine(StoryEventAction());
                    }
				}
			}
		}
		
		private BaseMasterModelList<MQuestStory> mQuestStoryList;
	  
		/// <summary>
		/// Unity calls Awake before OnEnable, so story_id is set here before OnEnable queries with
		/// it. pageArgs entries 5, 10 and 11 hold the sheet id, next scene and next page, and a
		/// null entry becomes an empty string.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			instance = this;
			storydata = null;
			type_writer_pos = TYPEWRITE_DISABLED_POS;
			if ( StoryManager.instance.IsChapterPlayOnly )
			{
				// チャプター再生専用処理では引数にストーリーシートIDが無い
			}
			else
			{
				story_id = (MyPageSceneManager.GetCurrentScene().pageArgs[5] == null) ? string.Empty : MyPageSceneManager.GetCurrentScene().pageArgs[5] as string;
				next_scene = (MyPageSceneManager.GetCurrentScene().pageArgs[10] == null) ? string.Empty : MyPageSceneManager.GetCurrentScene().pageArgs[10] as string;
				next_page = (MyPageSceneManager.GetCurrentScene().pageArgs[11] == null) ? string.Empty : MyPageSceneManager.GetCurrentScene().pageArgs[11] as string;
				BaseSingleton<GameWork>.Instance.simple_webview_url = next_page; // 失敗した選択肢からの次画面遷移
			}
			// Resets StoryCharacter's shared state before any row creates characters.
			StoryCharacter.InitCharacter();
			this.enabled = true;
			chapterAnimationFlgBegin = false;
		}

		/// <summary>
		/// Calls errorAction when it is set, clears NowLoading, and then always throws, so the
		/// caller never continues past it.
		/// </summary>
		private void Error(string result)
		{
			if( errorAction != null )			errorAction( result );
			NowLoading = false;
			throw new UnityException( "UserDataManager Connected Exception :" + result );
		}
		/// <summary>
		/// Every enable resets scenechange, routes unhandled taps to this object and issues a new
		/// query. The callback runs once mQuestStoryList is filled. Chapter-only mode queries by
		/// ChapterStageId; otherwise the query uses story_id.
		/// </summary>
		protected override void OnEnable()
		{
			scenechange = false;
			UICamera.fallThrough = this.gameObject;
			if( StoryManager.instance.IsChapterPlayOnly )
			{
				mQuestStoryList = new BaseMasterModelList<MQuestStory>();
				MasterDataManager.Instance.Query<MQuestStory>( MQuestStory.SelectQueryByStageId( StoryManager.ChapterStageId.ToString() ), StoryChapterInitialization, mQuestStoryList );
			}
			else
			{
				mQuestStoryList = new BaseMasterModelList<MQuestStory>();
				MasterDataManager.Instance.Query<MQuestStory>( MQuestStory.SelectQuery( story_id ), StoryInitialization, mQuestStoryList );
			}
		}
		
		/// <summary>
		/// Ends the shared StoryCharacter state, then releases assets that are no longer
		/// referenced.
		/// </summary>
		void OnDestroy()
		{
			StoryCharacter.OnStoryEnd();
			Resources.UnloadUnusedAssets();
		}
		
		void OnDisable()
		{
		}
		
	
		/// <summary>
		/// Plays the opening for the first row whose text contains &lt;Scenario&gt;. When no row
		/// contains it, nothing is shown and no scene change is started here.
		/// </summary>
		private void StoryChapterInitialization()
		{
			for( int j=0; j<mQuestStoryList.Data.Count; j++ )
			{
				if( mQuestStoryList.Data[j].Talk_Text.IndexOf( STRING_TYPE_SCENARIO ) >= 0 )
				{
					PlayChapter( mQuestStoryList.Data[j].Talk_Text );
					break;
				}
			}
		}
		/// <summary>
		/// Query callback for normal mode. An empty result sends the player to the error page.
		/// Otherwise it shows the first row's background, decides whether the chapter opening
		/// applies, creates one placeholder texture per distinct character id, resets the playback
		/// flags and starts the download coroutine.
		/// </summary>
		private void StoryInitialization()
		{
			GetTextureDictionaryIndex = -1;
			StoryTextureDictionary.Clear();
			
			// ストーリーデータ取得処理
			MasterQuestStoryList = mQuestStoryList.Data;
  			
			if (MasterQuestStoryList.Count<=0)
			{
				BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.ErrorPageURL;
				TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
				return;
			}
			
			// バックグラウンド背景テクスチャを最初にMasterQuestStoryList[0]から取得
			BackGroundTexture.mainTexture = ResourceLoader.Load<Texture2D>( "Textures/bg/" + MasterQuestStoryList[0].Background );
			
			// ストーリーキャラが参照するテクスチャデータ辞書の準備
			for(int i=0; i<MasterQuestStoryList.Count; i++)
            {
                // The chapter opening is flagged when a row with Scene_No 0 has a Stage_Id equal
                // to story_id. Once the flag is set, later rows skip this check.
                if (MasterQuestStoryList[i].Scene_No == 0 && !chapterAnimationFlgBegin)
                {
                    if (story_id == MasterQuestStoryList[i].Stage_Id.ToString())
                    {
                        chapterAnimationFlgBegin = true;
                    }
                }
                
				// Example: rows with slots [3,0,5,0] and [5,7,0,0] create entries for 3, 5 and 7,
				// each only once. Ids of 0 or less are ignored.
				for(int j=0; j<4; j++)
                {
					if (MasterQuestStoryList[i].CharaTalkIdList[j] > 0 && !StoryTextureDictionary.ContainsKey(MasterQuestStoryList[i].CharaTalkIdList[j]))
                    {
						// The GameObject is named after the character id and kept inactive under
						// this object.
						UITexture talkTex = new GameObject(MasterQuestStoryList[i].CharaTalkIdList[j].ToString()).AddComponent<UITexture>();
						talkTex.transform.parent = this.gameObject.transform;
						talkTex.gameObject.SetActive(false);
						StoryTextureDictionary.Add(MasterQuestStoryList[i].CharaTalkIdList[j], talkTex);
                    }
                }
            }

			// 関数が参照するフィールドを事前に初期化
			nowStoryIndex = -1;
			oneStoryEndFLG = false;
			popupActionFlg = false;
			animationFlg   = false;
			charaActionFlg = false;
			skipActionFlg = false;
			befstorydata = null;

			// Without loaded user data, <username> is replaced by an empty string.
			if (BaseSingleton<UserDataManager>.Instance.User == null)
			{
				UnityEngine.Debug.Log("Non UserData");
				userName = string.Empty;
			}
			else
			{
				userName = BaseSingleton<UserDataManager>.Instance.User.Name;
			}
				StartCoroutine(GetTextureDataAction());
		}
		
		
		/// <summary>
		/// Downloads one character image per pass and pairs Keys and Values by the same index,
		/// which works because a Dictionary enumerates both in matching order. With 3 entries it
		/// fetches indices 0, 1 and 2, and after index 2 meets Count - 1 it starts
		/// StoryEventAction. An empty dictionary finishes on the first pass because 0 &gt;= -1.
		/// When the chapter opening is flagged, no image is downloaded and playback starts at once.
		/// </summary>
		private IEnumerator GetTextureDataAction()
		{
			while (true)
			{
				GetTextureDictionaryIndex++;
				int[] keyArray = StoryTextureDictionary.Keys.ToArray();

				//　チャプターアニメーション再生
				if(chapterAnimationFlgBegin)
				{
					chapterAnimationFlgBegin = false;
					LoadingObject.SetActive(false);
					StartCoroutine(StoryEventAction());
					yield break;
				}
				//　キャラクターテクスチャ取得
				else if(keyArray.Length>0)
				{
					// Each image is requested from ImageHostURL under character/fullsize, named by
					// the character id with a .png extension.
					string keyStr = keyArray[GetTextureDictionaryIndex].ToString();
					string path = EnvironmentConfig.ImageHostURL + "/character/fullsize/" +keyStr+ ".png";
				
					using( WWW www = new WWW(path) )
					{
						yield return www;
					
						// A failed download leaves that character without a texture instead of
						// stopping the loop.
						if( string.IsNullOrEmpty(www.error) )
						{
							StoryTextureDictionary.Values.ToArray()[GetTextureDictionaryIndex].mainTexture = www.texture;
						}
						else
						{
							StoryTextureDictionary.Values.ToArray()[GetTextureDictionaryIndex].mainTexture = null;
						}
					}
				
					// Each download is followed by a 0.2 second pause and an unload of
					// unreferenced assets before the next id is fetched.
					yield return new WaitForSeconds(0.2f);
					Resources.UnloadUnusedAssets();
				}

				if( GetTextureDictionaryIndex >= (StoryTextureDictionary.Count -1) )
				{
					LoadingObject.SetActive(false);
					StartCoroutine(StoryEventAction());
	  				yield break;
				}
			}
		}
		#endregion
	#region チャプター専用オープニング
		/// <summary>
		/// Worked example for "&lt;Scenario&gt;S&lt;Title&gt;T&lt;SubTitle&gt;U". &lt;Title&gt; is
		/// at 11, so the scenario is Substring(10, 1) = "S". &lt;SubTitle&gt; is at 19, so the
		/// title is Substring(18, 1) = "T". The subtitle runs from 29 to the end and is "U". All
		/// three tags must be present in this order; otherwise a length goes negative and Substring
		/// throws.
		/// </summary>
		private void PlayChapter( string text )
		{
			int indexScenario	= text.IndexOf( STRING_TYPE_SCENARIO );
			int indexTitle		= text.IndexOf( STRING_TYPE_TITLE );
			Scenario_Label.text			= text.Substring( indexScenario + STRING_TYPE_SCENARIO.Length, indexTitle - (indexScenario + STRING_TYPE_SCENARIO.Length ));

			indexScenario		= indexTitle;
			indexTitle			= text.IndexOf( STRING_TYPE_SUBTITLE );
			Title_Label.text	= text.Substring( indexScenario + STRING_TYPE_TITLE.Length, indexTitle - (indexScenario + STRING_TYPE_TITLE.Length ));

			indexScenario		= indexTitle;
			indexTitle			= text.Length;
			Subtitle_Label.text	= text.Substring( indexScenario + STRING_TYPE_SUBTITLE.Length, indexTitle - (indexScenario + STRING_TYPE_SUBTITLE.Length ));
			OpeningPanelObj.SetActive( true );
			StoryPanelObj.SetActive( false );
			StartCoroutine(OpeningAnimation());
		}
	
		/// <summary>
		/// Called for every row from StoryEventAction. It plays the chapter opening only when the
		/// row text starts with &lt;Scenario&gt; and story_id equals the row's Id. Otherwise it
		/// shows the story panel and hides the opening panel.
		/// </summary>
		private void OpeningAction()
		{
			int index = storydata.Talk_Text.IndexOf( STRING_TYPE_SCENARIO );
			if( index == 0 && story_id == storydata.Id.ToString() )
			{
				PlayChapter( storydata.Talk_Text );
				return;
			}

			StoryPanelObj.SetActive( true );
			OpeningPanelObj.SetActive( false );
		}
		
		/// <summary>
		/// AnimationWait runs to completion first, and for this clip it already blocks input and,
		/// outside chapter-only mode, calls StorySceneChange. Only after that does this coroutine
		/// either leave for the back URL or start StoryEventAction.
		/// </summary>
		IEnumerator OpeningAnimation()
		{
			Animation opAnimation = OpAnimeObject.GetComponent<Animation>();
			opAnimation.wrapMode = WrapMode.Default;
			yield return StartCoroutine(AnimationWait(OPENING_ANIMATION, opAnimation));

			if(StoryManager.instance.IsChapterPlayOnly)
			{
				// チャプター用の処理はここで終了
				BaseSingleton<GameWork>.Instance.simple_webview_url = StoryManager.BackURL;
				TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
			}
			else
			{
				StartCoroutine(StoryEventAction());
			}
		}
	#endregion
		
		/// <summary>
		/// Steps one row back. At row 0 the index is clamped to 0, so the first row is shown again.
		/// Unlike OnPress, it does not check the busy flags.
		/// </summary>
		public void OnBackLogButton() 
		{
			StartCoroutine( StoryEventAction( true ) );
		}
	/**
	 * ストーリー再生イベント群
	 **/
	 	private IEnumerator StoryEventAction( bool isBack = false )
		{
			// 変数宣言
			// キャラクター名称保持変数
			string setCharaName= string.Empty;
			
			// Checked before the index moves, so this applies when leaving or replaying row 0.
			if(nowStoryIndex == 0)
			{
				StoryPanelObj.SetActive( true );
				this.enabled = true;
			}
			
			// Example: from -1 a forward step gives 0. A back step from 0 gives -1, which is
			// clamped to 0 below.
			int nextDataIndex = nowStoryIndex + (isBack ? -1 : 1);
			
			if(nextDataIndex < 0){ nextDataIndex = 0; }
			MQuestStory nextData = null;
			
			// nextDataがNullとなる条件は末尾にいる場合のみであるため問題ない。
			if(MasterQuestStoryList.Count>nextDataIndex) { nextData = MasterQuestStoryList[nextDataIndex]; }
			
			if(readStoryIndex < nextDataIndex)
			{
				messageWindowArrow.Play (MESSAGE_ARROW_ANIM_DEFAULT);
			}
			else
			{
				messageWindowArrow.Play (MESSAGE_ARROW_ANIM_READED);
			}

			//フェードするキャラと移動するキャラの判定
			if(nextData != null)
			{
				// Plans each on-screen character's move before the new row's characters are
				// created. isChecked lets each slot of the next row be claimed by only one
				// character, so two copies of the same id end up in different slots.
				bool[] isChecked = new bool[nextData.CharaTalkIdList.Length];
				List<StoryCharacter> charList = StoryCharacter.GetCharList(StoryCharacterGetType.PositionSort);
				for(int i = 0; i < charList.Count; i++)
				{
					StoryCharacter targetChar = charList[i];
					bool outFlag = true;
					List<int> positionList = new List<int>();
					
					// 表示しているキャラと次に表示するキャラを比較
					int currentCharCount = StoryCharacter.GetCharCount(targetChar.CharId);
					for(int n = 0; n < nextData.CharaTalkIdList.Length; n++)
					{
						// 現在表示してるキャラは処理対象前での処理を行う
						if(storydata.CharaTalkIdList[n] == targetChar.CharId && n > targetChar.PositionId) { break; } 
						if(nextData.CharaTalkIdList[n] < 1) { continue; }
						if(isChecked[n]) { continue; }
						// With two or more copies on screen, left-side copies only match the first
						// half of the slots and the others only the second half. With four slots
						// that means slots 0 and 1 versus slots 2 and 3.
						if(currentCharCount >= 2)
						{
							if(targetChar.IsLeftPosition)  { if(n >= nextData.CharaTalkIdList.Length / 2) { continue; } } 
							else 						   { if(n < nextData.CharaTalkIdList.Length / 2)  { continue; } }
						}

						if(targetChar.CharId == nextData.CharaTalkIdList[n])
						{
							isChecked[n] = true;
							positionList.Add(n);
						} 
					}
					
					// 移動対象ならば先に移動させる
					if(positionList.Count > 0) 
					{
						// One matching slot moves the character there. Several matches keep it
						// where it is without fading. No match fades it out.
						outFlag = false;
						if(positionList.Count == 1) { 
							targetChar.MovePosition(positionList[0]); 
						} 
					}
					// フェードアウトさせる
					
					if(outFlag) { targetChar.FadeOut(); }
				}
			}
			
			// Waits for every slide to finish, then one more frame, before the row index changes.
			while (true)
			{
				if(!StoryCharacter.IsCharSlideAnimation()){ break; }
				yield return null;
			}
	
			
			// 再生終了時の処理
			yield return null;
			
			// 以下、ストーリー再生処理
			nowStoryIndex = nextDataIndex;
			// Stays true until the end of this coroutine, so OnPress ignores taps while the row is
			// being set up. The popup and past-the-end exits leave it set.
			animationFlg   = true;

			if (nowStoryIndex < MasterQuestStoryList.Count)
			{
				storydata = MasterQuestStoryList[nowStoryIndex];
				for(int i = 0; i < storydata.CharaTalkIdList.Length; i++)
				{
					// Called for every slot index with that slot's id, zero included.
					StoryCharacter.CreateCharacter(i, storydata.CharaTalkIdList[i]);
				}
			}
			else
			{
				yield return 0;
			}
			
			// When the index has gone past the end, storydata still holds the last row here.
			OpeningAction();
			
			if (nowStoryIndex >= MasterQuestStoryList.Count)
			{
				// Going past the last row only sets the end flag. The next tap in OnPress then
				// starts StorySceneChange.
				oneStoryEndFLG = true;
				yield break;
			}
			
			// The previous row for CharaAction's speaker comparison, or null at row 0.
			befstorydata = (nowStoryIndex > 0) ? MasterQuestStoryList[nowStoryIndex-1] : null;
			// 背景・シーンのBGM関係を行う
			BackGroundTexture.mainTexture = ResourceLoader.Load<Texture2D>( "Textures/bg/" + storydata.Background );
			SettingBgmAction();
			SettingSeAction();	
			
			CharNameText.text = string.Empty;
			
			//　演出
			flashAnimationId = storydata.Fade_Id;
			// Filter_Color either selects a numbered fade-change clip or falls back to the Default
			// clip. In both cases Bg_FadeInOut is activated.
			int outputId;
			if(int.TryParse(storydata.Filter_Color, out outputId))
			{
				Bg_FadeInOut.SetActive(true);
				Bg_FadeInOut.GetComponent<Animation>().Play(DISPLAY_FADE_CHANGE_STRING + string.Format("{0:D2}", outputId));
			}
			else
			{
				Bg_FadeInOut.SetActive(true);
				Bg_FadeInOut.GetComponent<Animation>().Play(DISPLAY_FADE_CHANGE_STRING + "Default");
			}
			// GetFadeColor also activates the fade object and sets its alpha, so it runs before
			// the Fade_Id clip is chosen.
			BackGroundFadeColor.GetComponent<UISprite>().color = GetFadeColor(storydata.Fade_Color);
			
			if(storydata.Fade_Id > 0) { BackGroundFadeColor.GetComponent<Animation>().Play(DISPLAY_FADE_COLOR_STRING + string.Format("{0:D2}", storydata.Fade_Id)); }
			else { BackGroundFadeColor.GetComponent<Animation>().Stop(); }
			
			// Slides started earlier are waited out again before the speaker is animated.
			while (true)
			{
				if(!StoryCharacter.IsCharSlideAnimation()){ break; }
				yield return null;
			}

			// Talk_Char_Id 99 marks a popup row. The text goes to the popup window, and the
			// coroutine ends with animationFlg and popupActionFlg set; OnOkButton clears them.
			if(storydata.Talk_Char_Id == DEFINE_POPUP_MESSAGE)
			{
				// ポップアップ表示
				popupActionFlg = true;
				PopupAction(storydata.Talk_Text);
				yield break;
			}
			else
			{
				// キャラ演出
				charaActionFlg = false;
				// Returns the speaker's display name, which is written to CharNameText only after
				// the shake clip starts.
				setCharaName = CharaAction();
				while (charaActionFlg==false)
				{
					yield return 0;
				}
			}
		
			// 発言キャラ名前表示
			NameObject.SetActive( storydata.Talk_Char_Id>0 );
			// シェイクアニメーション
			if (storydata.Shake_Id>0 )
			{
				// A Shake_Id of 0 or less plays the None clip, which resets the shake.
				DisplayShake.GetComponent<Animation>().Play(DISPLAY_SHAKE_STRING + string.Format("{0:D2}", storydata.Shake_Id));
			}
			else
			{
				DisplayShake.GetComponent<Animation>().Play(DISPLAY_SHAKE_OFFSET_STRING);
			}
			
			// キャラネーム設定
			CharNameText.text = setCharaName;

			// セリフ表示
			if(storydata.Cutin_Object_Id == 0)
			{
				StoryText.fontSize = DEFINE_BASE_FONT_SIZE;
			}
			else
			{
				StoryText.fontSize = storydata.Cutin_Object_Id;
			}
		
			// テキスト送りの初期化 << タグ（ <MessageSpeed> ） 制御用
			type_writer_pos = TYPEWRITE_DISABLED_POS;
			// IndexOf yields -1 when the tag is absent, which equals TYPEWRITE_DISABLED_POS.
			type_writer_pos = storydata.Talk_Text.IndexOf(STRING_TYPE_WRITER);
            prepareText = string.Empty;
			if (type_writer_pos >= 0)
			{
				TypeWriterMode.enabled = true;
				// Example: "Hello<MessageSpeed>20" gives position 5, speed 20 and displayed text
				// "Hello". The two characters after the tag must be digits, or int.Parse throws.
				int charsPerSecond = int.Parse( storydata.Talk_Text.Substring(type_writer_pos + STRING_TYPE_WRITER.Length, 2 ) );
				storyDisplayText = storydata.Talk_Text.Substring(0, type_writer_pos);
				StoryText.text = storyDisplayText.Replace("<username>", userName);
                prepareText = StoryText.text;
				TypeWriterMode.Init(charsPerSecond);
			}
			else
			{
				TypeWriterMode.enabled = false;
				storyDisplayText = storydata.Talk_Text;
				StoryText.text = storyDisplayText.Replace("<username>", userName);
				StoryText.gameObject.SetActive(true);
            	type_writer_pos = TYPEWRITE_DISABLED_POS;
			}
			
			// オートストーリー
			if(nowStoryIndex + 1 >= MasterQuestStoryList.Count)
			{
				// With 5 rows, showing row 4 sets the flag, so the next tap leaves instead of
				// advancing.
				oneStoryEndFLG=true;			// 終了フラグを立てる
			}
			else
			{
				oneStoryEndFLG=false;			// 終了フラグを下げる
			}
			
			// Raises the high-water mark used to pick the unread or read arrow clip.
			if(readStoryIndex < nowStoryIndex)
			{
				readStoryIndex = nowStoryIndex;
			}
			
			animationFlg   = false;			// アニメーション中フラグを下げる
		}
		
		/// <summary>
		/// True while either fade object is active and its animation is playing. Update holds back
		/// character processing during that time.
		/// </summary>
		bool IsFlashAnimation()
		{
			if (Bg_FadeInOut.activeSelf && Bg_FadeInOut.GetComponent<Animation>().isPlaying)
			{
				return true;
			}
			
			if (BackGroundFadeColor.activeSelf && BackGroundFadeColor.GetComponent<Animation>().isPlaying)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Deactivates both fade objects. GetFadeColor and StoryEventAction activate them again for
		/// the next row.
		/// </summary>
		void EndFlashAnimation()
		{
			Bg_FadeInOut.SetActive(false);
			BackGroundFadeColor.SetActive(false);
		}
		
		private void PopupAction(string popupText)
		{
			PopUpWindow.SetActive(true);
			PopUpText.text = string.Empty;
			PopUpText.text = popupText;						// ポップアップウィンドウメッセージ
			
			// アニメーション表示
			PopUpWindow.GetComponent<Animation>().Play(POPUP_ANIMATION_OPEN);
		}

		/// <summary>
		/// Waits for the close clip to end before clearing the flags, so OnPress cannot advance in
		/// the meantime. When a skip stopped on this popup, the scene change follows immediately.
		/// </summary>
		private IEnumerator OnOkButton(GameObject target)
		{
			PopUpText.text = string.Empty;
			
			// ポップアップウィンドウクローズアニメーション
			Animation closeAnimation = PopUpWindow.GetComponent<Animation>();
			yield return StartCoroutine(AnimationWait(POPUP_ANIMATION_CLOSE, closeAnimation));
			
			// ポップアップウィンドウ閉じる
			PopUpWindow.SetActive(false);
			popupActionFlg = false;
			animationFlg = false;
			
			if (skipActionFlg)
			{
				UICamera.fallThrough = null;
				skipCollider.enabled = false;
				scenechange = true;
				StorySceneChange();
			}
			
		}

		/// <summary>
		/// skipActionFlg is never cleared in this class, so only the first skip press has any
		/// effect.
		/// </summary>
		private void OnSkipButton(GameObject target)
		{
			if (!skipActionFlg)
			{
				skipActionFlg = true;
				PopupCheckOnSkip();
			}		
		}

		/// <summary>
		/// Only rows after the current one are scanned, and only the first popup row found is
		/// shown; its OK button then completes the skip. When there is no popup row, the transition
		/// follows after a short delay.
		/// </summary>
		private void PopupCheckOnSkip()
		{
			SoundManager.PlaySelectSound();
			//　スキップ時にポップアップの再生がある場合のみ止める
			int max = MasterQuestStoryList.Count;
			int now = nowStoryIndex+1;
			
			for (int i = now; i < max; i++)
			{
				if (MasterQuestStoryList[i].Talk_Char_Id == DEFINE_POPUP_MESSAGE)
				{
					popupActionFlg = true;
					PopupAction(MasterQuestStoryList[i].Talk_Text);
					return;
				}
			}

			StartCoroutine(StorySkipSoundDelay());
		}
	
		/// <summary>
		/// Waits 0.1 seconds after the select sound started in PopupCheckOnSkip, then blocks taps
		/// and changes scene.
		/// </summary>
		private IEnumerator StorySkipSoundDelay()
		{
			yield return new WaitForSeconds( 0.1f );
			
			UICamera.fallThrough = null;
			skipCollider.enabled = false;
			scenechange = true;
			StorySceneChange();
		}

		/// <summary>
		/// Returns to whatever scene TFSceneManager reports as the previous one.
		/// </summary>
		void SceneChangeAction()
		{
			TFSceneManager.ChangeScene(TFSceneManager.GetPrevSceneName());
		}
	
		/// <summary>
		/// An empty Bgm fades the music out over 3 seconds while the story panel is hidden, such as
		/// while the chapter opening is shown. Otherwise it stops the music at once.
		/// </summary>
		private void SettingBgmAction()
		{
			if(string.IsNullOrEmpty(storydata.Bgm))
			{
				if(!StoryPanelObj.activeSelf) {
					SoundManager.FadeoutBgm(3.0f);
				}
				else {
					SoundManager.StopBgm();
				}
			}
			else
			{
				SoundManager.PlayBgm(storydata.Bgm);
			}
		}
		
		private void SettingSeAction()
		{
			if(!string.IsNullOrEmpty(storydata.SE))
			{
				SoundManager.PlaySound(storydata.SE, true);
			}
		}
		
		#region ストーリーデータ処理	
			/// <summary>
			/// Shows the full current line, copies the page arguments, updates the scene stack and
			/// reports the sheet as viewed. The server reply is only logged, so the transition does
			/// not wait for it. Communication builds the mission connect webview URL, a next_page
			/// containing '/' becomes a webview path under BaseURL, and anything else goes through
			/// ChangeSceneAsync.
			/// </summary>
			public void StorySceneChange()
			{
				// タイプライター無効化
				TypeWriterMode.enabled = false;

				// テキスト送りの位置が既に設定されている場合、全文を表示させてからシーン遷移させる
				if (type_writer_pos >= 0)
				{
					// When a tag was found, only the part before it is shown, matching what the
					// row displayed.
					storyDisplayText = storydata.Talk_Text.Substring(0, type_writer_pos);
				}
				// テキスト送りの位置が未設定で、かつ描画が有効な場合の全文描画
				else if (type_writer_pos != TYPEWRITE_DISABLED_POS)
				{
					storyDisplayText = storydata.Talk_Text;
				}
				StoryText.text = storyDisplayText.Replace("<username>", userName);
				type_writer_pos = TYPEWRITE_DISABLED_POS;

				// ===== 共通 =====
				// 遷移先への引数情報取得	
				SetNextSceneArgsData();
				
				MyPageSceneManager.PushSceneRemoveAndCheck();
				BaseSingleton<GameApiManager>.Instance.SetStoryView(
					story_id,
					//　終了できなくてもスルーするので処理なし
					(result) =>
					{
						DebugUtils.Log("■ストーリーエンド成功:" + result);
					},
					(error) =>
					{
						DebugUtils.Log("■ストーリーエンド失敗:" + error);
					});

			
				DebugUtils.Log("■SendNextSceneArgs=" + SendNextSceneArgs.Count.ToString());
				// ミッション（チュートリアル、通常ミッションの通信シーン）
				if( next_scene == "Communication" )
				{
					UnityEngine.Debug.Log("■Communication");
           			// Query values come from SendNextSceneArgs entries 3, 2, 1 and 4 in that
           			// order, so the page arguments need at least five entries.
           			BaseSingleton<GameWork>.Instance.simple_webview_url = 
					EnvironmentConfig.BaseURL + "/mission/connect?space_id=" + SendNextSceneArgs[3].ToString() +
						"&mission_id=" + SendNextSceneArgs[2].ToString() +
						"&stage_id=" + SendNextSceneArgs[1].ToString() +
						"&party_id=" + SendNextSceneArgs[4].ToString() +
						"&tutorial_type=0";

					TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
					return;
				}
    	
				UnityEngine.Debug.Log("■画面の切り替え");    	
 				// 通信シーン以外
				if( next_page.IndexOf("/")>=0 )
				{
					// メンテナンスシーン以外のURLは必ず/が入る
					UnityEngine.Debug.Log("■■■■■/");
					
					// 失敗選択肢の場合はベースURLへ
					string url = EnvironmentConfig.BaseURL + next_page;
					UnityEngine.Debug.Log("■■■■■EnvironmentConfig.BaseURL=" + EnvironmentConfig.BaseURL);
					UnityEngine.Debug.Log("■■■■■sendurl=" + url);
					
					// Example: next_page "/a#b" becomes BaseURL + "/a" + MissionWork.backUrl +
					// "#b". A '#' at index 0 does not trigger this branch.
					if(next_page.IndexOf("#")>0)
					{
						//　サーバモジュールの不安定箇所対応　URLにパラメータが抜けるときあり
						string[] urlstr = next_page.Split('#');
						url = EnvironmentConfig.BaseURL + urlstr[0] + BaseSingleton<MissionWork>.Instance.backUrl+"#"+urlstr[1];
						UnityEngine.Debug.Log("■■sendurl=" + url);
					}
					
    				BaseSingleton<GameWork>.Instance.simple_webview_url = url;
					TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
					return;
				}
				else
				{
					// Non-path destinations receive next_scene, next_page and the copied
					// arguments.
					MyPageSceneManager.ChangeSceneAsync(next_scene, next_page, "", SendNextSceneArgs);
					return;
				}
			}

			/// <summary>
			/// Polls every frame until the named clip stops playing.
			/// </summary>
			private IEnumerator AnimationWait(string AnimeString, Animation AnimeName)
			{
				// 再生開始
				AnimeName.Play(AnimeString);
				
				// アニメーション終了待機
				while (AnimeName.IsPlaying(AnimeString))
				{
					yield return 0;
				}
					
				// オープニングアニメーション終了時
				if (OPENING_ANIMATION == AnimeString)
				{
					// The end of the opening blocks further taps in the same way as the other
					// transitions.
					UICamera.fallThrough = null;
					skipCollider.enabled = false;
					scenechange = true;
					
					if(!StoryManager.instance.IsChapterPlayOnly)
					{
						//　ストーリーシーンからタップで遷移するタップ対策
						StorySceneChange();
					}
				}
			}
		
		#endregion
		
		// ここから下は描画にかかわる部分
		#region ストーリー演出用メソッド　
		
		private Color GetFadeColor(string colorString)
		{
			// Maps a color name to an RGB triple. The first, second and third locals become the
			// red, green and blue channels of the Color in that order, so "gray" gives 169/255 for
			// each. Unknown names get white with alpha 0, which shows no visible tint.
			int greenString;
			int blueString;
			int alphaString;
			int alphaInt=255;
			switch(colorString)
			{
				case "white":
					greenString = 255;
					blueString  = 255;
					alphaString = 255;
					break;
				case "gray":
					greenString = 169;
					blueString  = 169;
					alphaString = 169;
					break;
				case "red":
					greenString = 255;
					blueString  = 0;
					alphaString = 0;
					break;
				case "blue":
					greenString = 30;
					blueString  = 144;
					alphaString = 255;
					break;
				case "green":
					greenString = 144;
					blueString  = 255;
					alphaString = 144;
					break;
				case "pink":
					greenString = 255;
					blueString  = 105;
					alphaString = 180;
					break;
				case "yellow":
					greenString = 255;
					blueString  = 255;
					alphaString = 0;
					break;
				case "aqua":
					greenString = 0;
					blueString  = 255;
					alphaString = 255;
					break;
				case "olive":
 					greenString = 153;
					blueString  = 255;
					alphaString = 51;
					break;
				default:
					greenString = 255;
					blueString  = 255;
					alphaString = 255;
					alphaInt = 0;
					break;
			}
			BackGroundFadeColor.SetActive(true);
			// Integer division gives 1 when alphaInt is 255 and 0 in the default case.
			BackGroundFadeColor.GetComponent<AnimatedAlpha>().alpha = alphaInt / 255;
			return new Color(greenString/255f, blueString/255f, alphaString/255f, alphaInt/255f);
		}

		/// <summary>
		/// Rebuilds the list from pageArgs in order, so its indices match the page arguments.
		/// </summary>
		public void SetNextSceneArgsData()
		{
			// 遷移先への引数情報取得	
			SendNextSceneArgs.Clear();
			SendNextSceneArgs = new List<object>();
			foreach (var element in MyPageSceneManager.GetCurrentScene().pageArgs)
			{
				SendNextSceneArgs.Add(element);
			}		
		}

		/// <summary>
		/// Sets each character's talking state, depth and brightness clip for the current row, and
		/// returns the speaker's display name. Talk_Char_Id is a 1-based slot number: 0 means no
		/// speaker, and 2 makes the character at PositionId 1 the speaker.
		/// </summary>
		private string CharaAction()
		{
			string actionName = string.Empty;
			// キャラアニメーション
			for(int i = 0; i < StoryCharacter.CharacterList.Count; i++)
			{
				StoryCharacter targetChara = StoryCharacter.CharacterList[i];
				string animationName = string.Empty;
				
				int befChara = (befstorydata == null) ? DEFINE_TALK_CHAR_ID : befstorydata.Talk_Char_Id;
				bool talkFlag = (targetChara.PositionId == storydata.Talk_Char_Id - 1) ? true : false;
				targetChara.IsTalkChar = talkFlag;
				if(talkFlag)
				{
					targetChara.CharTexture.depth = 2;
					// A speaker with the same Talk_Char_Id as the previous row goes straight to
					// full brightness. A new speaker plays the brighten clip.
					animationName = (storydata.Talk_Char_Id == befChara) ? CHARA_ANIMATION_DEFAULT_ON_STRING : CHARA_ANIMATION_RGBUP_STRING;
					targetChara.Anim.Play(animationName);
					animationName = null;
					if(storydata.Cutin_Object_Category > 0)
					{
						// アニメーション終了後フレーム補完
						animationName = CHARA_ANIMATION_ACTION + string.Format("{0:D2}", storydata.Cutin_Object_Category);
						// When IsCreateFrame is true, the action clip is stored in
						// FadeFinishAnimation instead, and Update plays it once IsFadeAnimation is
						// false.
						if(!targetChara.IsCreateFrame) { targetChara.Anim.Play(animationName); }
						else { targetChara.FadeFinishAnimation = animationName; }
					}
				}
				else
				{
					targetChara.CharTexture.depth = 1;
					// Non-speakers dim. They get the RGB down clip when there is no previous row
					// or when befChara equals this character's CharId, and the fixed 128 state
					// otherwise.
					animationName = (befChara != targetChara.CharId && befChara != DEFINE_TALK_CHAR_ID) ? CHARA_ANIMATION_DEFAULT_STRING : CHARA_ANIMATION_RGBDOWN_STRING;
					targetChara.Anim.Play(animationName);
				}
			}
			// キャラクターの名称取得
			if(storydata.Talk_Char_Id > 0)
			{
				// The slot number minus one indexes the row's character ids. Id 1 gets a fixed
				// name, other ids come from MCharList, and any exception during the lookup yields
				// "????".
				int talkCharaId = storydata.CharaTalkIdList[storydata.Talk_Char_Id - 1];
				if (talkCharaId == 1)
				{
					actionName = "ハル";
				}
				else
				{
					try
					{
						actionName = MasterDataManager.Instance.MCharList.Get(talkCharaId).Name;
					}
					catch (Exception)
					{
						actionName = "????";
					}
				}
			}
			
			// 処理終了にフラグをたてる
			charaActionFlg = true;
			return actionName;
		}
		/// <summary>
		/// Runs every frame. It re-enables the typewriter update and walks the characters from last
		/// to first. A character is skipped while its fade-out check or a flash animation is
		/// active. Otherwise a deferred action clip is played, and a nonzero flashAnimationId is
		/// consumed. Example: with Fade_Id 2, once the flash ends, every processed character fades
		/// out in that frame and the id becomes 0, so this happens only once.
		/// </summary>
		void Update()
		{
			TypeWriterMode.IsUpdate = true;
			bool endRenderStart = false;
			for(int i = StoryCharacter.CharacterList.Count - 1; i >= 0; i--)
			{
				StoryCharacter targetChara = StoryCharacter.CharacterList[i];
				if(targetChara.CheckFadeOutAnimation()) { continue; }
				//「１つでも前フレーム明け」判定
				//　フェードアニメーション終了時の処理でフレームしたくないので、フェードアニメーション終了判定後。
				//　フェードアニメーション終了判定は、前フレームのタイミングで行いたく無い（フェードアウトしないから）ので
				//　フレーム判定の前に行う。
				if(IsFlashAnimation()) { continue; }
				if(!targetChara.IsFadeAnimation && targetChara.FadeFinishAnimation != null)
				{
					targetChara.Anim.Play(targetChara.FadeFinishAnimation);
					targetChara.FadeFinishAnimation = null;
				}
				if(flashAnimationId != 0)
				{
					endRenderStart = true;
					if(flashAnimationId == 2)
					{
						targetChara.FadeOut();
					}
				}
			}
			if(endRenderStart)
			{
				// Reset only when at least one character got past the checks. With no characters,
				// the id stays set until one appears.
				flashAnimationId = 0;
			}
		}
		#endregion
}
