/*
 * Shows the awakening-skill cut-in for one side: own (0) or rival (1). The constructor finds or
 * builds the cut-in object under MainPanel/Cutin, assigns its two sound effects and the noise
 * material, and then hides it. Init stores the skill name, character ID and texture. Execute must
 * follow to show the object, fill its labels and texture, and play the voice. IsAnim reports
 * whether layer 0 is still playing, and Fin hides the object again.
 */
using UnityEngine;

namespace GvG{
/// <summary>
/// 覚醒スキルのカットイン
/// </summary>
public class AwakeSkillCutin
{
	public GameObject goCharaCutinMain;
	public Animator animCharaCutin;

	private string skillName;
	private int charID;
	private Texture2D charTex;
	
	/// <summary>
	/// own indexes CUTIN_NAMES, so only 0 and 1 are valid. It also picks the child name, the prefab
	/// path and the local x position (-275 for own, 80 for rival).
	/// </summary>
	public AwakeSkillCutin(int own)
	{
		string[] CUTIN_NAMES = new string[]{"Cutin_AwakeningSkill_Own", "Cutin_AwakeningSkill_Rival"};

		GameObject mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Cutin");
		//生成済みか？
		Transform trf = mainPanel.transform.Find(CUTIN_NAMES[own]);
		// An existing child with the same name is reused, so a second constructor for the same
		// side reapplies the sounds and material to that one object.
		if(trf == null)
		{
			//カットイン生成
			GameObject res = ResourceLoader.Load<GameObject>(
				"Prefabs/GuildBattle/"+ CUTIN_NAMES[own],
				false,
				false);
			goCharaCutinMain = GameObject.Instantiate(res) as GameObject;
			goCharaCutinMain.transform.SetParent(mainPanel.transform);
			goCharaCutinMain.transform.localPosition = (own==0) ? new Vector3(-275,0,0) : new Vector3(80,0,0);
			goCharaCutinMain.transform.localScale = new Vector3(1,1,1);
			goCharaCutinMain.name = CUTIN_NAMES[own];
		}
		else{
			goCharaCutinMain = trf.gameObject;
		}

		animCharaCutin = goCharaCutinMain.GetComponent<Animator>();

		{
			AudioSource seCutin01 = goCharaCutinMain.transform.Find("Animation/Sound/SE_Cutin01").GetComponent<AudioSource>();
			seCutin01.clip = SoundManager.GetSoundClip("se_2135");
			
			AudioSource seCutin02 = goCharaCutinMain.transform.Find("Animation/Sound/SE_Cutin02").GetComponent<AudioSource>();
			seCutin02.clip = SoundManager.GetSoundClip("se_1013");
		}
		
		
		//テクスチャにマテリアル貼付け
		Material mat = ResourceLoader.Load<Material>("Effects/Guild_Battle/AwakeningCutin_FrameNoise_Mat", true, false);
		// If the loaded material has no shader, a mobile multiply particle shader is looked up by
		// name so the three noise renderers still draw.
		if(mat.shader == null)
		{
			mat.shader = Shader.Find("Mobile/Particles/Multiply");
		}
		goCharaCutinMain.transform.Find("Animation/Frame_Noise/NoiseEffect_Left").GetComponent<Renderer>().material = mat;
		goCharaCutinMain.transform.Find("Animation/Frame_Noise/NoiseEffect_Right").GetComponent<Renderer>().material = mat;
		goCharaCutinMain.transform.Find("Animation/Label_SkillName/Label_Emboss/Texture_LabelNoise/NoiseEffect").GetComponent<Renderer>().material = mat;
		
		// The cut-in starts hidden and only appears when Execute calls SetActive(true).
		Fin();
	}


	public void Init(string _skillName, int _charID, Texture2D _charTex)
	{
		skillName = _skillName;
		charID   = _charID;
		charTex  = _charTex;
	}

	public void Execute()
	{
		//スキル名を反映させます
		goCharaCutinMain.SetActive(true);

		Transform skillnameObj = goCharaCutinMain.transform.FindChild("Animation/Label_SkillName");
		
		//輪郭線用
		UILabel labelStrToch = skillnameObj.GetComponent<UILabel>();
		labelStrToch.text = skillName;
		
		//本体
		UILabel labelSkillName = skillnameObj.FindChild("Label_Emboss").GetComponent<UILabel>();
		labelSkillName.text = skillName;

		//キャラのスプライト.
		UITexture charTexture = goCharaCutinMain.transform.FindChild("Animation/Mask/Texture_Character").GetComponent<UITexture>();
		charTexture.mainTexture = charTex;

		//キャラボイス再生  LVUPの返答を使用します.
		SoundManager.PlayVoice(charID,SoundManager.VoiceType.LvUp, true);
	}

	public void Fin()
	{
		goCharaCutinMain.SetActive(false);
	}
	
	/// <summary>
	/// Returns false once normalizedTime of layer 0's current state reaches 1, meaning the state
	/// has played through once.
	/// </summary>
	public bool IsAnim()
	{
		if( animCharaCutin.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 ){
			return false;
		}		
		return true;
	}
}

}
