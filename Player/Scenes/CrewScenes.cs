// The scene table: the scenes of the crew and parties.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using UnityEngine;

public static partial class SceneTable
{
    static void CrewScenes()
    {
        Scene("CrewManagementTop", Obj("SceneObj", typeof(CharManager)), UiRoot(), Pages(CrewPages()), CrewPageFields());
        // The crew tutorial drives CharManager's pages (Formation, PartyQuest).
        Scene("TutorialCrewManagement", Obj("SceneObj", typeof(CharManager), typeof(CrewTutorialController)), UiRoot(),
            Pages(CrewPages()), CrewPageFields());
    }

    // CharManager's references to its pages.
    static Action CrewPageFields() => Group(
        Value("SceneObj", typeof(CharManager), "charaListViewController", Body + "/Scenes_CharaList"),
        Value("SceneObj", typeof(CharManager), "charaViewViewController", Body + "/Scenes_CharaView"),
        Value("SceneObj", typeof(CharManager), "potentialController", Body + "/Scenes_Potential"));

    static (string, Type)[] CrewPages() => new (string, Type)[]
    {
        ("CrewManagementTop", typeof(CrewManagementTopViewController)), ("CharaList", typeof(CharaListViewController)),
        ("CharaView", typeof(CharaViewViewController)), ("Compose", typeof(ComposeViewController)),
        ("BuildUp", typeof(BuildUpController)),
        ("Potential", typeof(PotentialController)), ("AwakeningSkillSelect", typeof(AwakeningSkillSelectController)),
        ("SkillList", typeof(SkillListController)), ("PartyQuest", typeof(PartyQuestViewController)),
        ("Formation", typeof(FormationViewController)), ("PartyGvG", typeof(PartyGvGViewController)),
        ("ShipListGvG", typeof(ShipListGvGViewController)),
    };
}
