using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void LauncherBuildsTheManagersByName()
    {
        Player.Start();
        Assert.NotNull(MethodManager.Singleton.AppDomain);
        Assert.NotNull(ManagerCenter.Singleton.Get<GameConfig>());
        Assert.NotNull(DownLoadManager.Singleton);
        Assert.NotNull(TimerManager.Singleton);
        Assert.NotNull(ManagerCenter.Singleton.Get<RAssetMap>());
        Assert.NotNull(ManagerCenter.Singleton.Get<VersionUpgradeManager>());
        Assert.True(Directory.Exists(PathUtils.TempPath));
        Assert.False(Directory.Exists(PathUtils.CombinePath(PathUtils.PersistentDataPath, "HTTPCache")));
    }
}
