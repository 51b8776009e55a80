// The SQLite kit under the code's own master-data loading, on the database file that the
// server stand-in builds and serves.
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void DownloadedMasterDbLoadsIntoTheMasterLists()
    {
        using var host = new TestHost();
        host.Bare();
        var common = new GameObject("common");
        common.AddComponent<GameWork>();
        common.AddComponent<UserDataManager>();
        common.AddComponent<MasterDB>();
        var manager = common.AddComponent<MasterDataManager>();
        var downloader = common.AddComponent<MasterDBDownloader>();
        Engine.Frame();

        bool? saved = null;
        // The address the server's updateMasterData answers with, as CheckUpdateMasterDb passes it on.
        downloader.StartDownloadDbFile(ok => saved = ok, "app.example/master/master.db");
        Assert.True(TestHost.RunUntil(() => saved != null, 300));
        Assert.True(saved);

        manager.UpdateMasterData(true);
        Assert.True(TestHost.RunUntil(() => manager.LoadComplete, 300));
        Assert.False(manager.IsUpdateError);
        Assert.Equal(1f, manager.LoadRate());
        Assert.Contains(manager.MItemList.Data, i => i.Id == 1 && i.Name == "Energy Drink" && i.Value == 50);
        // Every table and column the client's schema check reads is in the file.
        Assert.True(manager.CheckMasterData(true));
    }
}
