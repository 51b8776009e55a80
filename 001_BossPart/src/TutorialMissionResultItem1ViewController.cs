/*
 * Runs the tutorial mission result screen. It fills the area name, score and the first drop slot
 * from the tutorial result status, then shows up to three reward popups in a fixed order: gained
 * characters, ship plan pieces, then a completed ship. The integer get_state records the current
 * stage. CheckPopUpAnimation skips stages that have nothing to show and starts the open coroutine
 * of the first stage that does. When an open animation ends it sets a waiting state, and Update
 * turns a mouse press in that state into the matching close coroutine, which moves the chain on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMissionResultItem1ViewController : BaseViewController
{
	/// <summary>
	/// Odd values mean a popup is open and waiting for a tap; the _END values mean that stage is
	/// done and CheckPopUpAnimation may move past it.
	/// </summary>
	private const int OFFSET_STATE = 0;

	private const int ChARA_GET_STATE = 1;

	private const int ChARA_GET_STATE_END = 2;

	private const int SHIP_PLAN_GET_STATE = 3;

	private const int SHIP_PLAN_GET_STATE_END = 4;

	private const int SHIP_GET_STATE = 5;

	private const int SHIP_GET_STATE_END = 6;

	private const int EFFECT_END_STATE = 7;

	public PlayMakerFSM tutorial_manager_fsm;

	/// <summary>
	/// Taken from the singleton in Awake, which Unity runs before OnEnable, so SetDropItemData
	/// always finds it set.
	/// </summary>
	private TutorialMissionResultManager.Status status;

	public ResultDopItemUI[] drop_item_uis = new ResultDopItemUI[10];

	public UIAtlas dockAtlas;

	public PlayMakerFSM fsm;

	private int get_state;

	public UILabel area_name_lbl;

	public UILabel score_lbl;

	public UILabel no_item_notice_label;

	public FirstClearPopupUI first_clear_popupui;

	public GainCharaPopupUI chara_popupui;

	public GainShipPlanPopupUI ship_plan_popupui;

	public ShipPlanCompletePopupUI ship_plan_complete_popupui;

	public GameObject first_Clear_PopupObj;

	public GameObject chara_PopupObj;

	public GameObject ship_Plan_PopupObj;

	public GameObject ship_Plan_Complete_PopupObj;

	public NewMissionResultModel receiveMissionResultData;

	public List<MChar> dropCharList;

	public List<MShipPlanPiece> dropShipPlanPieceList;

	public GameObject PopUpGameObject;

	/// <summary>
	/// Position of the next character to show in dropCharList; reset in OnEnable and advanced after
	/// each character popup opens.
	/// </summary>
	private int dropCharIndex;

	public override void Awake()
	{
		if (tutorial_manager_fsm == null)
		{
			// Falls back to a scene lookup by object name when nothing was assigned in the
			// inspector.
			tutorial_manager_fsm = GameObject.Find("TutorialFSM").GetComponent<PlayMakerFSM>();
		}
		status = TutorialMissionResultManager.instance.status;
	}

	protected void OnNextPage()
	{
		Debug.Log("void OnNextPage()");
	}

	public void SetDropItemData()
	{
		Debug.Log("void SetDropItemData()");
		area_name_lbl.text = status.stage_name;
		// Concatenating with an empty string turns the numeric score into label text.
		score_lbl.text = string.Empty + status.score;
		no_item_notice_label.gameObject.SetActive(!status.item_exist);
		// Only slot 0 is filled; an ITEM shows a named sprite, while PARTS hides the price and
		// sprite and shows a texture loaded from the parts path.
		if (status.item_exist)
		{
			if (status.item_category == TutorialMissionResultManager.Status.ItemCategory.ITEM)
			{
				drop_item_uis[0].item_img_sp.spriteName = status.item_name;
				drop_item_uis[0].item_img_sp.GetComponent<UITexture>().enabled = false;
			}
			if (status.item_category == TutorialMissionResultManager.Status.ItemCategory.PARTS)
			{
				drop_item_uis[0].price_num_label.enabled = false;
				drop_item_uis[0].item_img_sp.GetComponent<UISprite>().enabled = false;
				drop_item_uis[0].item_img_texture.enabled = true;
				drop_item_uis[0].item_img_texture.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetShipPartsTexturePath(status.item_name), true, false);
			}
		}
		else
		{
			drop_item_uis[0].gameObject.SetActive(false);
		}
	}

	private void SetDataEnd()
	{
		Debug.Log("DataSetEnd");
		// Restarts the popup chain from the first stage.
		get_state = OFFSET_STATE;
		CheckPopUpAnimation();
	}

	private void Update()
	{
		// Taps act only in the waiting states; while an open animation plays, get_state still
		// holds OFFSET or an _END value, so a tap is ignored.
		if (Input.GetMouseButtonDown(0))
		{
			Debug.Log("Input.GetMouseButtonDown(0)");
			if (get_state == ChARA_GET_STATE)
			{
				Debug.Log("get_state == ChARA_GET_STATE");
				StartCoroutine("CharaGetPopUpAnimationEnd");
			}
			else if (get_state == SHIP_PLAN_GET_STATE)
			{
				Debug.Log("get_state == SHIP_PLAN_GET_STATE");
				StartCoroutine(ShipPlanGetPopUpAnimationEnd(PopUpGameObject, "Popup_GainPlan_Close"));
			}
			else if (get_state == SHIP_GET_STATE)
			{
				Debug.Log("get_state == SHIP_GET_STATE");
				// The completed-ship popup closes only when reward data exists.
				if (receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData != null)
				{
					StartCoroutine(ShipGetPopUpAnimationEnd(PopUpGameObject, "Popup_PlanComp_Close"));
				}
			}
		}
	}

	private void CheckPopUpAnimation()
	{
		Debug.Log("CheckLvUpAnimation");
		// These are separate ifs, not else-ifs, so a stage that marks itself ended falls straight
		// into the next check. For example, an empty dropCharList sets state 2, and the ship plan
		// check runs in the same call.
		if (get_state == OFFSET_STATE)
		{
			Debug.Log("OFFSET_STATE");
			if (dropCharList == null)
			{
				get_state = ChARA_GET_STATE_END;
			}
			else if (dropCharList.Count > 0)
			{
				chara_PopupObj.SetActive(true);
				StartCoroutine("CharaGetPopUpAnimation");
			}
			else
			{
				get_state = ChARA_GET_STATE_END;
			}
		}
		if (get_state == ChARA_GET_STATE_END)
		{
			Debug.Log("ChARA_GET_STATE_END");
			if (dropShipPlanPieceList == null)
			{
				get_state = SHIP_PLAN_GET_STATE_END;
			}
			else if (dropShipPlanPieceList.Count > 0)
			{
				ship_Plan_PopupObj.SetActive(true);
				StartCoroutine("ShipPlanGetPopUpAnimation");
			}
			else
			{
				get_state = SHIP_PLAN_GET_STATE_END;
			}
		}
		if (get_state == SHIP_PLAN_GET_STATE_END)
		{
			Debug.Log("SHIP_LVUP_STATE_END");
			// Without ship reward data, the state becomes SHIP_GET_STATE_END and no further popup
			// starts.
			if (receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData != null)
			{
				ship_Plan_Complete_PopupObj.SetActive(true);
				StartCoroutine("ShipGetPopUpAnimation");
			}
			else
			{
				get_state = SHIP_GET_STATE_END;
			}
		}
	}

	private IEnumerator AnimationPlayeEnd(GameObject AnimeObj, string animeName)
	{
		AnimeObj.GetComponent<Animation>().Play(animeName);
		// Checks isPlaying once per frame; yielding a plain value waits one frame.
		while (AnimeObj.GetComponent<Animation>().isPlaying)
		{
			yield return 2;
		}
	}

	private IEnumerator CharaGetPopUpAnimation()
	{
		chara_popupui.GetComponent<GainCharaPopupUI>().chara_image.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, dropCharList[dropCharIndex].ToString()), true, false);
		yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainChara_Open"));
		// Incremented after opening, so the close coroutine can compare the index with the list
		// count. With two characters, the first close sees 1 < 2 and reopens; the second sees 2 >=
		// 2 and moves on.
		dropCharIndex++;
		get_state = ChARA_GET_STATE;
	}

	private IEnumerator CharaGetPopUpAnimationEnd()
	{
		yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainChara_Close"));
		get_state = ChARA_GET_STATE_END;
		chara_PopupObj.SetActive(false);
		if (dropCharIndex >= dropCharList.Count)
		{
			CheckPopUpAnimation();
		}
		else
		{
			chara_PopupObj.SetActive(true);
			StartCoroutine("CharaGetPopUpAnimation");
		}
	}

	private IEnumerator ShipPlanGetPopUpAnimation()
	{
		int loopcnt = ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp.Length;
		GainShipPlanPopupUI local_GainShipPlanPopupUI = ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>();
		int dataindex = 0;
		// Id % 10 - 1 gives a piece's slot, so Id 23 maps to slot 2. dataindex advances only on a
		// match, so pieces must be listed in ascending slot order. Matched slots are greyed and
		// their numbers hidden; the others are shown white with numbers.
		for (int i = 0; i < loopcnt; i++)
		{
			if (dataindex < dropShipPlanPieceList.Count && dropShipPlanPieceList[dataindex].Id % 10 - 1 == i)
			{
				local_GainShipPlanPopupUI.plan_img_sp[i].GetComponent<AnimatedColor>().color = new Color(0.4f, 0.4f, 0.4f);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].gameObject.SetActive(false);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_bg_sp[i].gameObject.SetActive(false);
				dataindex++;
			}
			else
			{
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp[i].GetComponent<AnimatedColor>().color = new Color(1f, 1f, 1f);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].gameObject.SetActive(true);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_bg_sp[i].gameObject.SetActive(true);
			}
		}
		yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainPlan_Open"));
		get_state = SHIP_PLAN_GET_STATE;
	}

	private IEnumerator ShipPlanGetPopUpAnimationEnd(GameObject AnimeObj, string animeName)
	{
		AnimeObj.GetComponent<Animation>().Play(animeName);
		yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainPlan_Close"));
		// Only after the close animation ends is the stage marked done and the chain resumed
		// toward the ship stage.
		get_state = SHIP_PLAN_GET_STATE_END;
		ship_Plan_PopupObj.SetActive(false);
		CheckPopUpAnimation();
	}

	private IEnumerator ShipGetPopUpAnimation()
	{
		// The ship texture path is built from the reward's id.
		ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.id, true, false);
		yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Open"));
		dropCharIndex++;
		get_state = SHIP_GET_STATE;
	}

	private IEnumerator ShipGetPopUpAnimationEnd(GameObject AnimeObj, string animeName)
	{
		AnimeObj.GetComponent<Animation>().Play(animeName);
		yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Close"));
		// The ship stage is last, so closing it does not call CheckPopUpAnimation again.
		get_state = SHIP_GET_STATE_END;
		ship_Plan_Complete_PopupObj.SetActive(false);
	}

	private void Start()
	{
	}

	public override void SetPageMoveArgs(object[] args)
	{
		base.SetPageMoveArgs(args);
	}

	private void Init()
	{
	}

	private void OnTouchIdle()
	{
		// Each touch handler advances the FSM with the same GO_NEXT event.
		fsm.SendEvent("GO_NEXT");
	}

	private void OnTouchFirstClear()
	{
		fsm.SendEvent("GO_NEXT");
	}

	private void OnTouchGainChara()
	{
		fsm.SendEvent("GO_NEXT");
	}

	private void OnTouchGainPlan()
	{
		fsm.SendEvent("GO_NEXT");
	}

	protected override void OnEnable()
	{
		Debug.Log("OnEnable");
		base.OnEnable();
		// Reset before the data refresh so a re-enabled screen starts from the first dropped
		// character.
		dropCharIndex = 0;
		SetDropItemData();
	}

	private void ApplyResultData()
	{
		Debug.Log("ApplyResultData called...");
	}
}
