/*
 * Plays the challenge update sequence. CreateInstances lays out nine panels in the same 3x3 grid
 * as the top screen but wires no clicks. UpdateViews fills them from a rank block, all shown as
 * uncleared. Each OnEnable hides the window and collider and plays the open animation on panel 0;
 * when it finishes, the screen collider turns on. Tapping the collider (onScreenCollider) shows
 * the window and the character. The panel list must be filled before the object is enabled, since
 * OnEnable reads element 0.
 */
using Challenge;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeUpdateController : BaseViewController
{
	public GameObject chara_panel_obj;

	[HideInInspector]
	public List<GameObject> panel_view_instance_list;

	public GameObject window_obj;

	public UILabel details_label;

	public GameObject chara_obj;

	public GameObject screen_collider;

	protected override void OnEnable()
	{
		base.OnEnable();
		window_obj.SetActive(false);
		// The collider stays off during the animation, so a tap cannot open the window early.
		screen_collider.SetActive(false);

		int index = 0;
		// Only the first panel animates; the others keep the state set by UpdateViews.
		panel_view_instance_list[index].GetComponent<ChallengePanelView>().playAnimation( () => {
			this.callBackAnimationFinish();
		});
	}

	private void OnDisable()
	{
		window_obj.SetActive(false);
		chara_obj.SetActive(false);
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	//  挑戦状況
	public void CreateInstances()
	{
		for (int i = 0; i < 9; i++)
		{
			UnityEngine.Object original = Resources.Load("Prefabs/Challenge/ChallengePanelView");
			GameObject panel = UnityEngine.Object.Instantiate(original) as GameObject;
			panel.transform.parent = chara_panel_obj.transform;
			float offsetX = i % 3 * 140f;
			float offsetY = i / 3 * -140f;
			// Same layout as ChallengeTopController: i=5 gives (140, 0).
			panel.transform.localPosition = new Vector3(-140f + offsetX, 140f + offsetY, 0f);
			panel.transform.localEulerAngles = Vector3.zero;
			panel.transform.localScale = Vector3.one;
			this.panel_view_instance_list.Add(panel);
		}
	}

	public void UpdateViews(int achievementRank)
	{
		List<MAchievement> data = MasterDataManager.Instance.MAchievementList.Data;

		if (achievementRank > 5)
		{
			//ランクは5ランクが上限
			achievementRank = 5;
		}

		for (int i = 0; i < 9; i++)
		{
			// Same block rule as the top screen: rank 3 reads data[20] to data[28].
			int index = (achievementRank - 1) * 10;
			MAchievement mAchievement = data[index + i];
			ChallengePanelView panelView = this.panel_view_instance_list[i].GetComponent<ChallengePanelView>();
			panelView.setView(mAchievement.AchievementName, i + 1, mAchievement.AchievementType, false);
		}
	}

	private void callBackAnimationFinish()
	{
		screen_collider.SetActive(true);
	}

	private void callBackPanelAnimationFinish()
	{

	}

	/// <summary>
	///   OKボタン
	/// </summary>
	public void GoNextScene()
	{
		Debug.Log("ChallengeUpdateController GoNextScene.");
	}

	public void onScreenCollider() {
		// The collider turns itself off, so the window opens only once per enable.
		screen_collider.SetActive(false);
		window_obj.SetActive(true);
		chara_obj.SetActive(true);
	}
}
