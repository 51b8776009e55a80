// The program's jobs reached from My Page after sign-in: gacha, board, story.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class JobTestsMyPage
{
    [Fact]
    public void Gacha_DrawSpendsPointsOnTheServer()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        JobSteps.MyPageButton("Button_Agency");
        Assert.True(JobSteps.Scene("GachaTop"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => Jobs.Dump().Contains("Point Gacha"), 600), Jobs.Dump());
        int chars = Count(host.Get("/char/getUserCharList"), "\"char_id\"");
        int points = Points(host.Get("/gacha/getGachaData"));
        // The point gacha's one-draw confirm (api type 2 = points, gacha 2 = the point gacha of the
        // server's list): the token, the draw, then the result page.
        GachaManager.Instance.OnExecuteGacha(2, 2, 0, 1);
        Assert.True(TestHost.RunUntil(() => GameObject.Find("Result") != null, 600), Jobs.Dump());
        Assert.True(Points(host.Get("/gacha/getGachaData")) < points);
        Assert.True(Count(host.Get("/char/getUserCharList"), "\"char_id\"") >= chars);
    }

    [Fact(Skip = "Board: BoardScene.createBoardCount is a value only the scene file sets; at 0 no post is built and TopBoard is null at BoardScene.cs:255")]
    public void Board_PostIsSavedOnTheServer()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The fleet page's notice-board button.
        MyPageSceneManager.ChangeScene("Board", "Board", new List<object> { BoardType.GUILD_BOARD });
        Assert.True(JobSteps.Scene("Board"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => Jobs.Dump().Contains("Battle tonight, be ready."), 600), Jobs.Dump());
        var board = BoardManager.Instance.BoardScene;
        Jobs.Press("Button_Comment", board, "OnBoardCommentButton");
        var popup = Object.FindObjectOfType<BoardPage_InputPopup>();
        popup.InputLabel.text = "Ready for the weekend.";
        Jobs.Press("Button_OK", popup, "OnChangeButton");
        Assert.True(TestHost.RunUntil(() => host.Get("/guild/getBoard").Contains("Ready for the weekend."), 600));
        Assert.True(TestHost.RunUntil(() => Jobs.Dump().Contains("Ready for the weekend."), 300), Jobs.Dump());
    }

    [Fact(Skip = "Story: StoryViewController.charPositions is an array of scene objects only the scene file gives; empty, the story stops at StoryCharacter.cs:104")]
    public void Story_ShowsTheMissionBriefing()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // A mission's story page (story 1001, then back to My Page), as the mission list opens it.
        var args = new List<object> { "", "", "10011", "1", "1", "1001", "", "", "", "", "MyPage", "MyPage" };
        MyPageSceneManager.ChangeSceneAsync("Story", "Story", args);
        Assert.True(JobSteps.Scene("Story"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => Jobs.Dump().Contains("Briefing for mission 1-1."), 900), Jobs.Dump());
    }

    static int Points(string gachaData) =>
        int.Parse(System.Text.RegularExpressions.Regex.Match(gachaData, "\"gacha_point\":(\\d+)").Groups[1].Value);

    static int Count(string text, string what)
    {
        int n = 0;
        for (int i = text.IndexOf(what); i >= 0; i = text.IndexOf(what, i + 1)) n++;
        return n;
    }
}
