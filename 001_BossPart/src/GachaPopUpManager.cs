/*
 * Instantiates gacha pop-ups from prefabs under a Resources folder and parents them under a given
 * transform with a reset local transform. It opens them with an open animation after a delay.
 * CreatePopUp and CreateNormalPopUp keep a single pop-up in object_popup and destroy the previous
 * one first. RegisterPopUp keeps many instances keyed by prefab name for Open(key), GetPopUp and
 * Close. current_popup is the last keyed pop-up whose open animation started, and Close only
 * deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaPopUpManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; if several managers exist, the one that awoke last is returned.
	/// </summary>
	public static GachaPopUpManager Instance { get; private set; }

	public GameObject object_popup;
	private const string POPUP_PATH = "Prefabs/Gacha/Prepare/PopUp/";

	private const string OPEN_ANIM = "GachaWindow_Open";
	private const string CLOSE_ANIM = "GachaWindow_Close";

	private GameObject current_popup;

	Dictionary<string,GameObject> object_popup_dic = new Dictionary<string, GameObject>();

	void Awake()
	{
		Instance = this;
	}

	public GachaPopUpBase CreateNormalPopUp(Transform parent, bool isOpen = true, float wait = 0.05f)
	{
		DestroyPopUp();
		
		LoadPopUp("PopUp_BonusDetail");
		
		
		ResetTransform(parent,object_popup.transform);
		
		if (isOpen)
		{
			Open(wait);
		}
		
		return object_popup.GetComponent<GachaPopUpBase>();
	}
	public GachaPopUpBase CreatePopUp(Transform parent, string prefabName ,bool isOpen = true, float wait = 0.05f)
	{
		DestroyPopUp();

		LoadPopUp(prefabName);


		ResetTransform(parent,object_popup.transform);

		if (isOpen)
		{
			Open(wait);
		}

		return object_popup.GetComponent<GachaPopUpBase>();
	}

	public void Open(float wait = 0.05f)
	{
		// The pop-up stays inactive from LoadPopUp until this delayed callback runs.
		this.WaitThenCallbackRoutine(wait,()=>{
			object_popup.SetActive(true);
			object_popup.GetComponent<Animation>().Play(OPEN_ANIM);

		});
	}

	public GachaPopUpBase RegisterPopUp(Transform parent, string prefabNameAndKey)
	{
		var popUp = Resources.Load(POPUP_PATH + prefabNameAndKey);
		var instance = Instantiate(popUp) as GameObject;
		// Dictionary.Add throws on an existing key, so each prefab name can be registered only
		// once per manager.
		object_popup_dic.Add(prefabNameAndKey,instance);
		ResetTransform(parent,instance.transform);
		return instance.GetComponent<GachaPopUpBase>();
	}

	public void Open(string key,float wait = 0.05f)
	{
		if (object_popup_dic.ContainsKey(key))
		{
			var popup = object_popup_dic[key];
			popup.SetActive(true);
			// The deferred layout runs right after activation, and alpha 0.01 holds until the
			// delayed open animation plays.
			popup.GetComponent<GachaPopUpBase>().FixAction();
			popup.GetComponent<AnimatedAlpha>().alpha = 0.01f;
			
			this.WaitThenCallbackRoutine(wait,()=>{
				popup.GetComponent<Animation>().Play(OPEN_ANIM);
				current_popup = popup;
			});
		}
	}

	public void Close()
	{
		if (current_popup != null)
		{
			current_popup.SetActive(false);
		}
	}

	public GachaPopUpBase GetPopUp(string key)
	{
		if (object_popup_dic.ContainsKey(key))
		{
			return object_popup_dic[key].GetComponent<GachaPopUpBase>();
		}else{
			return null;
		}
	}
	public void DestroyPopUp()
	{
		if (object_popup != null)
		{
			object_popup.SetActive(false);
			// Destroy is deferred to the end of the frame, so the object is deactivated and the
			// field cleared at once, letting LoadPopUp assign a fresh instance in the same frame.
			Destroy(object_popup);
			object_popup = null;
		}
	}

	void LoadPopUp(string popup_name)
	{
		var popup = Resources.Load(POPUP_PATH + popup_name);
		object_popup = Instantiate(popup) as GameObject;
		object_popup.SetActive(false);
	}
	void ResetTransform(Transform parent ,Transform target)
	{
		// Setting parent keeps the world position, so the local position, rotation and scale are
		// reset afterwards to put the pop-up at the parent's origin.
		target.parent = parent;
		target.localPosition = Vector3.zero;
		target.localEulerAngles = Vector3.zero;
		target.localScale = Vector3.one;
	}
}
