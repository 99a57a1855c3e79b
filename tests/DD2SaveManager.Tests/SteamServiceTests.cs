using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DD2SaveManager.Services;
using Xunit;

namespace DD2SaveManager.Tests;

public class SteamServiceTests
{
    [Fact]
    public void GetSteamIds_KeepsTheNumericFolderNames()
    {
        using var workspace = new Workspace();
        foreach (var name in new[] { "12345", "67890", "anonymous", "ac" })
            Directory.CreateDirectory(Path.Combine(workspace.Root, "userdata", name));

        Assert.Equal([12345, 67890], SteamService.GetSteamIds(Path.Combine(workspace.Root, "userdata")).Order());
    }

    [Fact]
    public async Task GetSteamNames_OfflineGivesEachIdAnOfflineProfileInOrder()
    {
        ServiceLocator.OfflineMode = true;
        try
        {
            var users = await SteamService.GetSteamNames([3, 1, 2]);

            Assert.Equal([3, 1, 2], users.Select(x => x.SteamId));
            Assert.All(users, x => Assert.Equal("Offline Profile", x.UserName));
        }
        finally
        {
            ServiceLocator.OfflineMode = false;
        }
    }
}
