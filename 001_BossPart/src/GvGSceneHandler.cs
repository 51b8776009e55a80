/*
 * Prepares the GvG scene. Awake caps the frame rate and disables the AudioListener on the object
 * named "SoundManager", and OnDestroy turns it back on. Start scales the NGUI UI root and adds a
 * GvGManager or a GvGTutorialManager to this object, depending on the guild battle tutorial type.
 */
using UnityEngine;

public class GvGSceneHandler : MonoBehaviour
{
	void Awake()
    {
		Application.targetFrameRate = 30;

		// GBK07803 GuildBattleの200に関わらず300で起動したいので、ここで処理をはさんでおく
		Initialize.Check();

		// GBK08564 GvGで黒いスキルアイコンが表示される対策
		AtlasUtil.CheckAndSetAllMaterialTexture();

		// GBK08725 戦闘BGMループして別曲になるところを修正
		// GvGへ遷移時にSoundManagerを無効化してGvGのバックグラウンドしかならない状態にして、画面破棄した時に有効化する
		// 現状はタイトルとホームへ戻った時にSoundManager無効化したままになってしまうので、Sceneで取りたいが、原因がわかっていないので、GvGでの暫定対応とする
		GameObject soundManager = GameObject.Find("SoundManager");
		// If no object named "SoundManager" exists, the listener is left alone.
		if (soundManager != null)
		{
			soundManager.GetComponent<AudioListener>().enabled = false;
		}
	}

    void Start ()
    {
		NguiSetting.ResizeScreen();
		// GBK0338 消される可能性を考慮してScreenではなくNGUIUIRootに対してサイズ変更とpositionを設定
		// すでにUIRootが存在する前提だが、ここは旧バトルシーンでの処理を踏襲しておく
		var ui = GameObject.Find(UIManager.UIFRAME_PATH);
		// The UI root must already exist here, because Find returns null otherwise and this line
		// throws.
		ui.transform.localScale = NguiSetting.GetAdjustScreen();

		// プレイヤマッチかチュートリアルマッチかによって管理クラスを生成
		switch (GameWork.Instance.guild_battle_work.tutorial_type)
		{
		// If tutorial_type matches neither case, no manager component is added.
		case GuildBattleWork.TUTORIAL_TYPE.NORMAL:
			this.gameObject.AddComponent<GvGManager>();
			break;
		case GuildBattleWork.TUTORIAL_TYPE.TUTORIAL:
			this.gameObject.AddComponent<GvGTutorialManager>();
			break;
		}
	}

	void OnDestroy()
	{
		// GBK08725 戦闘BGMループして別曲になるところを修正
		GameObject soundManager = GameObject.Find("SoundManager");
		if (soundManager != null)
		{
			// Re-enables the listener that Awake turned off, so the sound manager is audible again
			// after this scene is destroyed.
			soundManager.GetComponent<AudioListener>().enabled = true;
		}
	}
}
