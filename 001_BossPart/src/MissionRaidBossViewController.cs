/*
 * Shows the raid boss screen. OnEnable hides the view and pauses the timer, waits for a server
 * time refresh, then hides the top buttons and starts two coroutines. InitRaidData waits until
 * loading ends, parses the bundled JSON text into a RaidDataModel, fills the labels, BP icons and
 * timer, and then unpauses. LoadCharaImage waits for that model before loading the boss portrait.
 * Update counts the timer down every frame. When the HP bar tween finishes, it sends "GO_NEXT" to
 * the PlayMaker FSM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionRaidBossViewController : BaseViewController
{

	public PlayMakerFSM fsm;
	public UITexture bossTexture;
	public GameObject[] bp_sp;
	public UISlider raid_hp_bar;
	public UILabel user_raid_pt_lbl;
	public UILabel guild_raid_pt_lbl;
	public UILabel name_lbl;
	public UILabel level_lbl;
	public UILabel hp_lbl;
	public UILabel time_limit_lbl;

	public TextAsset raid_data_text;

	private AnimatedAlpha animatedAlpha;
	private RaidDataModel raid_data;
	private string max_level;

	private float timeLimit;
	private bool pause;

	protected Dictionary<string, object> json_data;

	public override void Awake()
	{
		animatedAlpha = GetComponent<AnimatedAlpha>();
	}
	
	protected override void OnEnable()
	{
		// Pausing keeps Update from touching the timer before InitRaidData has set it.
		pause = true;
		animatedAlpha.alpha = 0f;

		BaseSingleton<UserDataManager>.Instance.UpdateTime(result => {
			SetTopBtnActivity(false);
			StartCoroutine(InitRaidData());
			StartCoroutine(LoadCharaImage());
		}, null);
	}

	void Update()
	{
		if (pause) return;

		// Example: 3725.4 seconds left shows as 01:02:05. Once it reaches zero, the label is
		// pinned to 00:00:00 and updates stop.
		if (timeLimit > 0) {
			timeLimit -= Time.deltaTime;
			int hour = (int)timeLimit / 3600;
			int min = ((int)timeLimit / 60) % 60;
			int sec = (int)timeLimit % 60;
			time_limit_lbl.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour , min, sec);
		} else {
			timeLimit = 0;
			time_limit_lbl.text = string.Format("00:00:00");
			pause = true;
		}
	}

	private IEnumerator InitRaidData()
	{
		while (BaseSingleton<UserDataManager>.Instance.NowLoading) {
			yield return null;
		}

		raid_data = new RaidDataModel();
		// The data comes from the assigned TextAsset, not from a server response.
		json_data = DataSerializer.Deserialize(raid_data_text.text);
		raid_data.SetData(json_data);

		user_raid_pt_lbl.text = raid_data.Point.ToString();
		guild_raid_pt_lbl.text = raid_data.GuildPoint.ToString();
		name_lbl.text = raid_data.BossName;
		level_lbl.text = raid_data.BossLv.ToString();
		hp_lbl.text = raid_data.CurrentHp.ToString() + "/" + raid_data.BossHp.ToString();
		// The bar starts empty; OnCurrentHPBarAnim fills it when invoked.
		raid_hp_bar.value = 0;

		SetBp();
		SetTimeLimit();
		pause = false;
	}

	public override void SetPageMoveArgs(object[] args)
	{
		base.SetPageMoveArgs(args);
	}

	protected override string DefaultBGM
	{
		get { return "bgm_3004"; }
	}

	private void OnCurrentHPBarAnim ()
	{
		// This gives the bar value as a fraction of max HP, e.g. 300/1200 gives 0.25.
		float currentHP = (float)raid_data.CurrentHp / (float)raid_data.BossHp;
		Debug.Log("currentHP ::: " + currentHP);
		HpBarMoving(raid_hp_bar, 0, currentHP, 1.5f, 0);
	}

	private void OnCurrentHPLabelAnim ()
	{
		CountUpOnLabel(hp_lbl, 0, raid_data.CurrentHp, 1.5f, 0);
	}

	private void CountUpOnLabel(UILabel target, int start, int end, float time, float delay)
	{
		LeanTween.value(gameObject, newvalue => {
			// Each tween step shows the rounded-down value over max HP, e.g. "450/1200".
			target.text = ((int)newvalue).ToString() + "/" + raid_data.BossHp;
		}, (float) start,  (float) end, time).setDelay(delay);
	}

	private void HpBarMoving (UISlider target, float start, float end, float time, float delay)
	{
		LeanTween.value(gameObject, newvalue => {
			target.value = newvalue;
		}, start, end , time).setDelay(delay).setOnComplete(()=>{
			// Completion of the bar tween is what moves the FSM on.
			fsm.SendEvent("GO_NEXT");
		});
	}

	private void SetBp ()
	{
		// Shows up to three icons, so bp_sp needs at least three entries. For TurnNum 3, icons 0
		// and 1 are shown; for TurnNum 1 or less, none are.
		for(int i = 0; i < 3; i++)
		{
			if(i < (raid_data.TurnNum - 1)) {
				bp_sp[i].SetActive(true);
			}
			else {
				bp_sp[i].SetActive(false);
			}
		}
	}

	private void SetTimeLimit ()
	{
		// The difference is always two hours, i.e. 7200 seconds, shown as 02:00:00.
		var target_hour = BaseSingleton<UserDataManager>.Instance.Now.AddHours(2);
		var diff = target_hour - BaseSingleton<UserDataManager>.Instance.Now;
		timeLimit = (float)diff.TotalSeconds;

		int hour = (int)timeLimit / 3600;
		int min = ((int)timeLimit / 60) % 60;
		int sec = (int)timeLimit % 60;
		time_limit_lbl.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour , min, sec);
	}

	private IEnumerator LoadCharaImage ()
	{
		// Waits a frame, then until the raid data is ready, before loading the portrait.
		yield return new WaitForEndOfFrame();
		// raid_data is set in InitRaidData, so the portrait never loads before the model exists.
		while (raid_data == null) {
			yield return null;
		}
		string path = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.RaidBoss, raid_data.CharId);
		Texture2D texture = ResourceLoader.Load<Texture2D>(path, true, false);
		bossTexture.mainTexture = texture;
	}

	private void SetTopBtnActivity(bool active)
	{
		MissionManager.instance.SetBackBtnActivity(active);
		MissionManager.instance.SetMenuBtnActivity(active);
	}

	private void ToMissionSally()
	{
		MissionManager.instance.ChangeScenes(MissionManager.PageName.SALLY_SELECT, null);
		// The top buttons come back when the player leaves for another page.
		SetTopBtnActivity(true);
	}

	private void ToMissionMap()
	{
		MissionManager.instance.ChangeScenes(MissionManager.PageName.MAP, new object[]{});
		SetTopBtnActivity(true);
	}

	private void ToRaidBossTop()
	{
		string url = string.Empty;
		BaseSingleton<GameWork>.Instance.simple_webview_url = url;
		MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null);
	}

	void OnDestroy ()
	{
		fsm = null;
		bossTexture.mainTexture = null;
		bossTexture = null;
	}
}
