// The scene table: the scenes of the missions, limit missions, trial missions and dock.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using UnityEngine;

public static partial class SceneTable
{
    static void MissionScenes()
    {
        Scene("Mission", Obj("SceneObj", typeof(MissionManager)), UiRoot(), Obj(Frame + "TopCamera/Top"),
            Pages(MissionPages(("World", typeof(WorldViewController)), ("Map", typeof(MapViewController)),
                ("Drop", typeof(MissionDropViewController)), ("LimitMissionList", typeof(LimitMissionListViewController)))),
            Value("SceneObj", typeof(MissionManager), "mapViewController", Body + "/Scenes_Map"));
        Scene("LimitMission", Obj("SceneObj", typeof(LimitMissionManager)), UiRoot(), Obj(Frame + "TopCamera/Top"),
            Pages(MissionPages(("LimitMissionList", typeof(LimitMissionListViewController)))));
        Scene("TrialMissionSelect", Obj("SceneObj", typeof(TrialMissionSelect)), UiRoot(), Obj(Body));
        // Loaded additively by TrialMissionSelect. TutorialGachaTopManager (despite its name) leads the
        // map and mission-list tutorial and runs Initialize.Check as a scene controller.
        Scene("TutorialMissionSelect", Obj("SceneObj", typeof(TutorialGachaTopManager)), UiRoot(), Obj(Body));
        // DockManager adds its parts, UI, touch and tutorial managers itself: the scene leaves them empty.
        Scene("DockScene", Obj("SceneObj", typeof(DockManager)), UiRoot(),
            Value("SceneObj", typeof(DockManager), "partsManager", null), Value("SceneObj", typeof(DockManager), "uiManager", null),
            Value("SceneObj", typeof(DockManager), "touchManager", null), Value("SceneObj", typeof(DockManager), "tutorialManager", null),
            Obj(Frame + "Panel/Anchor Top Left/MenuTitleLabel", typeof(UILabel)),
            Obj(Frame + "Panel/Anchor Top Left/Sprite (tips_bar)"), Obj(Frame + "Panel/Anchor Top Left/TipsLabel"),
            DockPanel("PartsSelectPanel", "Anchor Bottom Right"), DockPanel("ShipSelectPanel", "Anchor Bottom Right"),
            DockPanel("ShipDetailPanel", "Anchor Top Right"), DockPanel("PartsTypeSelectPanel", "Anchor Bottom Right"),
            Obj("View Mode Button"), Obj("dummy000"), MainCamera("Main Camera"));
    }

    /// A dock panel under the UI frame with the two anchors its controller fills.
    static Action DockPanel(string name, string second) =>
        Group(Obj(Frame + name + "/Anchor Top Left"), Obj(Frame + name + "/" + second));

    static (string, Type)[] MissionPages(params (string, Type)[] own)
    {
        var pages = new List<(string, Type)>(own)
        {
            ("MissionList", typeof(MissionListViewController)),
            ("SallySelect", typeof(MissionSallySelectViewController)),
            ("StageDropList", typeof(StageDropListViewController)),
            ("RaidbossEncounter", typeof(MissionRaidBossViewController)),
            ("MissionResult", typeof(MissionResultViewController)),
            ("MissionResultItem1", typeof(MissionResultItem1ViewController)),
            ("MissionResultItem2", typeof(MissionResultItem2ViewController)),
            ("MissionResultItemBonus", typeof(MissionResultBonusItemViewController)),
            ("MissionResultItemCondition", typeof(MissionResultConditionViewController)),
            ("RetryCheck", typeof(MissionResultRetryCheck)),
        };
        return pages.ToArray();
    }
}
