/*
 * Ends a mission battle and moves the player to the next screen. MissionEnd and MissionLoseEnd
 * build a form from MissionBattleWork's model and post it through an HttpClientWindow attached to
 * a host object. On success they call ChangeResultPage or ChangeStagePage. Those two pick the
 * LimitMission or Mission scene from space_id, pass the ids as scene arguments and clear
 * MissionBattleWork, so any data they need must be read before ClearWork runs.
 */
using System.Collections.Generic;
using UnityEngine;
using MissionBattle;

/// <summary>
/// Mission関連の画面遷移周りの処理を担当するclass
/// </summary>
public class MissionPageUtil : MonoBehaviour
{
    public static void ChangeStagePage(int tips_type = 0, int status_type = -1)
    {
        var Work = BaseSingleton<MissionBattleWork>.Instance;
        var args = new List<object>();
        // The first two arguments are fixed zeros, followed by mission id, space id and tips type
        // in that order.
        args.Add(0);
        args.Add(0);
        args.Add(BaseSingleton<MissionBattleWork>.Instance.mission_id);
        args.Add(BaseSingleton<MissionBattleWork>.Instance.space_id);
        args.Add(tips_type);

        // A raid event with status_type 2 goes to the raid boss web view instead of the mission
        // list, and returns early after clearing the work.
        if (BaseSingleton<MissionBattleWork>.Instance.Model.mission_info.is_raid_event && status_type == 2)
        {
            string url = EnvironmentConfig.BaseURL + "/eventRaidBoss";
            BaseSingleton<GameWork>.Instance.simple_webview_url = url;
            MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
            BaseSingleton<MissionBattleWork>.Instance.ClearWork();
            return;
        }

        string sceneName = string.Empty;

        // space_id 0 selects the LimitMission scene; any other value selects Mission.
        if (Work.Model.space_id == 0)
        {
            sceneName = MyPageSceneManager.SCENE_NAMES.LimitMission.ToString();
        }
        else
        {
            sceneName = MyPageSceneManager.SCENE_NAMES.Mission.ToString();
        }

        MyPageSceneManager.ChangeSceneAsync(sceneName, MyPageSceneManager.PAGE_NAMES.MissionList.ToString(), args);
        // Cleared after the scene change is requested, since the args above were already read from
        // the work.
        BaseSingleton<MissionBattleWork>.Instance.ClearWork();

    }

    public static void ChangeResultPage()
    {
        var Work = BaseSingleton<MissionBattleWork>.Instance;

        var play_id = Work.Model.play_id.ToString();

        var space_id = Work.Model.space_id.ToString();
        var mission_id = Work.Model.mission_id.ToString();
        var stage_id = Work.Model.stage_id.ToString();
        
        // Debug settings can replace the space, mission and stage ids and, separately, the play
        // id. The scene choice below still uses the model's real space_id.
        if (MissionDebugConfig.MissionBattleSetting.is_dummy_start_id)
        {
            space_id = MissionDebugConfig.MissionBattleSetting.space_id.ToString();
            mission_id = MissionDebugConfig.MissionBattleSetting.mission_id.ToString();
            stage_id = MissionDebugConfig.MissionBattleSetting.stage_id.ToString();
        }

        if (MissionDebugConfig.MissionBattleSetting.is_dummy_play_id)
        {
            play_id = MissionDebugConfig.MissionBattleSetting.play_id.ToString();
        }

        // リザルト画面にシーン遷移。
        var args = new List<object>();
        // The order is play, space, mission, stage, and all four are strings here.
        args.Add(play_id);
        args.Add(space_id);
        args.Add(mission_id);
        args.Add(stage_id);

        string sceneName = string.Empty;

        if (Work.Model.space_id == 0)
        {
            sceneName = MyPageSceneManager.SCENE_NAMES.LimitMission.ToString();
        }
        else
        {
            sceneName = MyPageSceneManager.SCENE_NAMES.Mission.ToString();
        }


        MyPageSceneManager.ChangeScene(
            sceneName,
            MyPageSceneManager.PAGE_NAMES.MissionResult.ToString(),
            args);

        // Cleared after ChangeScene returns, so nothing after this point may read the model.
        Work.ClearWork();

    }

