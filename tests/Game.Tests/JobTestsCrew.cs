// The crew and preparation jobs from My Page: characters, parties, build-up, compose, formation.
using UnityEngine;
using Xunit;

public class JobTestsCrew
{
        [Fact(Skip = Gaps.CrewFsm + "; the build-up itself is sent by BuildUpController's state machine (main_fsm IncreaseButtonClick -> HttpConnect)")]
    public void Characters_BuildUpRaisesTheLevelOnTheServer()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        MyPageSceneManager.ChangeSceneToCrewTop();
        Assert.True(JobSteps.Scene("CrewManagementTop"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => CharManager.instance != null && CharManager.instance.currentScenes != null, 600), Jobs.Dump());
        // The crew list shows the server's characters; the build-up page of the first sends one level up.
        var first = System.Linq.Enumerable.First(BaseSingleton<UserDataManager>.Instance.UserChars.Values);
        int lv = first.Lv;
        CharManager.instance.ChangeScenes("BuildUp", first.CharId);
        var buildUp = Object.FindObjectOfType<BuildUpController>();
        Jobs.Press("LvUp", buildUp, "OnClickIncreaseButton");
        buildUp.SendMessage("HttpConnect");
        Assert.True(TestHost.RunUntil(() => host.Get("/char/getUserCharList").Contains("\"char_id\":" + first.CharId + ",\"rank\":0,\"plus\":0,\"lv\":" + (lv + 1)), 600));
    }

        [Fact(Skip = Gaps.CrewFsm)]
    public void Parties_MemberChangeIsSavedOnTheServer()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        MyPageSceneManager.ChangeSceneToPartyMake();
        Assert.True(JobSteps.Scene("CrewManagementTop"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => Object.FindObjectOfType<FormationViewController>() != null, 600), Jobs.Dump());
        // The party screen's first seat of ship 1 opens the crew list; choosing a crew member not
        // in any party and confirming puts it there.
        var user = BaseSingleton<UserDataManager>.Instance;
        TUserChar spare = null;
        foreach (var c in user.UserChars.Values) if (c.shipId == 0) spare = c;
        int ship = System.Linq.Enumerable.First(user.UserShips.Keys);
        CharManager.instance.ChangeScenes("CharaList", new object[] { null, ship, 1, 1 });
        var list = Object.FindObjectOfType<CharaListViewController>();
        Assert.True(TestHost.RunUntil(() => FindIcon(spare) != null, 300), Jobs.Dump());
        Jobs.Run("tap " + Path(FindIcon(spare)));
        list.SendMessage("MemberChange");
        Assert.True(TestHost.RunUntil(() => host.Get("/mission/party").Contains("\"char_id\":" + spare.CharId), 600));
    }

    static GameObject FindIcon(TUserChar chara)
    {
        foreach (var icon in Object.FindObjectsOfType<CharaContentUI>())
            if (icon.CharaInfo != null && icon.CharaInfo.CharId == chara.CharId) return icon.gameObject;
        return null;
    }

    static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

}
