/*
 * Sortie confirmation popup whose labels, portraits and ids are filled by PartyFormationButton.
 * OnEnable turns the back action off while the popup is up. Cancel turns it back on and plays the
 * close animation before deactivating AnimationObj. OK stores the ids and party data in the
 * MissionBattleWork singleton, sets MissionBattle as the scene after next and saves the mission
 * scene stack. It then either opens the Story scene, when story_id parses as an integer, or builds
 * a mission connect URL and opens it in the simple web view scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SallyInformation : MonoBehaviour
{
	public UILabel hp_Label;
	public UILabel atk_Red_Label;
	public UILabel atk_Green_Label;
	public UILabel atk_Blue_Label;
	public UILabel unit_Num_Label;
	public UILabel ship_NameLabel;

	public UITexture[]  chara_Image = new UITexture[5];	
	public UISprite[]   chara_Bg_Sprite = new UISprite[5];
	public UILabel[] chara_Lv_Label = new UILabel[5];
	public GameObject OKButton;
	public GameObject CancelButton;
	
	public GameObject AnimationObj;

	public string party_id;
	public string space_id;
	public string mission_id;
	public string stage_id;
	public string story_id;
    public string user_boss_id;

	public PartyListModel.PartyData partyData;
	public BaseSceneManager basesceneManager;

	public void OnEnable()
	{
		basesceneManager.IsBackEnabled = false;
	}


	// キャンセルボタン押下
	public void OnClickCancel()
	{
		basesceneManager.IsBackEnabled = true;
		SoundManager.PlayCancelSound();
		StartCoroutine(this.WaitAnimationEnd());
	}

	/// <summary>
	/// Polls once per frame until the close animation stops, so the window is deactivated only
	/// after the animation has finished playing.
	/// </summary>
	IEnumerator WaitAnimationEnd()
	{
		Animation closeAnime = AnimationObj.GetComponent<Animation>();
		closeAnime.Play("window_close");
		while (closeAnime.isPlaying)
		{
			yield return 0;
		}
		
		AnimationObj.SetActive(false);
	}
	
	// 出撃ボタン押下
	public void OnClickOK()
	{
		basesceneManager.IsBackEnabled = false;
		SoundManager.PlaySelectSound();

		BaseSingleton<MissionBattleWork>.Instance.party_id = party_id;
		BaseSingleton<MissionBattleWork>.Instance.space_id = space_id;
		BaseSingleton<MissionBattleWork>.Instance.mission_id = mission_id;
		BaseSingleton<MissionBattleWork>.Instance.stage_id = stage_id;
		BaseSingleton<MissionBattleWork>.Instance.partyData = partyData;

		BaseSingleton<GameWork>.Instance.next_next_scene = "MissionBattle";
		// ToArray copies the current mission scene stack into MissionWork as an array.
		BaseSingleton<MissionWork>.Instance.MissionScenesBuf = MissionManager.instance.stackScenesStack.ToArray();

		// Always 0 here; it is sent as the tutorial_type query parameter.
		int finish = 0;

		int ret_;
		// Any story_id that parses as an integer, negative included, takes the story path; null,
		// empty or non-numeric ids take the web view path.
		bool is_int_ = int.TryParse(story_id, out ret_);

		if(is_int_)
		{
			// Positional list for the Story scene: a leading null, then the stage, mission, space,
			// party and story ids, the Story scene and page names, the current level, the
			// SallySelect page, two "Communication" entries and the boss id.
			List<object> parameter_data = new List<object>();
			parameter_data.Add(null);
			parameter_data.Add(stage_id);
			parameter_data.Add(mission_id);
			parameter_data.Add(space_id);
			parameter_data.Add(party_id);
			parameter_data.Add(story_id);
			parameter_data.Add(MyPageSceneManager.SCENE_NAMES.Story.ToString());
			parameter_data.Add(MyPageSceneManager.PAGE_NAMES.Story.ToString());
            parameter_data.Add(Application.loadedLevelName);
            parameter_data.Add(MyPageSceneManager.PAGE_NAMES.SallySelect.ToString());
            parameter_data.Add("Communication");
            parameter_data.Add("Communication");
            parameter_data.Add(user_boss_id);

            MyPageSceneManager.ChangeSceneAsync
			(
				MyPageSceneManager.SCENE_NAMES.Story.ToString(),
				MyPageSceneManager.PAGE_NAMES.Story.ToString(),
				parameter_data
			);
		}
		else
		{
			// For example, space 1, mission 2, stage 3, party 4 and boss 5 give BaseURL +
			// "/mission/connect?space_id=1&mission_id=2&stage_id=3&party_id=4&tutorial_type=0&user_boss_id=5".
			var url = EnvironmentConfig.BaseURL + "/mission/connect"
			        + "?space_id="  + space_id
			        + "&mission_id=" + mission_id
			        + "&stage_id="   + stage_id
			        + "&party_id="   + party_id
			        + "&tutorial_type=" + finish
                    + "&user_boss_id=" + user_boss_id;

			BaseSingleton<GameWork>.Instance.simple_webview_url = url;
            TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
        }
	}
}
