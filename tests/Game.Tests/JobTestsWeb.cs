// The program's jobs on the server's web pages, shown in the web view: presents, items, the shop and
// the way back to My Page, followed with the Player's `menu`, `link` and `page`.
using UnityEngine;
using Xunit;

public class JobTestsWeb
{
    [Fact]
    public void Presents_ReceivedGiftIsOnTheItemPage()
    {
        using var host = new TestHost();
        OpenWebView(host);
        Jobs.Run("menu GlobalMenuPresentButton");
        Assert.Contains("[Receive Energy Drink x3 (Login reward)]", Jobs.Run("page"));
        Assert.Contains("Energy Drink x5", Page("menu SubMenuItemButton"));
        Jobs.Run("menu GlobalMenuPresentButton");
        Jobs.Run("link Receive Energy Drink");
        string presents = Jobs.Run("page");
        Assert.Contains("Received Energy Drink x3.", presents);
        Assert.DoesNotContain("[Receive Energy Drink", presents);
        Assert.Contains("Energy Drink x8", Page("link Items"));
    }

    [Fact]
    public void Shop_NothingCanBeBoughtAndMyPageIsALinkAway()
    {
        using var host = new TestHost();
        OpenWebView(host);
        Assert.Contains("Crystals: 300", Page("menu SubMenuShopButton"));
        string shop = Page("link Buy 60 crystals");
        Assert.Contains("nothing was bought", shop);
        Assert.Contains("Crystals: 300", shop);
        Assert.Equal("", Jobs.Run("link My Page"));
        Assert.True(JobSteps.Scene("MyPage"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => MenuSceneManager.instance != null, 300));
    }

    /// From My Page, its mission button opens the missions page in the web view.
    static void OpenWebView(TestHost host)
    {
        Jobs.SignIn(host);
        JobSteps.MyPageButton("Button_Mission");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Contains("[Airspace 1]", Jobs.Run("page"));
    }

    /// The page shown after a command.
    static string Page(string command)
    {
        Assert.Equal("", Jobs.Run(command));
        return Jobs.Run("page");
    }
}
