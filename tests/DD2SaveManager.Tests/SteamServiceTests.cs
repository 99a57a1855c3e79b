/*
 * Checks how SteamService finds account ids in a userdata folder and turns them into users. It
 * does so both in offline mode and against SteamCommunity, a local HTTP server that serves the
 * profiles added to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DD2SaveManager.Services;
using DD2SaveManager.Stubs;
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

        // Only the folder names that parse as numbers come back; anonymous and ac are dropped.
        Assert.Equal([12345, 67890], SteamService.GetSteamIds(Path.Combine(workspace.Root, "userdata")).Order());
    }

    [Fact]
    public async Task GetSteamNames_OfflineGivesEachIdAnOfflineProfileInOrder()
    {
        // OfflineMode is static, so the finally block turns it off again for the tests that
        // follow.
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

    [Fact]
    public async Task GetSteamNames_ReadsEachProfilesNameAndAvatarFromTheCommunitySite()
    {
        using var community = new SteamCommunity();
        // Profiles are held under the added offset plus the account id, and GetSteamNames must
        // look up ids 11 and 22 under those keys.
        community.AddProfile(76561197960265728 + 11, "Arisen", [1, 2, 3]);
        community.AddProfile(76561197960265728 + 22, "Pawn", [4, 5]);
        // STEAM_COMMUNITY_URL points GetSteamNames at the local server. Id 33 has no profile
        // there, so the server answers 404, and that user gets the name Unknown and no avatar.
        Environment.SetEnvironmentVariable("STEAM_COMMUNITY_URL", community.BaseAddress);
        try
        {
            var users = await SteamService.GetSteamNames([11, 22, 33]);

            Assert.Equal([11, 22, 33], users.Select(x => x.SteamId));
            Assert.Equal(["Arisen", "Pawn", "Unknown"], users.Select(x => x.UserName));
            Assert.Equal([1, 2, 3], users[0].Avatar);
            Assert.Equal([4, 5], users[1].Avatar);
            Assert.Null(users[2].Avatar);
        }
        finally
        {
            Environment.SetEnvironmentVariable("STEAM_COMMUNITY_URL", null);
        }
    }
}
