/*
 * Connects the game to a native in-app purchase plugin and to the Fox and RightSegment analytics
 * plugins. Awake publishes the component as Instance and renames its GameObject; Start then hands
 * that name and two callback method names to the plugin through Init. Purchase results come back
 * through DidFinishPurchase, DidSuccessPurchase and the other message handlers, which report
 * analytics and then run the finishAction or successAction set by callers. Error and retry dialogs
 * all share the single window field, which the button handlers close and OnCloseWindow clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TFIAPManager : MonoBehaviour
{
	public static readonly string DEFAULT_GAMEOBJECT_NAME = "TFIAPManager"; 


	public static readonly int FOX_ANDROID_LTV_TAG = 2942;
    public static readonly int FOX_IOS_LTV_TAG = 2940;
		
	public static readonly int FOX_ANDROID_CPE_LVUP_TAG = 7310;
	public static readonly int FOX_IOS_CPE_LVUP_TAG = 7307;
	public static readonly int FOX_ANDROID_CPE_FST_GVG_TAG = 7311;
	public static readonly int FOX_IOS_CPE_FST_GVG_TAG = 7308;
	public static readonly int FOX_ANDROID_CPE_COMP_SHEET_TAG = 7312;
	public static readonly int FOX_IOS_CPE_COMP_SHEET_TAG = 7309;
	
	public bool IsActiveIAP { get; private set; }
	public static TFIAPManager Instance { get; private set; }
	/// <summary>
	/// Set in Start; true only in the Production environment.
	/// </summary>
	private bool foxEnable { get; set; }
	public System.Action finishAction;
	public System.Action successAction;
	/// <summary>
	/// Only the most recently opened dialog is kept here, so a newer dialog replaces the reference.
	/// </summary>
	private MessageWindow window;

	void Awake()
	{
		// The last component to run Awake becomes Instance.
		Instance = this;
		gameObject.name = DEFAULT_GAMEOBJECT_NAME; 
	}

	// Use this for initialization
	private void Start()
	{
		foxEnable = EnvironmentConfig.Environment == EnvironmentConfigBase.EnvironmentType.Production;
		
		// Must run after foxEnable is set. Init also clears both actions and enables IAP.
		Init(gameObject.name,"DidFinishPurchase","DidSuccessPurchase");
	}
	
	// CPE経由がお試しプレイ後最初のレベルアップ直後の計測
	public void CPE_LvUp()
	{
		DebugUtils.Log("CPE_LvUp called..");
		
		// Fox送客計測
		if(this.foxEnable)
		{
			Debug.Log("FoxPlugin.sendLtv");
			FoxPlugin.sendLtv(FOX_ANDROID_CPE_LVUP_TAG);
			
			FoxPlugin.sendEvent("Beginner", 
			                    "LevelUp", 
			                    "MissionResult",
			                    1);
		}
	} 
	
	// CPE経由がお試しプレイ後はじめてのギルド戦（予選）の計測
	public void CPE_FirstGVG()
	{
		DebugUtils.Log("CPE_FirstGVG called..");
		
		// Fox送客計測
		if(this.foxEnable)
		{
			Debug.Log("FoxPlugin.sendLtv");
			FoxPlugin.sendLtv(FOX_ANDROID_CPE_FST_GVG_TAG);
			
			FoxPlugin.sendEvent("Beginner", 
			                    "FirstGVG", 
			                    "MyPage",
			                    1);
		}
	} 
	
	// CPE経由がお試しプレイ後ボスミッションを踏破した時の計測
	public void CPE_CompSheet()
	{
		DebugUtils.Log("CPE_CompSheet called..");
		
		// Fox送客計測
		if(this.foxEnable)
		{
			Debug.Log("FoxPlugin.sendLtv");
			FoxPlugin.sendLtv(FOX_ANDROID_CPE_COMP_SHEET_TAG);
			
			FoxPlugin.sendEvent("Beginner", 
			                    "CompSheet", 
			                    "MyPage",
			                    1);
		}
	} 


	/// <summary>
	/// Drops callbacks so that later plugin results do not invoke handlers left by an earlier
	/// caller.
	/// </summary>
	public void Clear()
	{
		DebugUtils.Log("ClearAction called..");
		finishAction  = null;
		successAction = null;
		SetActiveIAP(true);
	}
	
	void DidFinishPurchase(string message)
	{
		DebugUtils.Log("DidFinishPurchase called..");

		// A null or empty message opens no dialog. finishAction still runs at once, without
		// waiting for the OK dialog to close.
		if (message != null && message != string.Empty) {
			//ハードウェアショップでエラーが発生した場合
			window = gameObject.AddComponent<MessageWindowOk>();
			((MessageWindowOk)window).Open (message, OnButtonOK, OnCloseWindow, 720f, 300f);
			DebugUtils.Log ("ErrorMessage : " + message);
		}

		if (finishAction != null) {
			finishAction();
		}
	}

	/// <summary>
	/// Runs finishAction only if the user answers No. An empty message does nothing at all.
	/// </summary>
	void DidRetryPurchase(string message)
	{
		DebugUtils.Log("DidRetryPurchase called..");

		//リトライ操作を促す
		if (message != null && message != string.Empty) {
			window = gameObject.AddComponent<MessageWindowYesNo>();
			((MessageWindowYesNo)window).Open (message, OnRetryYes, OnRetryNo, OnCloseWindow,720f,300f);
			DebugUtils.Log ("ErrorMessage : " + message);
		}
	}
	
	void DidSuccessPurchase(string price)
	{
		DebugUtils.Log("DidSuccessPurchase called..");

		// The Fox parameter and the RightSegment "paid" event are sent in every environment. Only
		// the later block depends on foxEnable.
		FoxPlugin.addParameter("_price", price);
		Dictionary<string, string> dic = new Dictionary<string, string>() {
			{ "aom", price.ToString() },
			{ "cur", "JPY" }
		};
		RightSegmentPlugin.send("paid", dic);
		
		// Fox送客計測
		if(this.foxEnable)
		{
			DebugUtils.Log("FoxPlugin.sendLtv");
			FoxPlugin.sendLtv(TFIAPManager.FOX_ANDROID_LTV_TAG);

			// For price "120", the item becomes "Crystal120" with amount 120.0, quantity 1, in
			// JPY. A non-numeric price makes double.Parse throw before successAction runs.
			FoxPlugin.sendEventPurchase("PurchaseCrystal",null,null,null,null,"Crystal"+ price,double.Parse(price),1,"JPY");
		}
		
		if(successAction != null)
		{
			successAction();
		}
	}
	
	public void Init(string gameObjectName,string finishMethod,string successMethod)
	{
		DebugUtils.Log("TFIAPManager Init called..");
		TFIAPHandlerPlugin.Init(gameObjectName,EnvironmentConfig.BaseURL,finishMethod,successMethod);
		finishAction  = null;
		successAction = null;
		SetActiveIAP(true);
	}

	//product_idは  item01単位で指定する。
	public void Call(string productId)
	{
		DebugUtils.Log("TFIAPManager Call called..");
		TFIAPHandlerPlugin.Call(productId);
	}

	//リトライしたい場合は手動で呼ぶ
	public void Verify()
	{
		DebugUtils.Log("TFIAPManager Verify called..");
		TFIAPHandlerPlugin.Verify();
	}

	public void SetActiveIAP(bool flg)
	{
		DebugUtils.Log("TFIAPManager SetActiveIAP called..");
		IsActiveIAP = flg;
		// Keeps the local flag and the native plugin state in step.
		TFIAPHandlerPlugin.SetActiveIAP(flg);
	}

	public void CoinGetStart(string message)
	{
		// The first comma field becomes the dialog text.
		if (message != string.Empty) {
			
			string[] str = message.Split (',');
			string msg = str[0];
			window = gameObject.AddComponent<MessageWindowYesNo>();
			((MessageWindowYesNo)window).Open (msg, OnCoinGetYes, OnRetryNo, OnCloseWindow,720f,300f);
			DebugUtils.Log ("ErrorMessage : " + message);

			// Joining the split parts rebuilds the original message, so "msg,a,b" is sent
			// unchanged. This call runs right away, before the user answers.
			TFIAPHandlerPlugin.CoinGet(string.Join(",",str));
		}
	}

	void OnCoinGetYes()
	{
		TFIAPHandlerPlugin.Retry();
		DebugUtils.Log ("Yes");
		window.Close ();
	}

	/// <summary>
	/// Yes asks the plugin to retry. No result is handled here; it arrives later through the
	/// callbacks.
	/// </summary>
	void OnRetryYes()
	{
		TFIAPHandlerPlugin.Retry();
		DebugUtils.Log ("Yes");
		window.Close ();
	}

	/// <summary>
	/// Also serves as the No handler for the coin dialog.
	/// </summary>
	void OnRetryNo()
	{
		if (finishAction != null) {
			finishAction();
		}
		DebugUtils.Log ("No");
		window.Close ();
	}

	void OnButtonOK()
	{
		DebugUtils.Log ("OK");
		window.Close ();
	}

	void OnCloseWindow()
	{

		DebugUtils.Log ("OnCloseWindow");
		// Passed to every dialog as its close callback, so each close leaves no stale reference.
		window = null;
	}
}
