/*
 * Checks that settings written by ConfigurationService survive a reload through
 * ServiceLocator.Initialize, and how Configuration chooses the save and backup folders. The
 * sources it chooses between are the account's folder, the custom folder and the Steam userdata
 * folder. The file-based tests run in a Workspace, which writes a settings file for one account,
 * 1337, and makes its temporary folder the current directory.
 */
using System.IO;
using System.Threading.Tasks;
using DD2SaveManager.Models;
using DD2SaveManager.Services;
using Xunit;

namespace DD2SaveManager.Tests;

public class ConfigurationTests
{
    [Fact]
    public async Task SaveConfiguration_IsReadBackByInitialize()
    {
        using var workspace = new Workspace();
        await workspace.Initialize();
        ServiceLocator.Configuration.SteamUsers.Add(new SteamUser { SteamId = 42, UserName = "Pawn", SaveName = "Arisen", MaxSavesPerCharacter = 5, MinTimeBetweenBackups = 10 });
        ServiceLocator.Configuration.LastSteamUserId = 42;

        ConfigurationService.SaveConfiguration(ServiceLocator.Configuration);
        Assert.True(await ServiceLocator.Initialize());

        var configuration = ServiceLocator.Configuration;
        // The Workspace account stays first and the added one follows. SaveName and the other
        // values read from configuration come from the last account, 42.
        Assert.Equal([1337, 42], configuration.SteamUsers.ConvertAll(x => x.SteamId));
        Assert.Equal(("Pawn", "Arisen", 5, 10),
            (configuration.LastSteamUser!.UserName, configuration.SaveName, configuration.MaxSavesPerCharacter, configuration.MinTimeBetweenBackups));
        Assert.True(configuration.LastSteamUser.IsSelected);
    }

    [Fact]
    public void SavePath_IsTheAccountsFolderElseTheCustomFolderElseTheSteamUserdataFolder()
    {
        var userdata = Path.Combine(Path.GetTempPath(), "Steam", "userdata");
        var configuration = new Configuration { SteamPath = userdata, SteamUsers = [new SteamUser { SteamId = 42 }], LastSteamUserId = 42 };

        // With neither custom folder set, the path is built under userdata as 42, 2054970, remote,
        // win64_save. Each later step sets a more specific folder, which must then win.
        Assert.Equal(Path.Combine(userdata, "42", "2054970", "remote", "win64_save"), configuration.SavePath);

        configuration.CustomSteamPath = Path.Combine(Path.GetTempPath(), "saves");
        Assert.Equal(configuration.CustomSteamPath, configuration.SavePath);

        configuration.SteamUsers[0].SteamPath = Path.Combine(Path.GetTempPath(), "mine");
        Assert.Equal(configuration.SteamUsers[0].SteamPath, configuration.SavePath);
    }

    [Fact]
    public async Task BackupPath_IsTheAccountsCustomFolderOnlyWhileItExists()
    {
        using var workspace = new Workspace();
        await workspace.Initialize();

        Assert.Equal(workspace.Backups, ServiceLocator.Configuration.BackupPath);

        // Once the account's custom folder is gone, BackupPath falls back to the save folder,
        // which is Workspace's CustomSteamPath.
        Directory.Delete(workspace.Backups);
        Assert.Equal(workspace.Saves, ServiceLocator.Configuration.BackupPath);
    }
}
