/*
 * Shows the second result page from a MissionResultModel passed as the first page argument. It
 * fills the labels and drop slots, and on leaving goes to the raid boss encounter, the mission
 * list or the map.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;


public class MissionResultItem2ViewController : BaseViewController
{

    public PlayMakerFSM fsm;

    /// <summary>
    /// ゲームリザルト
    /// </summary>
    public UILabel area_name_lbl;
    public UILabel score_lbl;
    public UILabel no_item_notice_label;

    // ---------------- //

    private MissionResultModel result_model;

    /// <summary> ドロップアイテム</summary>
    public ResultDopItemUI[] drop_item_uis = new ResultDopItemUI[10];

    public GameObject menu_button;
    public GameObject back_button;

    public bool raidFlag;

    void Start()
    {
        result_model = PageMoveArgs[0] as MissionResultModel;

        Init();
    }

    public override void SetPageMoveArgs(object[] args)
    {
        // The type is checked before the base stores the arguments, so the cast in Start never
        // gets another type. Any other argument throws a UnityException.
        if ((args[0] is MissionResultModel) == false)
        {
            throw new UnityException("args is not MissionResultModel.");
        }

        base.SetPageMoveArgs(args);
    }

	void Init()
	{

		ApplyResultData();

        // ドロップ品系
        MQuestDropAddition[] drops = result_model.QuestDropAdditions.Select(row => row.QuestDropAddition).ToArray();

        drop_item_uis.Each((ui, i) => {

            // Slot i shows drop i. Slots past the drop count are hidden, and drops past the slot
            // count are not shown.
            if (i < drops.Length) {

                ui.gameObject.SetActive(true);
                ui.SetDataOnUI(drops[i]);
            }
            else {

                ui.gameObject.SetActive(false);
            }
        });
    }

    void Update()
    {
    }

    /// <summary>
    /// 次のページへ移動
    /// </summary>
    private void OnNextPage()
    {
        // The menu and back buttons are turned back on before leaving.
        if (!menu_button.activeSelf)
            menu_button.SetActive(true);

        if (!back_button.activeSelf)
            back_button.SetActive(true);

        if (raidFlag)
        {
            MissionManager.instance.ChangeScenes(MissionManager.PageName.RAIDBOSS_ENCOUNT, null);
        }
        else {
            ChangeScene();
        }
    }

    private void ChangeScene()
    {
        int areaId = result_model.AreaId;

        string areaIdAsString = areaId.ToString();

        // Only the last decimal digit of AreaId is compared with the number of quest areas. For
        // example, area 203 gives index 3: with 3 areas the map opens, otherwise the mission list
        // opens for result_model.QuestStage.
        char areaIndexChar = areaIdAsString[areaIdAsString.Length - 1];

        int areaIndex = int.Parse(areaIndexChar.ToString());

        int areaCount = BaseSingleton<UserDataManager>.Instance.QuestAreaDatas.Count;

        if (areaIndex != areaCount)
        {
            string pageName = MyPageSceneManager.PAGE_NAMES.MissionList.ToString();

            MissionManager.instance.ChangeScenes(pageName, new object[] { result_model.QuestStage });
            
            // リザルト固有の処理
            // リザルトの次へボタンでミッションリストに移動する場合、
            // シーン履歴が特殊になるため、シーン履歴を修正する
            MissionManager.instance.ModifySceneHistoryForResultMissionList();
        }
        else
        {
            string sceneName = MyPageSceneManager.SCENE_NAMES.Mission.ToString();

            string nextPageName = MyPageSceneManager.PAGE_NAMES.Map.ToString();

            MyPageSceneManager.ChangeSceneAsync(sceneName, nextPageName,new List<object>(){"true","1"});

            // リザルト固有の処理
            // リザルトの次へボタンでマップに移動する場合、
            // シーン履歴が特殊になるため、シーン履歴を修正する
            MissionManager.instance.ModifySceneHistoryForResultMap();
        }
    }


    /// <summary>
    /// 結果をUIに設定します。
    /// </summary>
    void ApplyResultData()
    {
        area_name_lbl.text = result_model.QuestArea.Name;

        score_lbl.text = result_model.Score.ToString();

        // The notice shows only when there are no drop additions.
        no_item_notice_label.enabled = result_model.QuestDropAdditions.Count == 0;

    }
}
