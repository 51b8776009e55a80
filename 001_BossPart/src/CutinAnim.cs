/*
 * Shows a skill cut-in by borrowing one of the pooled objects from SpriteAnimationManager and
 * placing it under the bottom-left cut-in anchor. It then fills in the skill text, the player name
 * and the character image. Init must run before Start, since the base Start plays the object that
 * Init passes to SetAnimObj. The character id stored here is what the base reads to play the skill
 * voice.
 */
using UnityEngine;

/// <summary>
/// カットイン演出.
/// </summary>
public class CutinAnim : SpriteAnimBase {

	private GameObject cutin_anim;

	private UILabel label_speech;
	private UILabel label_player_name;

	private string _charaId;

	public override void Awake() {
		base.Awake();
	}
	
	public void Init(int index, int charaId, string speech, string player_name)
	{
		GameObject panel = null;
		panel = GameObject.Find(UIManager.UIFRAME_PATH + "PanelCutin/Anchor Bottom Left");
		// index picks the pooled object: 0 is the skill_cutin02s copy and 1 is the skill_cutin02es
		// copy; it is reparented, not copied.
		cutin_anim = base.SetAnimObj(SpriteAnimationManager.Get().cutin_anim[index], panel);

		cutin_anim.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);

		// Replaces the unit scale that SetAnimObj set, dividing it by the aspect adjustment from
		// NguiSetting.
		cutin_anim.transform.localScale = Vector3.one / NguiSetting.GetAdjustAspectRatio ();

		GameObject obj_label_01 = cutin_anim.transform.Find(
            "skill_base/La_skill_name").gameObject;
		label_speech = obj_label_01.GetComponent<UILabel>();

		GameObject obj_label_02 = cutin_anim.transform.Find (
			"chara_cut/text_name").gameObject;
		label_player_name = obj_label_02.GetComponent<UILabel> ();


		
		// キャラ画像表示
		GameObject chara = cutin_anim.transform.Find(
            "chara_cut/chara").gameObject;
		string assetPath = AssetBundlePath.GetCharacterTexturePath
            (AssetBundlePath.CharacterTextureType.GvgSkill, charaId);
		Texture tex = ResourceLoader.Load<Texture>(assetPath);
		UITexture ui_tex = chara.GetComponent<UITexture>();
		ui_tex.mainTexture = tex;

        label_speech.text = speech;

		label_player_name.text = player_name;

		_charaId = charaId.ToString ();

	}

	public override void Start() {
		base.Start();
	}

	public override void Update() {
		base.Update();
	}

	/// <summary>
	/// 操作キャラのIDを返す
	/// </summary>
	/// <returns>The chara identifier.</returns>
	public override string GetCharaId(){
		return _charaId;
	}

}