    /// <summary>
    /// ミッションバトルの正常終了処理
    /// </summary>
    /// <param name="isDefault"> 通常終了か </param>
    public static void MissionEnd(bool isDefault = false, GameObject windowParent = null, GameObject httpParent = null)
    {
        var go = windowParent;
        // Defaults: the window goes under the battle frame view, and the HTTP component goes onto
        // the MissionBattleManager object.
        if (go == null) go = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.gameObject;

        var httpObj = httpParent;
        if (httpObj == null) httpObj = BaseSingleton<MissionBattleManager>.Instance.gameObject;

        // A new HttpClientWindow component is added on each call. Its success callback moves to
        // the result page, and its failure callback does nothing.
        var http = httpObj.AddComponent<HttpClientWindow>();
        http.Init(go, httpObj, (string success) =>
        {
            MissionPageUtil.ChangeResultPage();
        }, () =>
        {
        });

        var form = new WWWForm();
        var missionEndModel = BaseSingleton<MissionBattleWork>.Instance.EndModel;

        // isDefault selects the default play result. Either result is set before the end model is
        // encrypted below.
        if (isDefault) missionEndModel.SetDefaultPlayResult();
        else missionEndModel.SetPlayResult();

        var Work = BaseSingleton<MissionBattleWork>.Instance;
        var missionBattleModel = Work.Model;
        // param1 carries quest_start_time plus the score, encrypted with key2 and iv2; param2
        // carries the end model as encrypted JSON.
        var startTime = missionBattleModel.quest_start_time + missionEndModel.score;
        var encStartTime = Encryptor.Encrypt(Encryptor.key2, Encryptor.iv2, startTime.ToString());
        var encJson = missionEndModel.ToEncryptJson();

        form.AddField("param1", encStartTime);
        form.AddField("param2", encJson);

        var info = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
        if (info.is_raid_event == true)
        {
            var add_dmg = Encryptor.Encrypt(Encryptor.key, Encryptor.iv, info.add_damage.ToString());
            form.AddField("param", add_dmg);
            form.AddField("user_boss_id", BaseSingleton<MissionBattleWork>.Instance.user_boss_id);
            // add_damage is reset right after its encrypted copy is added to the form, before the
            // request is sent.
            info.add_damage = 0;
        }

        http.ConnectPost(EnvironmentConfig.MissionEndURL, form);
    }

    /// <summary>
    /// 撤退・敗北時の終了処理
    /// </summary>
    /// <param name="status_type">撤退か敗北か</param>
    /// <param name="windowParent"></param>
    /// <param name="httpParent"></param>
    public static void MissionLoseEnd(int status_type, GameObject windowParent = null, GameObject httpParent = null)
    {
        MissionInfo mi = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
        // tips_type is always 1 here and goes both to the server and to ChangeStagePage.
        int tips_type = 1;
        var go = windowParent;
        if (go == null) go = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.gameObject;

        var httpObj = httpParent;
        if (httpObj == null) httpObj = BaseSingleton<MissionBattleManager>.Instance.gameObject;

        var http = httpObj.AddComponent<HttpClientWindow>();
        http.Init(go, httpObj, (string success) =>
        {
            // On success, a raid defeat (status 3) goes to the result page; any other status
            // returns to the stage list.
            if (mi.is_raid_event == true && status_type == 3)
            {
                ChangeResultPage();
            }
            else
            {
                MissionPageUtil.ChangeStagePage(tips_type, status_type);
            }
            
        }, () =>
        {
        });

        var form = new WWWForm();
        var missionBattleModel = BaseSingleton<MissionBattleWork>.Instance.Model;
        form.AddField("space_id", missionBattleModel.space_id);
        form.AddField("mission_id", missionBattleModel.mission_id);
        form.AddField("tips_type", tips_type);
        form.AddField("mission_status", status_type); //1だと撤退、3だと敗北

        if (mi.is_raid_event == true)
        {
          
            // Only raid defeats send the encrypted damage; other raid statuses send just
            // user_boss_id.
            if (status_type == 3)
            {
                var add_dmg = Encryptor.Encrypt(Encryptor.key, Encryptor.iv, mi.add_damage.ToString());
                form.AddField("param", add_dmg);
            }


            form.AddField("user_boss_id", BaseSingleton<MissionBattleWork>.Instance.user_boss_id);
            mi.add_damage = 0;
        }
        else
        {
            // Non-raid missions send no request and go straight to the stage list.
            MissionPageUtil.ChangeStagePage(tips_type, status_type);
            return;
        }
     
        http.ConnectPost(EnvironmentConfig.MissionLoseEnd, form);
    }
}
