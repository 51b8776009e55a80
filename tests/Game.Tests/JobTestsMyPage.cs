// The program's jobs reached from My Page after sign-in: its present notices, gacha, story, profile,
// board, a purchase; and the login bonus on the way there.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class JobTestsMyPage
{
    static readonly string Page = Jobs.Body;
    static readonly string Back = Jobs.Header + "Anchor_TopLeft/Title/Title_base/Button_back";

    [Fact]
    public void Gacha_DrawSpendsPointsAndShowsTheDrawnCharacter()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        int points = Number(host.Get("/gacha/getGachaData"), "gacha_point");
        Tap(Jobs.MyPageMenu + "Button_Agency");
        Assert.True(JobSteps.Scene("GachaTop"), "scene: " + Engine.LoadedScene);
        Assert.True(Until("\"Point Gacha\""), Jobs.Dump());
        // The bonus sheet's tab and its list of every sheet's items; the gauge gacha's tab and its
        // list of the treasure route's islands.
        const string top = "SceneObj/pagesParent/Top/", result = "SceneObj/pagesParent/Result/", detailed = result + "Detailed/";
        Tap(top + "bonusSheetTab/bonusSheetButton");
        Tap(top + "bonusSheetTab/bonusSheetObject/Button_ItemList");
        Assert.Contains("Label_ItemName \"Energy Drink x1\"", Jobs.Dump(top + "bonusSheetTab/itemMasterSheetInfo"));
        Tap(top + "gaugeGachaTab/gaugeGachaButton");
        Tap(top + "gaugeGachaTab/gaugeGachaTop/Button_ItemList");
        Assert.Contains("itemNameLabel \"Crew draw\"", Jobs.Dump(top + "gaugeGachaTab/itemListPopupObject"));
        // The point gacha's tab, its draw of several: two picked in the count's pull-down, then OK.
        const string multi = "SceneObj/ConfirmPopup/Multi/";
        Tap(top + "gachaTabParentTable/Tab1");
        Tap(top + "gachaBannerParent/GachaPage_TopBanner(Clone)/Button2");
        Tap(multi + "pullDownButton");
        Tap(multi + "pulldownWindow/ScrollView/Grid/2_PulldownButton");
        Assert.True(Until("lblGachaCount \"2\""), Jobs.Dump("SceneObj/ConfirmPopup"));
        Assert.Contains("→ [F56363FF]" + (points - 400), Jobs.Dump(multi));
        Tap(multi + "positiveButton");
        // The slot (skipped), then the first drawn crew member's page shows one the server added: its
        // skill pages turn with the arrows, and its potential shows in the popup.
        Tap(result + "Slot/Button_Skip");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(detailed + "Button/Button_Next") != null, 900), Jobs.Dump("SceneObj/pagesParent"));
        Assert.Equal(points - 400, Number(host.Get("/gacha/getGachaData"), "gacha_point"));
        AssertDrawn(host, Jobs.Dump(detailed + "charStatus"));
        Jobs.Run("frames 15");
        Tap(detailed + "charStatus/SkillPage/Arrow/RightArrow");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(detailed + "charStatus/SkillPage/Arrow/RightArrow") == null), Jobs.Dump(detailed));
        Tap(detailed + "Button/Button_Potential");
        Assert.Contains("lblPotentialLv", Jobs.Dump(detailed + "PotentialPopup"));
        // OK (twice for one already had: its limit break first) to the bonus sheet's stamp, skipped
        // to the list of the draw and the sheet's item.
        NextUntil(detailed + "Button/Button_Next", () => GameObject.Find(result + "BonusSheet") != null);
        Tap(result + "BonusSheet/Button_Skip");
        Assert.True(Until("labelCaption \"ボーナスシート取得アイテム\""), Jobs.Dump(result + "List"));
        // The treasure route waits for the points the draw gave: back on My Page and in again, its
        // window asks to walk it; the road walks (skipped to its end) to the crew island's draw.
        Assert.Contains("\"can_treasure_route\":true", host.Get("/gacha/canTreasureRoute"));
        Tap(Back);
        Assert.True(JobSteps.Scene("MyPage"), "scene: " + Engine.LoadedScene);
        Assert.True(Until("label_playerName \"Captain\""), Jobs.Dump());
        Tap(Jobs.MyPageMenu + "Button_Agency");
        Assert.True(JobSteps.Scene("GachaTop"), "scene: " + Engine.LoadedScene);
        Tap(top + "gaugeGachaConfirmWindow/Button_OK");
        Tap(result + "GaugeGacha/Button_Skip");
        Tap(result + "Slot/Button_Skip");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(detailed + "Button/Button_Next") != null, 900), Jobs.Dump("SceneObj/pagesParent"));
        AssertDrawn(host, Jobs.Dump(detailed + "charStatus"));
        Assert.Contains("\"can_treasure_route\":false", host.Get("/gacha/canTreasureRoute"));
        // OK: the list of the road's crew member and items, then its OK back to the gacha top with the points left.
        NextUntil(detailed + "Button/Button_Next", () => GameObject.Find(result + "List/btnRight") != null);
        Tap(result + "List/btnRight");
        Assert.True(Until("countLabel \"" + (points - 400) + "\""), Jobs.Dump("SceneObj/pagesParent"));
        Tap(Back);
        Assert.True(JobSteps.Scene("MyPage"), "scene: " + Engine.LoadedScene);
    }

    /// The crew member a drawn crew member's page shows is the player's on the server.
    static void AssertDrawn(TestHost host, string status)
    {
        string name = Regex.Match(status, "lblCharName \"([^\"]+)\"").Groups[1].Value;
        var drawn = MasterDataManager.Instance.MCharList.Data.Find(c => c.Name == name);
        Assert.True(drawn != null, "no character named " + name);
        Assert.Contains("\"char_id\":" + drawn.Id + ",", host.Get("/char/getUserCharList"));
    }

    /// Taps of a page's OK (the object at path, while it is shown) until the condition holds.
    static void NextUntil(string path, System.Func<bool> done) => Assert.True(TestHost.RunUntil(() =>
    {
        if (GameObject.Find(path) != null) Jobs.Run("tap " + path);
        return done();
    }, 900), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump("SceneObj/pagesParent"));

    [Fact]
    public void Story_FlashbackChapterPlaysToItsEndAndReturns()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        Tap(Jobs.MyPageMenu + "Button_FlashBack");
        Assert.True(JobSteps.Scene("FlashBackStory"), "scene: " + Engine.LoadedScene);
        Tap(Page + "Chapters/1001");
        Assert.True(JobSteps.Scene("Story"), "scene: " + Engine.LoadedScene);
        // The story's first line, spoken by the character at the first position; a tap on the story
        // shows the next, by the second, and the back-log button the one before again.
        Assert.True(Until("StoryText \"Briefing for mission 1-1.\"", 900), Jobs.Dump());
        Assert.Contains("CharNameText \"Pilot 1\"", Jobs.Dump());
        Assert.Contains("Character101", Jobs.Dump(Page + "Scenes_Story/CharPositions/Left0"));
        Tap(Page + "Scenes_Story");
        Assert.True(Until("StoryText \"Enemy airships were seen over sector 1-1.\""), Jobs.Dump());
        Assert.Contains("CharNameText \"Pilot 2\"", Jobs.Dump());
        Tap(Page + "Scenes_Story/Button_BackLog");
        Assert.True(Until("StoryText \"Briefing for mission 1-1.\""), Jobs.Dump());
        // The skip button leaves the story at once, back to the chapters (a new entry of the scene
        // history: back goes through the chapters opened before). The next chapter's story, after
        // its last line, goes back on a tap; then back to My Page.
        Tap(Page + "Scenes_Story/Button_Skip");
        Assert.True(JobSteps.Scene("FlashBackStory"), "scene: " + Engine.LoadedScene);
        Tap(Page + "Chapters/1002");
        Assert.True(JobSteps.Scene("Story"), "scene: " + Engine.LoadedScene);
        Assert.True(Until("StoryText \"Briefing for mission 1-2.\"", 900), Jobs.Dump());
        Tap(Page + "Scenes_Story");
        Assert.True(JobSteps.Scene("FlashBackStory"), "scene: " + Engine.LoadedScene);
        Tap(Back);
        Assert.True(JobSteps.Scene("FlashBackStory"), "scene: " + Engine.LoadedScene);
        Tap(Back);
        Assert.True(JobSteps.Scene("FlashBackStory"), "scene: " + Engine.LoadedScene);
        Tap(Back);
        Assert.True(JobSteps.Scene("MyPage"), "scene: " + Engine.LoadedScene);
    }

    [Fact]
    public void Profile_ShowsTheServersPlayerAndSavesTheComment()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenProfile();
        string profile = host.Get("/profile/getProfileData");
        Assert.Contains("userNameLabel \"" + Text(profile, "userName") + "\"", Jobs.Dump());
        Assert.Contains("guildNameLabel \"" + Text(profile, "guildName") + "\"", Jobs.Dump());
        Assert.Contains("userLvLabel \"" + Number(profile, "userLv") + "\"", Jobs.Dump());
        // The comment, edited in its popup, is saved on the server and shown.
        Tap(Page + "Scenes_Profile/Button_Comment");
        Assert.Equal("", Jobs.Run("type Frame/BodyCamera/Scenes_Profile/Popup/Input Ready for the weekend."));
        Tap(Page + "Scenes_Profile/Popup/Button_OK");
        Assert.True(Until("commentLabel \"Ready for the weekend.\""), Jobs.Dump());
        Assert.Equal("Ready for the weekend.", Text(host.Get("/profile/getProfileData"), "comment"));
        // The ship count shows the player's ship in the dock, whose back returns to the profile; the
        // fleet button opens the player's fleet.
        Tap(Page + "Scenes_Profile/Button_Ship");
        Assert.True(JobSteps.Scene("DockScene", 1200), "scene: " + Engine.LoadedScene);
        Assert.True(Until("\"" + DockStrings.showShipTitle + "\""), Jobs.Dump());
        Tap(UIManager.UIFRAME_PATH + "Panel/Anchor Top Left/Back Button");
        Assert.True(Until("userIdLabel \"1001\"", 900), Jobs.Dump());
        Tap(Page + "Scenes_Profile/Button_Guild");
        Assert.True(Until("labelTitle \"" + Text(profile, "guildName") + "\""), Jobs.Dump());
    }

    [Fact]
    public void Board_PostIsSavedAndListed()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenProfile();
        // The profile's titles are a web page, whose My Page link leads back.
        Tap(Page + "Scenes_Profile/Button_Title");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW
            && Jobs.Run("page").StartsWith(EnvironmentConfig.BaseURL + "/profile/title" + System.Environment.NewLine), 600), Jobs.Run("page"));
        Jobs.Link("My Page");
        OpenProfile();
        // The profile's greeting board: its posts, then a new one typed in the comment popup.
        Tap(Page + "Scenes_Profile/Button_Greeting");
        Assert.True(JobSteps.Scene("Board"), "scene: " + Engine.LoadedScene);
        Assert.True(Until("lblComment \"Nice airship.\""), Jobs.Dump());
        Tap(Page + "Board/Button_Comment");
        Assert.Equal("", Jobs.Run("type Frame/BodyCamera/Board/CommentPopup/Input Good luck out there."));
        Tap(Page + "Board/CommentPopup/Button_OK");
        Assert.True(Until("lblComment \"Good luck out there.\""), Jobs.Dump());
        Assert.Contains("Good luck out there.", host.Get("/profile/getBoard"));
        // The newest post is listed first, as the player's own.
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(Page + "Board/ScrollView/Board_0").Contains("myBoard"), 300), Jobs.Dump());
        // A stamp of the stamp window (the second: stamp 2) is posted and listed first; its delete
        // button, confirmed in the delete popup, takes it off the server.
        string board = Page + "Board/";
        Tap(board + "Button_Stamp");
        Tap(board + "StampWindow/ScrollView/Grid/item_1_0");
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(board + "ScrollView/Board_0").Contains("texStamp"), 300), Jobs.Dump());
        Assert.Contains("(s:2)", host.Get("/profile/getBoard"));
        Tap(board + "ScrollView/Board_0/myBoard/deleteButton");
        Assert.Contains("lblDoDelete \"スタンプを削除しますか？\"", Jobs.Dump(board + "DeletePopup"));
        Tap(board + "DeletePopup/Button_OK");
        Assert.True(TestHost.RunUntil(() => !host.Get("/profile/getBoard").Contains("(s:2)") && !Jobs.Dump(board).Contains("texStamp"), 300), Jobs.Dump());
        // The update button fetches the list again; a poster's icon opens the poster's profile.
        Tap(board + "Button_Update");
        Jobs.Run("frames 60");
        Tap(board + "ScrollView/Board_1/otherBoard/texChar");
        Assert.True(Until("userIdLabel \"1003\""), Jobs.Dump());
        Assert.Contains("userNameLabel \"Gunner\"", Jobs.Dump());
        // Another's profile has none of the player's own buttons (the name and comment edits, say).
        Assert.StartsWith("no active object", Jobs.Dump(Page + "Scenes_Profile/Button_Name"));
    }

    [Fact]
    public void LoginBonus_ShowsTheDaysCardAndMovesOnToMyPage()
    {
        using var host = new TestHost();
        Jobs.Download(host);
        // The day's first sign-in shows the bonus; a card turned shows the day's reward, and a touch
        // of the screen goes on to My Page, with the reward in the gift box.
        string page = UIManager.UIFRAME_PATH + "LogInCamera/Panel/page";
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "LogInBonus" && GameObject.Find(page + "/Cards/Card01") != null, 900),
            "scene: " + Engine.LoadedScene);
        Tap(page + "/Cards/Card01");
        var bonus = System.Text.Json.JsonDocument.Parse(host.Get("/mypage/loginBonus")).RootElement.GetProperty("bonus");
        var reward = bonus.GetProperty("total");
        // Today's island is lit; only the days before it are dimmed.
        int days = bonus.GetProperty("days").GetProperty("total").GetInt32();
        var islands = Object.FindObjectOfType<LoginSceneViewController>().Island;
        Assert.DoesNotContain("_off", (islands[(days - 1) % 7].GetComponent<UISprite>().spriteName ?? "").ToLower());
        Assert.Contains("Label_GET \"" + reward.GetProperty("detail").GetProperty("name").GetString() + "\\n", Jobs.Dump(page + "/Cards/Card01"));
        Assert.True(TestHost.RunUntil(() =>
        {
            if (Engine.LoadedScene == "LogInBonus") Jobs.Run("touch " + page);
            return Engine.LoadedScene == "MyPage";
        }, 900), "scene: " + Engine.LoadedScene);
        Assert.Contains("Login bonus day 1", host.Get("/present"));
    }

    [Fact]
    public void Presents_MyPageTellsOfEachPresentThenCloses()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // Each present of the box (the day's login bonus among them) in its window, one after the
        // other on OK; after the last the window closes, and none is told of again.
        string window = Jobs.Header + "Mypage_popup/MenuGiftWindow";
        var presents = Regex.Matches(host.Get("/present"), @"Receive (.+?) x(\d+) \((.+?)\)");
        Assert.NotEmpty(presents);
        foreach (Match p in presents)
        {
            string told = "Label \"" + p.Groups[3].Value + ": " + p.Groups[1].Value + " x" + p.Groups[2].Value + "\"";
            Assert.True(TestHost.RunUntil(() => Jobs.Dump(window).Contains(told), 300), Jobs.Dump());
            Tap(window + "/Button_OK");
        }
        Assert.True(TestHost.RunUntil(() => GameObject.Find(window) == null, 300), Jobs.Dump(window));
        Assert.Contains("\"promotion\":[]", host.Get("/mypage/getMypageInfo"));
        // Then the campaign's popup tells of its reward, waiting in the box; its OK opens the present
        // box, which holds it. Back on My Page it tells of it again, and its close plays its closing.
        string campaign = Jobs.Header + "Mypage_popup/Popup_BeginnersBonus(Clone)";
        var offered = System.Text.Json.JsonDocument.Parse(host.Get("/mypage/getMypageInfo")).RootElement.GetProperty("transition_popup_data");
        Assert.True(Until("Label_Caption \"" + offered.GetProperty("caption").GetString() + "\""), Jobs.Dump(Jobs.Header + "Mypage_popup"));
        Assert.Contains("Label_Title \"" + offered.GetProperty("title").GetString() + "\"", Jobs.Dump(campaign));
        Tap(campaign + "/Popup/Button_Double/Button_OK");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Equal(EnvironmentConfig.PresentPageURL, BaseSingleton<GameWork>.Instance.simple_webview_url);
        Jobs.Link("My Page");
        Assert.True(JobSteps.Scene("MyPage"), "scene: " + Engine.LoadedScene);
        Tap(campaign + "/Popup/Button_Double/Button_Close");
        Assert.True(GameObject.Find(campaign).GetComponent<Animation>().IsPlaying("Popup_Close"));
    }

    [Fact]
    public void Purchase_IsRefusedAsUnpaid()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The web view's shop (My Page's missions page, then the native menu's shop button).
        Tap(Jobs.MyPageMenu + "Button_Mission");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Equal("", Jobs.Run("menu SubMenuShopButton"));
        Assert.Contains("Crystals: 300", Jobs.Run("page"));
        // A pack's buy link asks the store's billing for it; the store answers that nothing was paid,
        // and the purchase manager shows the store's message. No crystals come.
        Assert.Equal("", Jobs.Run("link Buy 60 crystals"));
        Assert.True(Until(TFIAPHandlerPlugin.Unpaid), Jobs.Dump());
        Assert.Contains("nothing was bought", Jobs.Run("page"));
        Assert.Equal(300, Number(host.Get("/gacha/getGachaData"), "crystal_count"));
    }

    [Fact]
    public void Movie_FromTheSettingsPagePlaysAndReturns()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        Tap(Jobs.MyPageMenu + "Button_Mission");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Equal("", Jobs.Run("menu SubMenuSetteiButton"));
        Assert.Contains("[Play the opening movie]", Jobs.Run("page"));
        // The movie plays (no video here: it ends at once), then the settings page is back.
        Assert.Equal("", Jobs.Run("link Play the opening movie"));
        Assert.True(JobSteps.Scene("Movie"), "scene: " + Engine.LoadedScene);
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Contains("[Play the opening movie]", Jobs.Run("page"));
    }

    [Fact]
    public void ShipDataTool_WritesThePartsFileOnTheDesktop()
    {
        using var host = new TestHost(withServer: false);
        // The editor tool writes to the user's desktop folder (under HOME here).
        string home = System.Environment.GetEnvironmentVariable("HOME");
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(host.DataDir, "Desktop"));
        System.Environment.SetEnvironmentVariable("HOME", host.DataDir);
        try
        {
            host.Start("CreateAllShipAndPartsInfo");
            Jobs.Run("frames 5");
            // The master data's ships, by their placeholder art: each body and part a row of the parts
            // file, each ship's default parts in the list.
            string[] rows = System.IO.File.ReadAllLines(System.IO.Path.Combine(host.DataDir, "Desktop", "AllShipParts.csv"));
            Assert.Equal("ID,Name,Group,Power,Memo", rows[0]);
            Assert.Contains("ship001,,,,", rows);
            Assert.Contains("ship001_HEADP00,,,,", rows);
            Assert.Contains("ship001_HEADP00", System.IO.File.ReadAllLines(System.IO.Path.Combine(host.DataDir, "Desktop", "DefaultPartsList.txt")));
        }
        finally { System.Environment.SetEnvironmentVariable("HOME", home); }
    }

    /// From My Page, the panel menu's profile entry.
    static void OpenProfile()
    {
        Tap(Jobs.Header + "Anchor_TopRight/Menu_Button/Button_Menu");
        Tap(Jobs.MenuPanel + "Button_Profile");
        Assert.True(Until("userIdLabel \"1001\"", 900), Jobs.Dump());
    }

    /// A tap on the object at path once it shows (and its button is enabled).
    static void Tap(string path)
    {
        TestHost.RunUntil(() => GameObject.Find(path) != null && GameObject.Find(path).GetComponent<UIButton>()?.isEnabled != false, 300);
        Assert.Equal("", Jobs.Run("tap " + path));
    }

    static bool Until(string text, int frames = 600) => TestHost.RunUntil(() => Jobs.Dump().Contains(text), frames);

    static int Number(string json, string key) => int.Parse(Regex.Match(json, "\"" + key + "\":(\\d+)").Groups[1].Value);

    static string Text(string json, string key) => Regex.Match(json, "\"" + key + "\":\"([^\"]*)\"").Groups[1].Value;
}
