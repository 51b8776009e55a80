/*
 * Plays a skill cut-in. Awake instantiates the cut-in prefab under the HUD's AnchorLeft, scales it
 * for the screen aspect and registers it for animation. Init sets the character texture and skill
 * name. When the animation stops playing, Update finishes it and destroys both the cut-in object
 * and this component. OnDestroy removes the object if the component goes first.
 */
using UnityEngine;
using System.Linq.Expressions;

namespace BossPart{
	public class BossSkillCutin : SpriteAnimBase{

		private string _charaId = null;
		
		private GameObject cutin_obj;
		
		public override void Awake()
		{
			base.Awake();

			cutin_obj = GameObject.Instantiate(
				MissionSpriteAnimationManager.Get().prf_cutin) as GameObject;

			GameObject root_obj = BossHudManager.Instance.panel_window_00.transform.FindChild("AnchorLeft").gameObject;
			SetAnimObj ( cutin_obj,	root_obj );
			// Dividing by the NGUI aspect ratio cancels the aspect scaling applied to the HUD.
			cutin_obj.transform.localScale = Vector3.one/NguiSetting.GetAdjustAspectRatio();
		}
		
		public void Init(int charaId, string skill_name){
			GameObject childObj = null;

			Texture tex = ResourceLoader.Load<Texture>(
				AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.GvgSkill, charaId),
				true, false);
			childObj = cutin_obj.transform.Find("chara").gameObject;
			UITexture utex = childObj.GetComponent<UITexture>();
			utex.mainTexture = tex;

			childObj = cutin_obj.transform.Find("skill_base/La_skill_name").gameObject;
			UILabel ulbl = childObj.GetComponent<UILabel>();
			ulbl.text = skill_name;

			// Stored as a string so that GetCharaId can return it.
			_charaId = charaId.ToString ();
		}

		// Use this for initialization
		public override void Start ()
		{
			base.Start ();

		}
		
		// Update is called once per frame
		public override void Update ()
		{
			base.Update();

			// Checked every frame after the base update, so cleanup happens on the first frame the
			// animation is not playing.
			if(!IsPlaying()){
				Finish();

				GameObject.Destroy(cutin_obj);
				// Nulling the field keeps OnDestroy from destroying the object a second time.
				cutin_obj = null;

				GameObject.Destroy(this);
			}

		}

		public override string GetCharaId ()
		{
			return _charaId;
		}

		void OnDestroy(){
			if(cutin_obj != null){
				GameObject.Destroy(cutin_obj);
				cutin_obj = null;
			}
		}
		
		static private float prev_time = 0;

	}
}
