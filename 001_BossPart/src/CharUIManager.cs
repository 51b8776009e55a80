using UnityEngine;
#region 追加ネームスペース
//UI用

#endregion

/// <summary>
/// キャラクター処理のUI管理
/// </summary>
public class CharUIManager : UIManager {
	#region シングルトン変数
	
	public static CharUIManager instance { get ; private set ; }
	
	#endregion
	
	#region 変数（インスペクタ指定）

	//ビルドアップへのボタン
	public UIButton btnBuildUp ;
	//キャラクター一覧へのボタン
	public UIButton btnCharaListScenes ;
	//キャラクター合成へのボタン
	public UIButton btnCharComposeScenes ;
	#endregion
	
	#region 関数（イベントハンドラ）
	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Awake() 
	{
		GameObject FrameBack = GameObject.Find( UIROOT_PATH + "Frame" );
		// Scales the frame under the UI root to the screen; this override does not call the base
		// Awake.
		FrameBack.transform.localScale = NguiSetting.GetAdjustScreen();
	}

	/// <summary>
	/// フレーム毎の呼び出し
	/// </summary>
	void Update() 
	{
		
	}
	
	/// <summary>
	/// クリックでのイベント
	/// </summary>
	public void OnClick()
	{
	}
	#endregion
}
