/*
 * Shows a loading overlay while waiting on the guild-battle socket and turns a long wait into a
 * retry prompt. Awake instantiates the panel prefab under the UI frame, hides it and sets depth
 * 32766 so it draws above other NGUI panels. StartAnimating shows the panel and starts a countdown
 * that Update lowers each frame in the ANIMATING step. When the countdown reaches zero, ShowDialog
 * opens a ReloadConfirmWindow on the panel and moves to TIMEOUT. All of this is skipped when
 * is_valid_network is false.
 */
using UnityEngine;

using GvG;

public class NowLoadingWindowPanel : MonoBehaviour
{
	public GameObject panelObject;
	private GameObject go_sprite;
	private GameObject go_label;
	
	private int count = 0;
	private float timer = 0.0f;
	private static readonly float TIMEOUT_TIME = 20.0f;
	private float timeoutTime = TIMEOUT_TIME;
	private STEP step;
	
	void Awake()
	{
		GameObject loadResource = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/NowLoadingWindowPanel02");
		
		panelObject = GameObject.Instantiate(loadResource) as GameObject;
		go_sprite = panelObject.transform.FindChild("Sprite").gameObject;
		go_label = panelObject.transform.FindChild("Sprite (loadingCenterLabel)").gameObject;
		
		GameObject parent = GameObject.Find(UIManager.UIFRAME_PATH);
		panelObject.transform.parent = parent.transform;
		panelObject.transform.localPosition = loadResource.transform.localPosition;
		panelObject.transform.localScale = loadResource.transform.localScale;
		
		NGUITools.SetActive(go_sprite, false);
		NGUITools.SetActive(go_label, false);
		NGUITools.SetActive(panelObject, false);
		
		panelObject.GetComponent<UIPanel>().depth = 32766;
		
		step = STEP.INIT;
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (DebugConfig.GuildBattleSetting.is_valid_network) {
			switch (step) {
			case STEP.INIT:
				break;
			case STEP.WAITING:
				break;
			case STEP.ANIMATING:
				UpdateTimeoutTime();
				UpdateSprite();
				break;
			case STEP.TIMEOUT:
				break;
			}
		}
	}
	
	private void UpdateTimeoutTime()
	{
		timeoutTime -= Time.deltaTime;
		if(timeoutTime <= 0f)
		{
			ShowDialog();
		}
	}
	
	private void UpdateSprite()
	{
	}
	
	public void StartAnimating()
	{
		if (DebugConfig.GuildBattleSetting.is_valid_network) {
			
			// For example, a ConnectionTimeout of 30 gives 29 seconds. A value of 1 or less gives
			// 0 or below, so the 20-second default is used instead.
			timeoutTime = (GvGSocketIOClient.instance.ConnectionTimeout - 1);
			timeoutTime = timeoutTime <= 0f ? TIMEOUT_TIME : timeoutTime;
			
			step = STEP.ANIMATING;
			
			NGUITools.SetActive(go_sprite, true);
			NGUITools.SetActive(go_label, true);
			NGUITools.SetActive(panelObject, true);
		}
	}
	
	public void StopAnimating()
	{
		NGUITools.SetActive(go_sprite, false);
		NGUITools.SetActive(go_label, false);
		// In TIMEOUT the panel stays active because it hosts the retry dialog; only the sprite and
		// label are hidden.
		if (step != STEP.TIMEOUT) {
			NGUITools.SetActive(panelObject, false);
			step = STEP.WAITING;
		}
	}
	
	public bool IsAnimating()
	{
		return (step == STEP.ANIMATING);
	}
	
	public bool IsTimeout()
	{
		return (step == STEP.TIMEOUT);
	}
	
	public void TimeOut()
	{
		// A negative time makes the next ANIMATING frame call ShowDialog; in any other step it
		// does nothing until StartAnimating resets the time.
		timeoutTime = -1f;
	}
	
	private enum STEP : int
	{
		INIT = 0,
		WAITING = 1,
		ANIMATING = 2,
		TIMEOUT = 3,
	}
	
	public void ShowDialog()
	{
		ReloadConfirmWindow.CreateWindowYesNo(panelObject, GvGStrings.SocketIOError+"\n"+GvGStrings.DoYouRetry,
		                                      delegate{
			// Choosing Yes resets the countdown to 20 seconds; the step is left as it is here.
			timeoutTime = TIMEOUT_TIME;
		});
		// The step is set before StopAnimating so that call keeps the panel visible.
		step = STEP.TIMEOUT;
		StopAnimating();
	}
	
	void OnDestroy() {
		panelObject = null;
		go_sprite = null;
	}


}
