/*
 * Shows the item-drop result screen after a mission, then walks the player through a chain of
 * reward popups, advancing one step per tap. OnEnable reads the NewMissionResultModel from the
 * page arguments, and SetDropItemData fills the item slots and splits character and plan-piece
 * drops into two lists. Update advances the chain on a mouse press while sceneChangeFlg is set.
 * The int get_state records where the chain is: CheckPopUpAnimation picks the next popup in the
 * fixed order characters, plan pieces, plan completion, and the open and close coroutines update
 * get_state and set sceneChangeFlg again. When nothing is left to show, the same result data is
 * passed on to the MissionResultItemBonus page, while the OnTouch methods and ApplyResultData work
 * from result_model and PlayMaker fsm events instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;


public class MissionResultItem1ViewController : BaseViewController
{
    /// <summary>
    /// Values for get_state. 0 is the start; the odd values 1, 3 and 5 mean that stage's popup is
    /// open and waiting for a tap; the even values 2, 4 and 6 mean that stage is finished or was
    /// skipped. CheckPopUpAnimation moves through the stages in ascending order.
    /// </summary>
    private const int OFFSET_STATE = 0;
    private const int ChARA_GET_STATE = 1;
    private const int ChARA_GET_STATE_END = 2;
    private const int SHIP_PLAN_GET_STATE = 3;
    private const int SHIP_PLAN_GET_STATE_END = 4;
    private const int SHIP_GET_STATE = 5;
    private const int SHIP_GET_STATE_END = 6;
    private const int EFFECT_END_STATE = 7;

    /// <summary>
    /// Receives the events sent by OnTouchIdle, OnTouchFirstClear, OnTouchGainChara and
    /// OnTouchGainPlan.
    /// </summary>
    public PlayMakerFSM fsm;
    public BaseSceneManager basesceneManager;

    /// <summary>
    /// Current step of the popup chain, one of the state constants above. SetDataEnd puts it back
    /// to OFFSET_STATE each time drop data is set.
    /// </summary>
    private int get_state = 0;


    /// <summary>
    /// ゲームリザルト
    /// </summary>
    public UILabel area_name_lbl;
    public UILabel score_lbl;
    public UILabel no_item_notice_label;

    /// <summary>
    /// ドロップアイテム
    /// </summary>
    public ResultDopItemUI[] drop_item_uis = new ResultDopItemUI[10];

    /// <summary>
    /// 初クリ報酬ポップアップ
    /// </summary>
    public FirstClearPopupUI first_clear_popupui;

    /// <summary>
    /// キャラ獲得報酬ポップアップ
    /// </summary>
    public GainCharaPopupUI chara_popupui;

    /// <summary>
    /// 設計図獲得報酬ポップアップ
    /// </summary>
    public GainShipPlanPopupUI ship_plan_popupui;

    /// <summary>
    /// 設計図完成報酬ポップアップ
    /// </summary>
    public ShipPlanCompletePopupUI ship_plan_complete_popupui;

    /// <summary>
    /// Root objects of the popups. The character, plan and completion roots are activated just
    /// before their open step and deactivated after their close animation.
    /// </summary>
    public GameObject first_Clear_PopupObj;
    public GameObject chara_PopupObj;
    public GameObject ship_Plan_PopupObj;
    public GameObject ship_Plan_Complete_PopupObj;

    /// <summary>
    /// OnEnable takes this from page_move_args[0]. The popup chain reads every reward from it.
    /// </summary>
    public NewMissionResultModel receiveMissionResultData;  //受け取ったリザルトデータ

    /// <summary>
    /// Null until SetDropItemData finds at least one drop. CheckPopUpAnimation treats null and
    /// empty the same way and skips the stage.
    /// </summary>
    public List<MChar> dropCharList;        // 獲得したキャラのリスト
    public List<MShipPlanPiece> dropShipPlanPieceList;  // 獲得した設計図のパネルのリスト

    /// <summary>
    /// Its Animation component plays every Popup_* open and close clip, for all three popups.
    /// </summary>
    public GameObject PopUpGameObject;

    /// <summary>
    /// Reset to 0 in OnEnable. Each CharaGetPopUpAnimation shows dropCharList[dropCharIndex] and
    /// then advances it.
    /// </summary>
    int dropCharIndex;  // 獲得したキャラのindex

    /// <summary>
    /// Gate for Update: while true, a tap may advance the chain. Update clears it before acting, so
    /// taps during an animation are ignored. The coroutines set it again when their step is done.
    /// </summary>
    bool sceneChangeFlg = false;

    /// <summary>
    /// Source for the OnTouch methods and ApplyResultData. The tap-driven popup chain uses
    /// receiveMissionResultData instead.
    /// </summary>
    private MissionResultModel result_model;

    /// <summary>
    /// Next index into result_model.CharaDrops, used by OnTouchFirstClear and OnTouchGainChara.
    /// </summary>
    private int chara_drop_index;

    /// <summary>
    /// ドロップアイテム設定
    /// </summary>
    public void SetDropItemData()
    {
        // The area name comes straight from the stage info of the received result.
        area_name_lbl.text = receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.name;

        // エリア内のスコア
        score_lbl.text = receiveMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.score.ToString();

        // 前回の結果をクリア
        dropCharList = null;
        dropShipPlanPieceList = null;
        foreach (ResultDopItemUI item_ui in drop_item_uis)
        {
            // Empty entries in the slot array are skipped rather than dereferenced.
            if (item_ui == null) continue;
            item_ui.base_img.gameObject.SetActive(false);
            item_ui.item_img_sp.gameObject.SetActive(false);
            item_ui.item_img_texture.gameObject.SetActive(false);
            item_ui.rare_img.gameObject.SetActive(false);
            item_ui.price_num_label.gameObject.SetActive(false);
        }

        // ドロップなし
        no_item_notice_label.gameObject.SetActive (receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList.Count <= 0);

        // ドロップあり
        if (receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList.Count > 0)
        {
            // dropItemCount counts only non-character drops, so filled slots stay contiguous and
            // characters take no slot. For example, drops with categories 5, 1 and 11 fill slots 0
            // and 1, and the character goes to dropCharList.
            int dropCount = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList.Count;

            int dropItemCount = 0;  // アイテムのドロップ数

            dropCharList = new List<MChar>();

            dropShipPlanPieceList = new List<MShipPlanPiece>();

            for (int i = 0; i < dropCount; i++)
            {
                // drop_category picks the branch. 5 is a character and 4 a plan piece, which is
                // also shown in a slot. 1, 2 and the remaining values decide how the slot icon is
                // drawn, and 11, 12 and 13 add an amount label.
                int drop_category = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].drop_category;
                int item_id = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].item_id;

                // キャラドロップ
                if (drop_category == 5)
                {
                    Debug.Log("char");
                    if (drop_category == 5)
                    {
                        // The character master row is looked up by item_id. It is only collected
                        // here; CharaGetPopUpAnimation shows it later.
                        MChar dropChar = MasterDataManager.Instance.MCharList.Get(item_id);

                        dropCharList.Add(dropChar);
                    }
                }
                else
                {
                    // Both image kinds are hidden first, and the category branch below turns on
                    // exactly one of them.
                    drop_item_uis[dropItemCount].base_img.gameObject.SetActive(true);
                    drop_item_uis[dropItemCount].item_img_sp.gameObject.SetActive(false);
                    drop_item_uis[dropItemCount].item_img_texture.gameObject.SetActive(false);

                    if( drop_category == 4)
                    {
                        // Plan-piece sprites use only the last decimal digit of item_id: item_id
                        // 1023 gives the sprite name "4_3".
                        drop_item_uis[dropItemCount].item_img_sp.spriteName = "4_" + (receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].item_id % 10).ToString();
                        drop_item_uis[dropItemCount].item_img_sp.gameObject.SetActive(true);
                    }
                    else if (drop_category == 1)
                    {
                        // Category 1 uses the item id itself as the sprite name.
                        drop_item_uis[dropItemCount].item_img_sp.spriteName = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].item_id.ToString();
                        drop_item_uis[dropItemCount].item_img_sp.gameObject.SetActive(true);
                    }
                    else if(drop_category == 2)
                    {
                        // Category 2 shows a texture loaded from Textures/parts/ by item_id
                        // instead of a sprite.
                        drop_item_uis[dropItemCount].item_img_texture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/parts/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].item_id.ToString(),true,false);
                        DebugUtils.Log("parts Path =Textures/parts/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].item_id.ToString());
                        drop_item_uis[dropItemCount].item_img_texture.gameObject.SetActive(true);
                    }
                    else
                    {
                        // Any other category uses the category number as the sprite name, so every
                        // drop of that category shares one icon; category 11, for example, shows
                        // sprite "11".
                        drop_item_uis[dropItemCount].item_img_sp.spriteName = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].drop_category.ToString();
                        drop_item_uis[dropItemCount].item_img_sp.gameObject.SetActive(true);
                    }

					// レア
					int rank = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList [i].rank;

                    // Rank 3 and above gets the rare mark and the GetItem_Base2 base. Rank 2, for
                    // example, keeps GetItem_Base with no mark.
                    drop_item_uis[dropItemCount].rare_img.gameObject.SetActive(rank >= 3);

                    if (rank >= 3)
                    {
                       
                        drop_item_uis[dropItemCount].base_img.spriteName = "GetItem_Base2";
                    }
                    else
                    {
                        drop_item_uis[dropItemCount].base_img.spriteName = "GetItem_Base";
                    }
					
                    // The amount label is hidden by default. It is shown only for categories 13,
                    // 11 and 12, with DropInfoData.cp, gold and count respectively.
                    drop_item_uis[dropItemCount].price_num_label.gameObject.SetActive(false);

                    if (drop_category == 13)
                    {
                        int amount = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].DropInfoData.cp;
                        drop_item_uis[dropItemCount].price_num_label.text = amount.ToString();
                        drop_item_uis[dropItemCount].price_num_label.gameObject.SetActive(true);
                    }
                    else if (drop_category == 11)
                    {
                        int amount = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].DropInfoData.gold;
                        drop_item_uis[dropItemCount].price_num_label.text = amount.ToString();
                        drop_item_uis[dropItemCount].price_num_label.gameObject.SetActive(true);
                    }
                    else if (drop_category == 12)
                    {
                        int amount = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].DropInfoData.count;
                        drop_item_uis[dropItemCount].price_num_label.text = amount.ToString();
                        drop_item_uis[dropItemCount].price_num_label.gameObject.SetActive(true);
                    }

                    // Advanced only in this non-character branch.
                    dropItemCount++;
                }

                // 設計図
                if (drop_category == 4 )
                {

                    // A plan piece is both shown in a slot above and collected here. The lookup
                    // uses DropInfoData.id, not item_id.
                    int PlanID = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList[i].DropInfoData.id;

                    //  ShipPlan.tsvのIDであることに注意
                    MShipPlanPiece dropShipPlan = MasterDataManager.Instance.MShipPlanPieceList.Get(PlanID);
                    
                    dropShipPlanPieceList.Add(dropShipPlan);
                }
            }
        }
        // Runs even when nothing dropped, so the popup chain always restarts from the first stage.
        SetDataEnd();
    }

    private void SetDataEnd()
    {
        // CheckPopUpAnimation starts from this state on the next accepted tap.
        get_state = OFFSET_STATE;
    }

    // Update is called once per frame
    void Update ()
    {
        // 獲得アイテム、キャラ、設計図、設計完成ポップアップ
        if (Input.GetMouseButtonDown(0) == true && sceneChangeFlg == true)
        {
            // Cleared before any branch runs, so taps during the following animation do nothing
            // until a coroutine sets it again.
            sceneChangeFlg = false;

            MyPageSceneManager.PushSceneRemoveAndCheck();

            // 初クリ報酬の次へボタンが押されていない場合
            if (get_state == OFFSET_STATE)
            {
                // In the start state no popup is open yet, so this tap opens the first stage that
                // has something to show.
                CheckPopUpAnimation();
            }
            // 獲得キャラポップアップの次へボタンが押されたの場合
            else if (get_state == ChARA_GET_STATE)
            {
                // An odd state means a popup is open. The tap runs its close coroutine, which then
                // moves the chain on.
                StartCoroutine(CharaGetPopUpAnimationEnd());
            }
            // 獲得設計図ポップアップの次へボタンが押されたの場合
            else if (get_state == SHIP_PLAN_GET_STATE)
            {
                StartCoroutine(ShipPlanGetPopUpAnimationEnd(PopUpGameObject, "Popup_GainPlan_Close"));
            }
            // 設計図完成ポップアップの次へボタンが押されたの場合
            else if (get_state == SHIP_GET_STATE)
            {
                // Checked again so the completion popup closes only when one of the two rewards
                // exists.
                if ((receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData != null) || (receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList != null))
                {
                    StartCoroutine(ShipGetPopUpAnimationEnd(PopUpGameObject, "Popup_PlanComp_Close"));
                }
            }
            // ボーナス獲得ポップアップ
            else if (get_state == SHIP_GET_STATE_END)
            {
                // Reached by a tap after the chain has finished. It sends the same result data to
                // the bonus page that EndMoveAction does.
                object[] page_args = new object[1];
                // The result is stored in this controller's own page_move_args as well as passed
                // in page_args.
                page_move_args[0] = receiveMissionResultData;
                page_args[0] = receiveMissionResultData;
                MissionManager.instance.ChangeScenes(MyPageSceneManager.PAGE_NAMES.MissionResultItemBonus.ToString(), page_args);
            }
        }
    }

    /// <summary>
    /// ゲーム結果の次のシーンに移動する
    /// </summary>
    private void EndMoveAction()
    {
        // Ends the chain: the whole received result is passed as the only page argument to the
        // MissionResultItemBonus page.
        DebugUtils.Log("EndMoveAction");

        object[] page_args = new object[1];
        page_move_args[0] = receiveMissionResultData;
        page_args[0] = receiveMissionResultData;

        MissionManager.instance.ChangeScenes(MyPageSceneManager.PAGE_NAMES.MissionResultItemBonus.ToString(), page_args);
    }

    /// <summary>
    /// 獲得キャラポップアップの次へボタンが押された場合
    /// </summary>
    private void CheckPopUpAnimation()
    {
        // キャラ獲得
        if (get_state == OFFSET_STATE)
        {
            // The stages are checked with plain ifs, not else-ifs. A skipped stage sets the next
            // state and falls straight into the next check in the same call. For example, with no
            // characters and no plan pieces, one call goes from 0 to 2 to 4 and then opens the
            // completion popup or leaves the screen.
            if (dropCharList == null)
            {
                get_state = ChARA_GET_STATE_END;
            }
            else
            {
                if (dropCharList.Count > 0)
                {
                    // Opening a popup leaves get_state unchanged here. Its coroutine sets the odd
                    // state after the open step, so the later checks in this call do not match.
                    chara_PopupObj.SetActive (true);
                    SoundManager.PlayResultWindow ();
                    StartCoroutine("CharaGetPopUpAnimation");
                }
                else
                {
                    get_state = ChARA_GET_STATE_END;
                }
            }
        }

        // 設計図獲得
        if (get_state == ChARA_GET_STATE_END)
        {
            // The close coroutines call this method again with the state they have just set, so it
            // resumes at the following stage.
            if (dropShipPlanPieceList == null)
            {
                get_state = SHIP_PLAN_GET_STATE_END;
            }
            else
            {
                if (dropShipPlanPieceList.Count > 0)
                {
                    ship_Plan_PopupObj.SetActive (true);
                    SoundManager.PlayResultWindow ();
                    StartCoroutine("ShipPlanGetPopUpAnimation");
                }
                else
                {
                    get_state = SHIP_PLAN_GET_STATE_END;
                }

            }
        }

        // 設計図完成
        if (get_state == SHIP_PLAN_GET_STATE_END)
        {
            // The completion stage runs when either a ship reward or a plan reward is present.
            // With neither, the state becomes SHIP_GET_STATE_END and the screen leaves at once.
            if ((receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData != null) || (receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList != null))
            {
                ship_Plan_Complete_PopupObj.SetActive(true);
                SoundManager.PlayResultWindow();
                StartCoroutine("ShipGetPopUpAnimation");
            }
            else
            {
                get_state = SHIP_GET_STATE_END;
                EndMoveAction();
            }
        }
    }

    /// <summary>
    /// ポップアップアニメーションを再生する
    /// </summary>
    private IEnumerator AnimationPlayeEnd(GameObject AnimeObj, string animeName)
    {
        
        // Starts the clip on AnimeObj's Animation component, then yields once per frame while
        // isPlaying is false. The coroutine returns as soon as the clip reports playing, so
        // callers resume just after it starts.
        AnimeObj.GetComponent<Animation>().Play (animeName);

        while (AnimeObj.GetComponent<Animation>().isPlaying==false)
        {
            yield return 2;
        }
    }

    /// <summary>
    /// 獲得キャラポップアップを再生する
    /// </summary>
    private IEnumerator CharaGetPopUpAnimation()
    {
        // Loads the icon texture for the character at dropCharIndex. The index is advanced only
        // after the open step, so the next call shows the next character.
        chara_popupui.GetComponent<GainCharaPopupUI>().chara_image.mainTexture = ResourceLoader.Load<Texture2D>(
            AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon,
                dropCharList[dropCharIndex].Id),true,false);
        
        yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainChara_Open"));

        dropCharIndex++;
        
        // ChARA_GET_STATE tells Update that the next tap closes this popup.
        get_state = ChARA_GET_STATE;
        
        // 画面遷移可能にする
        sceneChangeFlg = true;
    }

    /// <summary>
    /// 獲得キャラポップアップの次へボタンが押された場合
    /// </summary>
    private IEnumerator CharaGetPopUpAnimationEnd()
    {
        yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainChara_Close"));

        // Set before the check below, so that CheckPopUpAnimation, if called, skips straight to
        // the plan stage.
        get_state = ChARA_GET_STATE_END;

        chara_PopupObj.SetActive(false);

        SoundManager.PlayResultWindow();

        // 全キャラ表示済みなら次のポップアップへ
        if (dropCharIndex >= dropCharList.Count)
        {
            // 画面にポップアップを出す
            CheckPopUpAnimation();
        }
        else
        {
            // More characters remain, so the popup is reopened for the next one, and the state
            // returns to ChARA_GET_STATE when its open step ends. With two characters, indexes 0
            // and 1 are shown on consecutive taps before the plan stage.
            chara_PopupObj.SetActive(true);
            SoundManager.PlayResultWindow();
            StartCoroutine("CharaGetPopUpAnimation");
        }
    }

    /// <summary>
    /// 獲得設計図ポップアップを再生する
    /// </summary>
    private IEnumerator ShipPlanGetPopUpAnimation()
    {

        // 獲得したパネルの数
        int loopcnt = ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp.Length;
        
        // Both regular and requirement drops count toward the pieces shown below.
        List<NewMissionResultModel.Drops> reqularDropDatas = receiveMissionResultData.MissionResultDataList.ResultDetailData.RegularDropDataList;
        List<NewMissionResultModel.RequirementDrops> requirementDropDatas = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList;

        // Slot i shows the piece under key "i+1" of the piece dictionary, so slot 0 reads
        // piece["1"]. The dictionary needs a key for every plan image slot.
        for (int i = 0; i < loopcnt; ++i)
        {
            // 1ボスで取得できるパネルの種類
            NewMissionResultModel.PlanPieceDetail getPieceData = receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipPlanDataList.piece[(i + 1).ToString()];

            // 通常ドロップ判定
            foreach (NewMissionResultModel.Drops drop in reqularDropDatas)
            {
                // The count grows by one for each regular drop and each requirement drop whose
                // item_id equals the piece id, added to the count the piece already had. For
                // example, count 0 with one matching regular drop and two matching requirement
                // drops gives 3.
                if(drop.item_id == getPieceData.id)
                {
                    getPieceData.count += 1;
                }
            }

            foreach(NewMissionResultModel.RequirementDrops drop in requirementDropDatas)
            {
                if(drop.item_id == getPieceData.id)
                {
                    getPieceData.count += 1;
                }
                
            }

            // 1以上なら獲得しているので、パネル名とその枚数をポップアップに表示
            if (getPieceData.count > 0)
            {
                // A collected piece is drawn at full colour with its count and the count's
                // background. An uncollected piece is dimmed to 0.4 grey and loses both.
                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp[i].GetComponent<AnimatedColor>().color =
                new Color(1.0f, 1.0f, 1.0f);   // 一度色を表示する

                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].text = getPieceData.count.ToString();
                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].gameObject.SetActive(true);  // 数
                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_bg_sp[i].gameObject.SetActive(true); // num_lblの背景
            }
            else
            {
                // 獲得している可能性が無いので、パネル名とその枚数をポップアップに表示させない
                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp[i].GetComponent<AnimatedColor>().color =
                    new Color(0.4f, 0.4f, 0.4f);

                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].gameObject.SetActive(false);
                ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_bg_sp[i].gameObject.SetActive(false);
            }

            // The completion label follows shipPlanCompleteFlg. It is set inside the loop, once
            // per slot, always with the same value.
            ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_complete_lbl.gameObject.SetActive(receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanCompleteFlg);
        }

        yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainPlan_Open"));

        // SHIP_PLAN_GET_STATE tells Update that the next tap closes this popup.
        get_state = SHIP_PLAN_GET_STATE;

        // 画面遷移可能にする
        sceneChangeFlg = true;
    }
    
    /// <summary>
    /// 獲得設計図ポップアップの次へボタンが押された場合
    /// </summary>
    private IEnumerator ShipPlanGetPopUpAnimationEnd(GameObject AnimeObj, string animeName)
    {
        AnimeObj.GetComponent<Animation>().Play(animeName);
        
        yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainPlan_Close"));

        // Set before CheckPopUpAnimation so that it resumes at the completion stage.
        get_state = SHIP_PLAN_GET_STATE_END;

        ship_Plan_PopupObj.SetActive(false);

        SoundManager.PlayResultWindow();
        // 画面にポップアップを出す
        CheckPopUpAnimation();
    }

    /// <summary>
    /// 設計図完成ポップアップを再生する
    /// </summary>
    private IEnumerator ShipGetPopUpAnimation()
    {
        
        // Every content element is hidden first. At most one branch below turns on the element
        // that fits the reward.
        ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.gameObject.SetActive(false);
        ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ItemSprite.gameObject.SetActive(false);
        ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().parts_image.gameObject.SetActive(false);

        ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().imageBase.SetActive(false);

        ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().notice_lbl.gameObject.SetActive(false);

		// The completed label stays hidden through the open step. It is shown at the end, after
		// its text has been set.
		ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().plan_completed_label.gameObject.SetActive (false);
        // 艦船が造船可能だった場合
        if (receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData != null)
        {
            // A built ship takes priority over the plan reward. Its texture is loaded from
            // Textures/ships/ plus the ship id.
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.gameObject.SetActive(true);
            DebugUtils.Log("receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.id" + receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.id.ToString());
            
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.id,true,false);

            yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Open"));

            // The texts are filled only after the open step returns.
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_name_sentence_lbl.text = "「" + receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.name + "」を造船しました";
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().plan_completed_label.text = "[abdfff]飛行艇を入手しました!!";
        }

        // The plan's first completion builds the plan's ship: its id is the plan_id, as for
        // rewardShip, and ShipRewardData is null here.
        else if (receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.is_first != 0)
        {
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.gameObject.SetActive(true);
            DebugUtils.Log("receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.plan_id" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.plan_id.ToString());
            
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.plan_id,true,false);
            DebugUtils.Log("Ship Texture Load");

            yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Open"));

            // Same display as the ship branch, but the name comes from the ship master row looked
            // up by plan_id.
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_name_sentence_lbl.text = "「" + MasterDataManager.Instance.MShipList.Get(receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.plan_id).Name + "」を造船しました";
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().plan_completed_label.text = "[abdfff]飛行艇を入手しました!!";
        }

        // 設計図完成ポップアップ
        else if (receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.category == 1)
        {
            // Category 1 shows an item sprite named by item_id, together with the background image
            // and the notice label.
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ItemSprite.gameObject.SetActive(true);

            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ItemSprite.spriteName = receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.item_id.ToString();

            yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Open"));


            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_name_sentence_lbl.text = "「" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.name + "」を獲得しました";

            // 背景画像を表示
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().imageBase.SetActive(true);

            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().notice_lbl.gameObject.SetActive(true);
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().plan_completed_label.text = "[abdfff]設計図が完成しました!!";
        }
        // 設計図完成報酬は蒼龍固有ボーナスパーツだった場合：蒼龍固有ボーナスパーツ
        else if (receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.category == 2)
        {
            // Category 2 shows a parts texture loaded from Textures/parts/ by item_id. Its texts
            // and extra elements match category 1.
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().parts_image.gameObject.SetActive(true);

            DebugUtils.Log("parts ID =" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.item_id.ToString());
            DebugUtils.Log("parts Path =Textures/parts/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.item_id.ToString());
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().parts_image.mainTexture = ResourceLoader.Load<Texture2D>("Textures/parts/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.item_id.ToString(),true,false);
            yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Open"));

            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_name_sentence_lbl.text = "「" + receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.name + "」を獲得しました";

            // 背景画像を表示
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().imageBase.SetActive(true);

            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().notice_lbl.gameObject.SetActive(true);
            ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().plan_completed_label.text = "[abdfff]設計図が完成しました!!";
        }

        ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().plan_completed_label.gameObject.SetActive (true);

        dropCharIndex++;
        
        // SHIP_GET_STATE tells Update that the next tap closes this popup.
        get_state = SHIP_GET_STATE;
        
        // 画面遷移可能にする
        sceneChangeFlg = true;
    }
    
    /// <summary>
    /// 設計図完成ポップアップの次へボタンが押された場合
    /// </summary>
    private IEnumerator ShipGetPopUpAnimationEnd(GameObject AnimeObj, string animeName)
    {
        AnimeObj.GetComponent<Animation>().Play(animeName);

        yield return StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Close"));
        
        // sceneChangeFlg is set again here, so a later tap reaches the SHIP_GET_STATE_END branch
        // of Update.
        get_state = SHIP_GET_STATE_END;
        
        sceneChangeFlg = true;

        ship_Plan_Complete_PopupObj.SetActive(false);

        SoundManager.PlayResultWindow();
        // ゲーム結果の次のシーンに移る
        EndMoveAction();
    }


    void Start()
    {

    }

    /// <summary>
    /// Only forwards to the base class. OnEnable later reads page_move_args[0] as the result.
    /// </summary>
    public override void SetPageMoveArgs(object[] args)
    {
        base.SetPageMoveArgs(args);
    }


	void Init()
	{
    }


    void OnTouchIdle()
    {
        // If there are first-clear rewards, the first-clear popup opens; otherwise the FSM gets
        // GO_NEXT.
        if (result_model.FirstRewards.Count > 0)
        {
            fsm.SendEvent("OpenFirstClear");
        }
        else
        {
            fsm.SendEvent("GO_NEXT");
        }
    }

    void OnTouchFirstClear()
    {
        // Opening the character popup also loads the image at chara_drop_index and advances it, so
        // OnTouchGainChara continues with the next drop.
        if (result_model.CharaDrops.Count > 0)
        {
            fsm.SendEvent("OpenGainChara");

            chara_popupui.LoadCharaImage(result_model.CharaDrops[chara_drop_index].QuestDrop.Char.Id);

            chara_drop_index++;
        }
        else
        {
            fsm.SendEvent("GO_NEXT");
        }
    }

    void OnTouchGainChara()
    {
        // Each call shows the next character until all CharaDrops have been shown. It then opens
        // the plan popup if any plans dropped, and otherwise sends GO_NEXT.
        if (chara_drop_index < result_model.CharaDrops.Count)
        {
            fsm.SendEvent("OpenGainChara");

            chara_popupui.LoadCharaImage(result_model.CharaDrops[chara_drop_index].QuestDrop.Char.Id);

            chara_drop_index++;
        }
        else
        {
            if (result_model.ShipPlans.Count > 0)
            {
                fsm.SendEvent("OpenGainPlan");
            }
            else
            {
                fsm.SendEvent("GO_NEXT");
            }
        }
    }

    void OnTouchGainPlan()
    {
        // The completion popup opens only when there is a completion reward.
        if (result_model.ShipCompReward != null)
        {
            fsm.SendEvent("OpenPlanComp");
        }
        else
        {
            fsm.SendEvent("GO_NEXT");
        }
    }


    protected virtual void OnNextPage()
    {
        // Passes result_model as the only argument to the MissionResultItem2 page, whose
        // SetPageMoveArgs rejects anything that is not a MissionResultModel.
        MissionManager.instance.ChangeScenes("MissionResultItem2", new System.Object[] { result_model });
    }

    protected override void OnEnable()
    {
        // Back navigation is turned off while this result is shown.
        basesceneManager.IsBackEnabled = false;
        base.OnEnable();

        // All state is reset on every enable: the character index returns to 0, the result is read
        // again and the slots and get_state are refilled by SetDropItemData.
        dropCharIndex = 0;

        // The as-cast gives null when the argument is not a NewMissionResultModel, and
        // SetDropItemData would then throw on its first field access.
        receiveMissionResultData = page_move_args[0] as NewMissionResultModel;

        SetDropItemData();

        // The first tap is accepted at once. It goes to CheckPopUpAnimation because
        // SetDropItemData left the state at OFFSET_STATE.
        sceneChangeFlg = true;
    }


    // 結果をUIに設定します。
    void ApplyResultData()
    {
        // Reads result_model, not the received data. The notice label is toggled through enabled
        // here, rather than through SetActive as in SetDropItemData.
        area_name_lbl.text = result_model.QuestArea.Name;

        score_lbl.text = result_model.Score.ToString();

        no_item_notice_label.enabled = result_model.QuestDrops.Count == 0;

        // The same model is handed to the three popup views.
        first_clear_popupui.SetData(result_model);
        ship_plan_popupui.SetData(result_model);
        ship_plan_complete_popupui.SetData(result_model);
    }

}
