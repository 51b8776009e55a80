// The project's own missing classes, EnvironmentConfig and TFSceneManager, as the code uses them.
using UnityEngine;
using Xunit;

public class ProjectTests
{
    [Fact]
    public void AddressesFollowTheCheckedDomainAndIgnoreSavedOnesInProduction()
    {
        using var host = new TestHost(withServer: false);
        host.Bare();
        // A saved BaseURL is stored under the key named by the enum member, so the asserts below
        // show that Production ignores it.
        PlayerPrefs.SetString(EnvironmentConfig.URLType.BaseURL.ToString(), "http://tester.example");
        try
        {
            // Init reads CheckServerDomain, so the domain must be set first. Every address below
            // is then built from "blue.app.example".
            EnvironmentConfigBase.CheckServerDomain = "blue.app.example";
            EnvironmentConfigBase.Init();

            Assert.Equal(EnvironmentConfigBase.EnvironmentType.Production, EnvironmentConfig.Environment);
            Assert.Equal("https://blue.app.example", EnvironmentConfig.BaseURL);
            Assert.Equal("https://blue.app.example/mypage", EnvironmentConfig.MyPageURL);
            Assert.Equal("https://blue.app.example/gvg/balancer", EnvironmentConfig.SocketIOBalanderURL);
            // The check itself and the bundle host keep the environment's table values.
            Assert.Equal("https://app.example/checkServer", EnvironmentConfig.ServerCheckURL);
            Assert.Equal("https://unity.app.example", EnvironmentConfig.BundlePackageURL);
            Assert.Equal("18080", EnvironmentConfig.NodeJSPort);
        }
        finally
        {
            // The domain and the config are static, so both are reset here and no other test
            // inherits this test's addresses.
            EnvironmentConfigBase.CheckServerDomain = null;
            EnvironmentConfigBase.Init();
        }
    }

    [Fact]
    public void MovieSceneMovesOnThroughTFSceneManagerAndRemembersWhereItCameFrom()
    {
        using var host = new TestHost(withServer: false);
        // The Movie scene leaves for TutorialCheck on its own. The test only waits, for at most 90
        // by RunUntil's limit.
        host.Start("Movie");
        Assert.NotNull(Object.FindObjectOfType<MovieManager>());

        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "TutorialCheck", 90));
        Assert.Equal("TutorialCheck", TFSceneManager.loadedLevelName);
        Assert.Equal("Movie", TFSceneManager.GetPrevSceneName());
        // The MovieManager belongs to the Movie scene, so it is gone once TutorialCheck has
        // loaded.
        Assert.Null(Object.FindObjectOfType<MovieManager>());
    }
}
