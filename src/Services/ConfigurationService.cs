/*
 * Loads and saves the settings as indented JSON in DD2SaveManager.json, a relative path resolved
 * against the working directory. Loading tries three sources in order: a readable existing file,
 * then a setup built from Steam's userdata folder, then a save folder the user picks by hand. Each
 * later source runs only when the one before it gives null, and the last can also give null after
 * showing an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using DD2SaveManager.Models;

namespace DD2SaveManager.Services;

public static class ConfigurationService
{
    private static readonly JsonSerializerOptions _configurationJsonSerializerOptions = new() { WriteIndented = true };
    
    public static async Task<Configuration> LoadConfiguration()
    {
        return ReadExistingConfiguration() ?? await CreateNewSteamConfiguration() ?? CreateNewOtherConfiguration();
    }

    public static void SaveConfiguration(Configuration configuration)
    {
        string serialized = JsonSerializer.Serialize(configuration, _configurationJsonSerializerOptions);
        File.WriteAllText("DD2SaveManager.json", serialized);
    }
    
    private static Configuration? ReadExistingConfiguration()
    {
        if (!File.Exists("DD2SaveManager.json"))
            return null;
        
        try
        {
            using var fileStream = File.OpenRead("DD2SaveManager.json");
            // Any read or parse failure is swallowed here, so a broken file leads to a fresh
            // configuration rather than a crash.
            return JsonSerializer.Deserialize<Configuration>(fileStream);
        }
        catch (Exception) 
        {
        }

        return null;
    }

    private static async Task<Configuration?> CreateNewSteamConfiguration()
    {
        var settings = new Configuration();
        
        var steamPath = SteamService.GetSteamInstallationPath();
        // When the registry has no Steam path, the user is asked for the Steam folder, and
        // cancelling that dialog ends the Steam route.
        if (steamPath is null)
        {
            using var folderPickerDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderPickerDialog.Description = "Browse to your Steam-folder.";
            folderPickerDialog.ShowNewFolderButton = false;
            var result = folderPickerDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            steamPath = folderPickerDialog.SelectedPath;   
        }

        steamPath = Path.GetFullPath(Path.Combine(steamPath, "userdata"));
        // Steam keeps one numeric folder per account under userdata. If that folder is missing,
        // the manual fallback runs instead.
        if (!Directory.Exists(steamPath))
            return null;
        
        settings.SteamPath = steamPath;
        
        settings.SteamUsers = await SteamService.GetSteamNames(SteamService.GetSteamIds(steamPath));
        // The first account found becomes the active user. With no accounts, LastSteamUserId stays
        // null and LastSteamUser returns null.
        if (settings.SteamUsers.Count > 0)
            settings.LastSteamUserId = settings.SteamUsers[0].SteamId;

        return settings;
    }

    private static Configuration? CreateNewOtherConfiguration()
    {
        using var folderPickerDialog = new System.Windows.Forms.FolderBrowserDialog();
        folderPickerDialog.Description = "Browse to the folder where the game stores your saves.";
        folderPickerDialog.ShowNewFolderButton = false;
        var result = folderPickerDialog.ShowDialog();
        if (result != System.Windows.Forms.DialogResult.OK)
        {
            System.Windows.MessageBox.Show("Failed to determine a path for saves, the application will exit.", "Oops!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return null;
        }

        // The single placeholder user lets the per-user properties resolve. Because that user has
        // no SteamPath, SavePath comes from CustomSteamPath, and BackupPath falls back to it as
        // well.
        return new Configuration
        {
            CustomSteamPath = folderPickerDialog.SelectedPath,
            SteamUsers = new List<SteamUser>
            {
                new()
                {
                    SteamId = 1337,
                    UserName = "Yarr!"
                }
            },
            LastSteamUserId = 1337
        };
    }
}
