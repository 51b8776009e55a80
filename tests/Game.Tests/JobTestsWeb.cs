// The program's jobs on the server's web pages, shown in the web view: presents, items, the shop and
// the way back to My Page, opened from My Page's menu panel and followed with the Player's `menu`,
// `link` and `page`.
using UnityEngine;
using Xunit;

public class JobTestsWeb
{
    [Fact]
    public void Presents_ReceivedGiftIsOnTheItemPage()
    {
        using var host = new TestHost();
        OpenPage(host, "Button_Item");
        string before = Jobs.Run("page");
        Assert.Contains("[Receive Gold Bar x2 (Maintenance apology)]", Page("menu GlobalMenuPresentButton"));
        string presents = Page("link Receive Gold Bar x2");
        Assert.Contains("Received Gold Bar x2.", presents);
        Assert.DoesNotContain("[Receive Gold Bar", presents);
        // The gift is now among the items, and only it.
        string items = Page("link Items");
        Assert.Equal(Count(before, "Gold Bar") + 2, Count(items, "Gold Bar"));
        Assert.Equal(Count(before, "Energy Drink"), Count(items, "Energy Drink"));
    }

    [Fact]
    public void Shop_NothingCanBeBoughtAndMyPageIsALinkAway()
    {
        using var host = new TestHost();
        OpenPage(host, "Button_Shop");
        Assert.Contains("Crystals: 300", Jobs.Run("page"));
        string shop = Page("link Buy 60 crystals");
        Assert.Contains("nothing was bought", shop);
        Assert.Contains("Crystals: 300", shop);
        // The store's message is closed with its OK (a tap while it still opens is not heard).
        string ok = UIManager.UIFRAME_PATH + "MessageWindow(Clone)/ButtonCenter";
        Assert.True(TestHost.RunUntil(() => { if (GameObject.Find(ok) != null) Jobs.Run("tap " + ok); return GameObject.Find(ok) == null; }, 300), Jobs.Dump());
        Assert.Equal("", Jobs.Run("link My Page"));
        Assert.True(JobSteps.Scene("MyPage"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => MenuSceneManager.instance != null, 300));
    }

    /// From My Page, a button of its menu panel opens its page in the web view.
    static void OpenPage(TestHost host, string button)
    {
        Jobs.SignIn(host);
        Jobs.Tap(Jobs.Header + "Anchor_TopRight/Menu_Button/Button_Menu");
        Jobs.Tap(Jobs.MenuPanel + button);
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
    }

    /// The count of an item on the item page ("NAME xN").
    static int Count(string items, string name) =>
        int.Parse(System.Text.RegularExpressions.Regex.Match(items, "^" + name + " x(\\d+)$", System.Text.RegularExpressions.RegexOptions.Multiline).Groups[1].Value);

    /// The page shown after a command.
    static string Page(string command)
    {
        Assert.Equal("", Jobs.Run(command));
        return Jobs.Run("page");
    }
}
