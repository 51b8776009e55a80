/*
 * Controller for the airspace selection screen. OnEnable turns off back, hides the event texture,
 * shows the loading overlay and sets the mission title. It then starts a coroutine that waits for
 * the GameApiManager singleton, requests the airspace list and stores it in displayAirSpaceData.
 * SetUI has WorldListBaseUI build the buttons and turns back on. If the model names an icon image,
 * SetUI downloads that image's button variant before enabling the event texture.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WorldViewController : BaseViewController
{
	public TextAsset testAirspaceData;
	public GameObject top_obj;
	
	[SerializeField]
	private BaseSceneManager sceneManager = null;

	private bool NowLoading = false;

	protected override string DefaultBGM { get { return "bgm_1001"; } }	// BGM再生

	private Action<string> errorAction = null;
	
	public AirSpaceModel displayAirSpaceData;

	public override void Awake()
	{
		// Needs a TopCamera object with a Top child in the scene; if either is missing, this line
		// throws.
		GameObject.Find("TopCamera").transform.FindChild("Top").transform.gameObject.SetActive(true);
	}

	private void Error(string result)
	{
		Debug.Log("=====SyncUserData : Error!!!!!");
		if ( errorAction != null )
		{
			errorAction(result);
		}
		NowLoading  = false;
		// Calls errorAction if it is set and clears NowLoading, then always throws.
		throw new UnityException("UserDataManager Connected Exception :" + result);
	}

	[SerializeField]
	private UITexture eventMissionTexture;

	protected override void OnEnable()
	{
		sceneManager.IsBackEnabled  = false;
		eventMissionTexture.enabled = false;

		base.OnEnable();
		BaseSingleton<Loading>.Instance.SetActive(true);
		MyPageSceneManager.PushSceneRemoveAndCheck();

		var m = MissionManager.instance;

	    if(m != null)
	    {
			m.SetTitle(MissionManager.TitleLabel.AIR_SPACE);
			m.SetTitleMessage(MissionManager.MessageLabel.AIR_SPACE);
	    }

		StartCoroutine("WaitReadyWorldAction");
	}

	private IEnumerator WaitReadyWorldAction()
	{
		DebugUtils.Log("WaitReadyWorldAction Wait Start");

		// Polls until the singleton exists; yielding 4 simply resumes the coroutine on the next
		// frame.
		while(BaseSingleton<GameApiManager>.Instance == null)
		{
			yield return 4;
		}

		DebugUtils.Log("WaitReadyWorldAction Wait End");

		// Only the success callback builds the list; the failure callback does nothing.
		BaseSingleton<GameApiManager>.Instance.GetMissionAirSpace(
			(result) => {
				
				DebugUtils.Log("json=" + ((JsonWrapper)result).Dic.ToString());
				
				displayAirSpaceData = new AirSpaceModel();
				displayAirSpaceData.SetData(((JsonWrapper)result).Dic);
				
				StartCoroutine(SetUI());
			},
			(error) => {
				
			}
		);
	}

	private IEnumerator SetUI()
	{
		yield return null;

		WorldListBaseUI ui = GetComponent<WorldListBaseUI>();
		ui.LoadPrefab();
		ui.SetInfo(this);

		NowLoading 				  = false;
		sceneManager.IsBackEnabled = true;

        if(!string.IsNullOrEmpty(displayAirSpaceData.iconImage))
        {
			var path = EnvironmentConfig.ImageHostURL + "/" + displayAirSpaceData.iconImage;
			// Replaces every "icon" in the whole URL, host included, so ".../event_icon.png"
			// becomes ".../event_button.png".
			path = path.Replace("icon", "button");

            using(WWW www = new WWW(path)) {
                
                yield return www;
				
				// On a download error the texture keeps its previous image, but it is still
				// enabled below.
				if(string.IsNullOrEmpty(www.error))
				{
					eventMissionTexture.mainTexture = www.texture;
				}
			}
		}

		eventMissionTexture.enabled = true;
	}

	private IEnumerator WaitSetAirPlace()
	{
		while (NowLoading)
		{
			yield return 1;
		}

		BaseSingleton<Loading>.Instance.SetActive(false);

	}
	
	// 限定ミッションのボタン押したらLimitedMissionに遷移
	public void OnClickLimitedMissionButton(){
		SoundManager.PlaySelectSound();
		
		MyPageSceneManager.ChangeSceneAsync(
			MyPageSceneManager.SCENE_NAMES.LimitMission.ToString() ,
			MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString() ,
			string.Empty
		); 
	}

	void OnDestroy()
	{
		sceneManager = null;
		errorAction = null;
	}
}
