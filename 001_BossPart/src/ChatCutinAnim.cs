/*
 * Shows a chat bubble cut-in with a user name, a wrapped message and a character image, then opens
 * it, holds it and closes it. Init builds the object from the chat_left prefab under the left
 * anchor, can mirror it, fixes up the bubble atlas and sets the texts. Start, through the base
 * class, starts its animations, and Update then steps through INIT, OPEN, WAIT, CLOSE and END.
 * Init has to run before Start, because StartAnim reads the object that Init hands to SetAnimObj.
 * IsPlaying goes by the step rather than the base flag, so the cut-in counts as playing until its
 * object is destroyed.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// チャットカットインアニメーション
/// </summary>
public class ChatCutinAnim : SpriteAnimBase {

	// チャットカットイン表示時間
	private const float disp_time = 2.0f;

	private GameObject chat_cutin_anim;
	private UILabel label_name;
	private UILabel label_msg;

	/*-------------------------
	 ギルバト等で使われるアトラスを格納 
	--------------------------*/
	private GameObject fukidasi;

	private string _charaId;

	/// <summary>
	/// Seconds spent in WAIT; the close animation starts once this passes disp_time.
	/// </summary>
	private float wait_timer;

	public override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="user_name">Name of user.</param>
	/// <param name="message">Message.</param>
	/// <param name="is_reverse">If set to <c>true</c> is reverse.</param>
	/// <param name="chara_id">Chara identifier.</param>
	public void Init(string user_name, string message, bool is_reverse ,int chara_id) {

		GameObject panel = null;
		panel = GameObject.Find(UIManager.UIFRAME_PATH + "FrontPanel/Anchor Left");
		GameObject chat_prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/chat_left", false, false);
		GameObject chat_cutin_anim = (GameObject)GameObject.Instantiate (chat_prefab);
		this.chat_cutin_anim = base.SetAnimObj (chat_cutin_anim, panel);
		chat_cutin_anim.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		chat_cutin_anim.transform.localScale = Vector3.one;

		// Mirroring puts a negative x scale on the root, so the bubble and the character both face
		// the other way.
		Vector3 angle = chat_cutin_anim.transform.localScale;
		if (is_reverse) {
			angle.x *= -1;
		}
		chat_cutin_anim.transform.localScale = angle;

		GameObject obj = chat_cutin_anim.transform.Find ("chat_left_anime/chat_message/name_user").gameObject;
		this.label_name = obj.GetComponent<UILabel>();

		obj = chat_cutin_anim.transform.FindChild ("chat_left_anime/chat_message/text_message").gameObject;
		this.label_msg = obj.GetComponent<UILabel>();

		label_name.text = "test user";
		label_msg.text = "test message";

		this.fukidasi = chat_cutin_anim.transform.FindChild ("chat_left_anime/chat_message/chat_fukidsi").gameObject;

		// If the bubble sprite has no atlas, or its atlas has no material or texture, each missing
		// piece is loaded from the chat_catin_Atlas resources and wired back before the sprite is
		// drawn.
		UIAtlas atlas = fukidasi.GetComponent<UISprite>().atlas;
		// アトラスがなかったら先に背景部のアトラスを登録
		if (atlas == null) {
			GameObject prefab = ResourceLoader.Load<GameObject>("Atlas/Prefabs/chat_catin_Atlas");

			atlas = prefab.GetComponent<UIAtlas>();
		}

		Material atlasMat = atlas.spriteMaterial;
		// マテリアルがロードしてなかったら先にロードさせちゃう
		if(atlasMat == null){
			atlasMat = ResourceLoader.Load<Material>("Atlas/Materials/chat_catin_Atlas");
		}
		// テクスチャがロードしてなかったら先にロードを開始
		if (atlasMat.mainTexture == null) {
			atlasMat.mainTexture = ResourceLoader.Load<Texture2D> ("Atlas/Textures/chat_catin_Atlas");
		}

		atlas.spriteMaterial = atlasMat;

		fukidasi.GetComponent<UISprite> ().atlas = atlas;

		string asset_path = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.GvgChat, chara_id.ToString());
		Texture texture = ResourceLoader.Load<Texture> (asset_path);

		obj = chat_cutin_anim.transform.FindChild ("chat_left_anime/chara").gameObject;
		UITexture ui_tex = obj.GetComponent<UITexture> (); 
		ui_tex.mainTexture = texture;

		// 左右で文言の向きを変える
		if ( is_reverse ) {
			// ラベルは別で回転させる
			Vector3 scale = label_name.gameObject.transform.localScale;
			// The root is already mirrored, so a negative label scale flips the text back and it
			// still reads left to right.
			scale.x = -1.0f * Mathf.Abs(scale.x);
			label_name.gameObject.transform.localScale = scale;
			scale = label_msg.gameObject.transform.localScale;
			scale.x = -1.0f * Mathf.Abs(scale.x);
			label_msg.gameObject.transform.localScale = scale;
		}

		label_name.text = user_name;
		_charaId = chara_id.ToString ();

		// 台詞
		System.Text.StringBuilder msg_builder = new System.Text.StringBuilder (message);
		// Lays the text out as 10 characters, then up to 9 more followed by an added …, then the
		// rest. For a 25-character message the … goes in at 19, the break at 10 moves it to 20,
		// and the break at 21 lands right after it. A 20-character message only gets the break at
		// 10, because its length is then 21.
		if (msg_builder.Length >= 21) {
			msg_builder.Insert (19, "…");
		}
		if (msg_builder.Length > 10) {
			msg_builder.Insert (10, "\n");
		}
		if( msg_builder.Length > 21 ) {
			msg_builder.Insert (21, "\n");
		}
		label_msg.text = msg_builder.ToString();

		this.step = STEP.INIT;

	}

	public override void Start() {
		base.Start();

		wait_timer = 0.0f;
	}

	private enum STEP {
		INIT,
		OPEN,
		WAIT,
		CLOSE,
		END
	}
	private STEP step;

	/// <summary>
	/// Does not call base.Update, so the base speed adjustment and is_playing flag play no part
	/// here; the animation array is read again every frame.
	/// </summary>
	public override void Update() {

		Animation[] anim = null;

		if (anim_obj)
		{
			anim = anim_obj.GetComponentsInChildren<Animation>(true);
		}

		switch (step)
		{
		case STEP.INIT:
			anim[0].Play("chat_open00");
			this.step = STEP.OPEN;
			break;
		case STEP.OPEN:
			if(!anim[0].isPlaying){
				wait_timer = 0.0f;
				this.step = STEP.WAIT;
			}
			break;
		case STEP.WAIT:
			wait_timer += Time.deltaTime;
			if(wait_timer > disp_time){
				anim[0].Play("chat_close00");
				this.step = STEP.CLOSE;
			}
			break;
		case STEP.CLOSE:
			if(!anim[0].isPlaying){
				// Destroying the object ends the cut-in; END is never left, so IsPlaying returns
				// false from here on.
				GameObject.Destroy(chat_cutin_anim);
				wait_timer = 0.0f;
				this.step = STEP.END;
			}
			break;
		case STEP.END:
			break;
		}
	}

	/// <summary>
	/// スプライトアニメーションが再生中か
	/// </summary>
	/// <returns>The playing.</returns>
	public override bool IsPlaying(){
		return step != STEP.END;
	}

	public override string GetCharaId(){
		return _charaId;
	}

}
