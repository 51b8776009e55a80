// The scene table: the scenes of the start-up, title, download, sign-in and My Page.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using HutongGames.PlayMaker;
using UnityEngine;

public static partial class SceneTable
{
    static void StartScenes()
    {
        Scene(FirstScene, Obj("SceneObj", typeof(CheckServer)), Obj("Splash_RennotoLogo", typeof(Animation)));
        // Initialize and its "common" child stay for the whole run (DontDestroyOnLoad): they hold
        // the code's global objects, found by type (BaseSingleton, MasterDataManager, MasterDB, the
        // GvG connection that Communication opens and GuildBattle uses) or by name ("SoundManager",
        // whose AudioListener the battle scenes switch).
        Scene("Initialize", Obj("Initialize", typeof(Initialize)),
            Obj("Initialize/common", typeof(GameWork), typeof(UserDataManager), typeof(GameApiManager),
                typeof(MasterDBManager), typeof(MasterDataManager), typeof(MasterDB),
                typeof(MissionWork), typeof(MissionBattleWork), typeof(CheckUpdateBundle),
                typeof(ImagesPoolLoader), typeof(FullSizeImagePoolLoader), typeof(GvGNetworkManager)),
            Obj("Initialize/common/SoundManager", typeof(SoundManager), typeof(AudioListener)),
            // MenuGiftData reads the loading indicator's "Container" child.
            Obj("Initialize/common/Loading/Container"), Obj("Initialize/common/Loading", typeof(Loading)),
            // These rename or destroy their own object, so each has one of its own (the tutorial's
            // step manager goes away at the first My Page visit).
            Obj("Initialize/common/TFIAPManager", typeof(TFIAPManager)),
            Obj("Initialize/common/ApiErrorPopupManager", typeof(ApiErrorPopupManager)),
            Obj("Initialize/TutorialStepManager", typeof(TutorialStepManager)),
            Graph("Initialize/common/fsm", ApiGraph("Initialize/common")));
        // Fox: no class of the code belongs to it (its move on to MultiplatformManage is not in the code).
        Scene("Fox");
        Scene("MultiplatformManage", Obj("SceneObj", typeof(MultiplatformManage)), UiRoot(),
            Obj(UIManager.UICAMERA_PATH + "Anchor/Panel"));
        Scene("Movie", Obj("SceneObj", typeof(MovieManager)));
        Scene("Top", Obj("SceneObj", typeof(TopManager), typeof(TopTermsManager)), UiRoot(),
            Obj(Frame + "Panel_Title/Anchor_TopLeft/Button_Debug"),
            Obj(Frame + "Panel_Title/Anchor_BottomRight/Button_Config", typeof(NGuiEventsToPlaymakerFsmEvents)));
        // TutorialCheck: SceneCallback (placed by no code) moves on to Communication.
        Scene("TutorialCheck", Obj("SceneObj", typeof(SceneCallback)), UiRoot(), Obj(Frame + "TopCamera"));
        // Download: MasterDataManager finds AssetBundleLoadScene on "SceneObj" here (DownloadManager's
        // own download step is empty, it is not this scene's).
        Scene("Download", Obj("SceneObj", typeof(AssetBundleLoadScene)), UiRoot(), Obj(Frame));
        Scene("Load", Obj("SceneObj", typeof(LoadManager)), UiRoot(), Obj(Frame + "TopCamera"));
        Scene("Communication", Obj("SceneObj", typeof(CommunicationManager)), UiRoot(), Obj(Frame + "WindowPanel"));
        Scene("LogInBonus", Obj("SceneObj", typeof(LoginSceneViewController)), UiRoot(), Obj(Frame + "LogInCamera"));
        Scene("MyPage", Obj("SceneObj", typeof(MenuSceneManager)), UiRoot(), MyPageTop(),
            Pages(("MyPage", typeof(MenuSceneViewController)), ("PreparationTop", typeof(MenuPreparationTopViewController)),
                ("DockTop", typeof(MenuDockTopViewController)), ("Fleet", typeof(MenuFleetViewController)),
                ("Profile", typeof(MenuProfile))),
            // My Page's view hides its own panel and the one two levels above its status bar (its
            // serialized menuUserStatus, a child of the page) until its data is in.
            Obj(Body + "/Scenes_MyPage", typeof(UIPanel)), Obj(Body, typeof(UIPanel)),
            Obj(Body + "/Scenes_MyPage/MenuManager"), MyPageMisc());
        Scene("TutorialMyPage", Obj("SceneObj", typeof(MenuTutorialManager)), UiRoot(), Obj(Body),
            Obj(Frame + "TopCamera/Top/MainPanel/Anchor_TopLeft/Title"),
            Obj(Frame + "TopCamera/Top/MainPanel/Anchor_TopLeft/PlayerStatus"));
    }

    static Action MyPageTop()
    {
        string top = Frame + "TopCamera/Top/MainPanel/";
        return Group(Obj(Body), Obj(top + "Anchor_TopRight/Menu_Button/Button_home", typeof(UIButton)),
            Obj(top + "Anchor_TopRight/Menu_Button/Button_event", typeof(UIButton)), Obj(top + "Anchor_TopLeft/Title"),
            Obj(top + "NotMoveWindow"), Obj(top + "PlayerStatus", typeof(MenuUserStatus)), Obj(top + "Button_Alert"));
    }

    /// GameApiManager's state machine, as its code and comments describe it: one request at a time,
    /// Ready -GO_NEXT-> Send (SendRequest) -POSITIVE-> Success (Success()) -GO_NEXT-> Ready;
    /// Send -NEGATIVE-> Error (Error()) -NEGATIVE-> Ready; Send -TimeOut-> TimeOut (TimeOut());
    /// Send -Ready-> Ready (a timed-out request with no retry); Error/TimeOut -POSITIVE-> Send (a retry).
    static FsmGraph ApiGraph(string api) => new FsmGraph("Ready")
        .State("Ready").On("GO_NEXT", "Send")
        .State("Send", FsmAction.SendMessage("SendRequest", api))
            .On("POSITIVE", "Success").On("NEGATIVE", "Error").On("TimeOut", "TimeOut").On("Ready", "Ready")
        .State("Success", FsmAction.SendMessage("Success", api)).On("GO_NEXT", "Ready")
        .State("Error", FsmAction.SendMessage("Error", api)).On("NEGATIVE", "Ready").On("POSITIVE", "Send")
        .State("TimeOut", FsmAction.SendMessage("TimeOut", api)).On("POSITIVE", "Send");
}
