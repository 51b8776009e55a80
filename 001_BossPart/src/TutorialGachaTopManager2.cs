/*
 * Runs a scripted tutorial step on the gacha top screen. After master data loads and a banner
 * image downloads, it queues narration lines, each with a face sprite, and shows them one at a
 * time as the player taps. gachaMessageList holds the queue and messageCounter points at the next
 * entry. StartMessage shows the first line, and NextMessage advances through the rest, running
 * each line's action; after the last line it hides the dialog, clears the queue and runs
 * finishAction once. Confirming the crystal window fetches a token, runs the gacha with it and
 * instantiates the result scene, and onResultOK queues a second narration run.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class TutorialGachaTopManager2 : BaseSceneManager
{
    public static readonly string FACE_SMILE  = "navi_a";
    public static readonly string FACE_NORMAL = "navi_g";
    public static readonly string FACE_SMILE2 = "navi_e";

    /// <summary>
    /// Assigned in Awake, so anything reading it before this object's Awake sees null.
    /// </summary>
    public static TutorialGachaTopManager2 instance{ get; private set; }

    public UITexture bannerTex;

    public GameObject   top_obj;
    public GameObject   tutorial_camera;
    public UILabel      message_label;
    public UISprite     message_face;

    public GameObject   finger_obj;
    public GameObject   finger_obj2;
    public GameObject   purchase_obj;

    public GameObject   window_obj;

    public UIButton     crystal_button;

    public UILabel      crystal_label;
    public UILabel      crystal_num_label;

    /// <summary>
    /// Index of the line NextMessage will show next; StartMessage sets it to 1 because it displays
    /// index 0 itself.
    /// </summary>
    private int             messageCounter = 0; 
    /// <summary>
    /// Called once after the last queued line is dismissed, then reset to null; assigning it
    /// replaces any earlier callback.
    /// </summary>
    private System.Action   finishAction   = null;

    private List<TutorialGachaMessage> gachaMessageList = new List<TutorialGachaMessage>();


    /// <summary>
    /// One narration line: its text, the face sprite name, and an optional action that NextMessage
    /// runs right after showing it.
    /// </summary>
    public class TutorialGachaMessage {
        public string   text;
        public string   face_name;

        public System.Action action;

        /// <summary>
        /// Without a face argument the line uses FACE_NORMAL.
        /// </summary>
        public TutorialGachaMessage( string message, System.Action text_action = null ) {
            text      = message;
            face_name = TutorialGachaTopManager2.FACE_NORMAL;
            action    = text_action;
        }

        public TutorialGachaMessage( string message, string face_name, System.Action text_action ) {
            text      = message;
            this.face_name = face_name;
            action    = text_action;
        }
    }


    public override void Awake() {
        base.Awake();

        instance = this;
    }

	// Use this for initialization
	public override void Start () {
		// The loading overlay stays on and the top UI and dialog camera stay hidden until
		// LoadCharaList finishes; clearing the list makes the first run start from an empty queue.
		base.Start();

        SoundManager.PlayBgm( SoundManager.BGMLabel.BGM_1005 );

        BaseSingleton<Loading>.Instance.SetActive( true );

        top_obj.SetActive( false );

        tutorial_camera.SetActive( false );

        gachaMessageList.Clear();

        StartCoroutine( LoadCharaList() );
	}

	public override void SetSceneOnCurrent (BaseSceneManager.Scenes scenes)
	{
		base.SetSceneOnCurrent (scenes);
	}

	private void GetDataSuccess( string text )
	{
        Dictionary<string, object> dic = DataSerializer.Deserialize( text );
	}

    private IEnumerator LoadCharaList() {

        // Touch is blocked through the FSM event until setup ends, and "Activate" is sent
        // afterwards.
        PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
        fsm.SendEvent("DisableTouch");

        // Polls once per frame until the master data reports it has loaded.
        while ( !MasterDataManager.Instance.LoadComplete )
        {
            yield return new WaitForEndOfFrame();
        }

        // バナー表示
        string spBannerPath = EnvironmentConfig.ImageHostURL+"/banner/gacha/omake/omake_1_2.png";
        WWW www = new WWW( spBannerPath );

        // Yielding the WWW waits for the download; the texture is taken before Dispose releases
        // the request.
        yield return www;
        
        bannerTex.mainTexture = www.texture;
        www.Dispose();

        // Keeps the loading overlay up for a further 2.5 seconds after the banner arrives.
        yield return new WaitForSeconds( 2.5f );

        BaseSingleton<Loading>.Instance.SetActive( false );

        fsm.SendEvent("Activate");

        ChangeScenes("Gacha_Top");


        top_obj.SetActive( true );

        AddMessage( "んふふ〜、実はこの[ff0000]【特別紹介】[-]では[ff0000]【クリスタル】[-]や[ff0000]【紹介状】[-]を消費することで", FACE_NORMAL );
        AddMessage( "さっきの[ff0000]【一般紹介】[-]とは比べ物にならないくらい[ff0000]つよーい【船員】[-]が仲間になってくれるの", FACE_SMILE );
        AddMessage( "今回は私が特別に奢ってあげるから、この[ff0000]【クリスタル】[-]を使って紹介してみて？", FACE_SMILE );

        // Points the finger at the crystal button only once all three lines have been dismissed.
        finishAction = () => { 

            finger_obj.SetActive( true );
        };

        StartMessage();
    }

    public void AddMessage( string message, System.Action action = null ) {
        gachaMessageList.Add( new TutorialGachaMessage( message, action ) );
    }

    public void AddMessage( string message, string face_name, System.Action action = null ) {
        gachaMessageList.Add( new TutorialGachaMessage( message, face_name, action ) );
    }


    /// <summary>
    /// With an empty queue nothing happens and the camera stays off. The first line's action is not
    /// invoked here and no sound plays; only lines from index 1 onward get both.
    /// </summary>
    public void StartMessage() {
        if( gachaMessageList.Count == 0 ) {
            return;
        }
        
        messageCounter = 1;

        tutorial_camera.SetActive( true );

        message_label.text  = gachaMessageList[0].text;
        message_face.spriteName = gachaMessageList[0].face_name;
    }

    /// <summary>
    /// Returns false while lines remain. With three queued, StartMessage shows index 0, two taps
    /// show 1 and 2 and move the counter to 3, and the third tap ends the run and returns true.
    /// </summary>
    public bool NextMessage() {
        if( gachaMessageList.Count > messageCounter ) {

            SoundManager.instance.PlaySE( SoundManager.SE_SELECT );

            message_label.text      = gachaMessageList[ messageCounter ].text;
            message_face.spriteName = gachaMessageList[ messageCounter ].face_name;

            if( gachaMessageList[ messageCounter ].action != null ) {
                gachaMessageList[ messageCounter ].action();
            }

            messageCounter++;
            return false;
        }

        messageCounter = 0;
        
        tutorial_camera.SetActive( false );

        // The queue is emptied before finishAction runs, and finishAction is set to null after it
        // runs, so the next run does not repeat it.
        gachaMessageList.Clear();

        if( finishAction != null ) {
            finishAction();
        }
        finishAction = null;

        return true;
    }

    public void onTouchMessage() {
        
        NextMessage ();
        
    }

	public void onCrystalButton()
	{
        SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
        window_obj.SetActive( true );
    }

    /// <summary>
    /// Locks the crystal offer before sending the request: the button is disabled, its label turns
    /// grey at full opacity, and the count reads "0".
    /// </summary>
    public void onGachaOK() {

        finger_obj.SetActive( false );

        window_obj.SetActive( false );

        top_obj.SetActive( false );

        crystal_button.isEnabled   = false;
        crystal_label.color        = new Color( 0.5f, 0.5f, 0.5f, 1f );
        crystal_num_label.text     = "0";

        scenes_obj_list[ 0 ].SetActive( false );


		SoundManager.instance.PlaySE( SoundManager.SE_DECIDE );

        BaseSingleton<Loading>.Instance.SetActive( true );

        // The token request completes first, and its token is then passed to ExecuteCrystalGacha
        // inside the callback, so the two calls always happen in that order.
        BaseSingleton<GameApiManager>.Instance.GetGachaToken ( ( response ) => {
            
            var body = ((JsonWrapper)response).Dic;
            string token = body.GetObject<string> ( "token", false );
                                              
            BaseSingleton<GameApiManager>.Instance.ExecuteCrystalGacha( 2, token, 1, ( text ) => {

                // The response is stored through GachaResult.Instance before the result scene is
                // built.
                GachaResultModel model =  GachaResult.Instance.Set(((JsonWrapper)text).Dic).Data;
                
				int maxRank = model.GetMaxRank ();

                BaseSingleton<Loading>.Instance.SetActive( false );

                GameObject gacha_obj = BundleResource.Load( GachaManager.SCENES_PATH + GachaManager.PREFAB_SCENES_GACHA ) as GameObject;
                GameObject scene = Instantiate( gacha_obj ) as GameObject;

                // First() throws if no scene object is named "Scenes_Gacha_Top". The new scene is
                // placed beside that object, and that object is then hidden.
                GameObject scenes_gacha_top = scenes_obj_list.Where(obj => obj.name.Equals("Scenes_Gacha_Top")).First();
                scene.transform.parent = scenes_gacha_top.transform.parent.transform;
                scene.transform.localPosition = Vector3.zero;
                scene.transform.localScale = new Vector3( 1.1f, 1.12f, 1f );

                scenes_gacha_top.SetActive( false );
            }, null);
        }, null);
    }

    public void onGachaCancel() {

		SoundManager.instance.PlaySE ( SoundManager.SE_CANCEL );

        window_obj.SetActive( false );
    }

    public void onResultOK() {

       SoundManager.instance.PlaySE ( SoundManager.SE_SELECT );

        ChangeScenes("Gacha_Top");

        top_obj.SetActive( true );

        AddMessage( "すごーい！　この人が仲間になってくれるなんて！　君って本当に幸運の持ち主だね", FACE_SMILE );
        AddMessage( "せっかく心強い仲間が増えたんだから、ちゃんと部隊に編成してあげてね？", FACE_SMILE2 );
        AddMessage( "そうそう、さっき使った[ff0000]【クリスタル】[-]は[ff0000]【ログインボーナス】[-]とか[ff0000]【ミッション】[-]とかでたまにしか手に入らない貴重品なの", FACE_NORMAL );
        // The fourth line reveals the purchase pointer and panel as it is shown, and finishAction
        // hides them again after it is dismissed.
        AddMessage( "もし、沢山[ff0000]【クリスタル】[-]が欲しい時はココで購入できるから、必要な時は行ってみてね", FACE_SMILE,() => { 

            finger_obj2.SetActive( true );
            purchase_obj.SetActive( true );
        } );

        finishAction = () => { 

            finger_obj2.SetActive( false );
            purchase_obj.SetActive( false );
        };

        StartMessage();
    }
}
