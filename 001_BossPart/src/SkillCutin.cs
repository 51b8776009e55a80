/*
 * Plays a skill cut-in animation on the HUD and cleans up after it. Awake instantiates the cut-in
 * prefab under the HUD's left anchor and compensates its scale for the screen aspect ratio. Init
 * sets the character texture and skill name, and Update destroys both the cut-in object and this
 * component once the animation stops.
 */
using UnityEngine;
using System;
using BossPart;
public class SkillCutin : SpriteAnimBase
{
    /// <summary>
	/// Cutin object
	/// </summary>
	private GameObject cutin_obj;
	string _charaId;
	private static float prev_time;
	
	public override void Awake()
	{
		base.Awake();
		cutin_obj = UnityEngine.Object.Instantiate(MissionSpriteAnimationManager.Get().prf_cutin) as GameObject;

		GameObject parent_anchor = HudManager.Instance.panel_window_00.transform.FindChild("AnchorLeft").gameObject;
		SetAnimObj(cutin_obj, parent_anchor);
		
		// Dividing by the aspect adjustment keeps the cut-in at its intended size; a factor of 2
		// halves the scale.
		cutin_obj.transform.localScale = Vector3.one / NguiSetting.GetAdjustAspectRatio();		// カットインのスケール値を調整
	}

	public void Init(int charaId,string skill_name)
	{	
		GameObject obj = null;
		// The texture path is built from the character id, so id 12 loads
		// Textures/gvg_skill/skill_12.
		string assetPath = "Textures/gvg_skill/skill_" + charaId;
		Texture tex = ResourceLoader.Load<Texture>(assetPath, true, false);
		
		obj = cutin_obj.transform.Find("chara").gameObject;
		UITexture uiTexture = obj.GetComponent<UITexture>();
		uiTexture.mainTexture = tex;
		
		obj = cutin_obj.transform.Find("skill_base/La_skill_name").gameObject;
		UILabel uiLabel = obj.GetComponent<UILabel>();
		uiLabel.text = skill_name;

		_charaId = charaId.ToString();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{

		base.Update();
		
		// Once playback ends, Finish runs before the object and then this component are destroyed.
		if(IsPlaying() == false) {
			Finish();
			Destroy(cutin_obj);
			cutin_obj = null;
			Destroy(this);
		}
	}

	public override string GetCharaId() {
        return _charaId;
    }

}
