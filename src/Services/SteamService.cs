/*
 * Finds Steam accounts on this machine. It reads Steam's install path from the registry, turns
 * numeric folder names under userdata into account ids, and fetches each id's display name and
 * medium avatar from the Steam Community XML profile. In offline mode no requests are made and
 * each id gets a placeholder name. Lookups run one after another on a client with a 10-second
 * timeout, and a failure still adds an entry named Unknown, so the result has one user per id in
 * input order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using DD2SaveManager.Models;
using Microsoft.Win32;

namespace DD2SaveManager.Services;

public static class SteamService
{
    public static string? GetSteamInstallationPath()
    {
        try
        {
            // Registry.GetValue returns null when the key or value is missing, and the catch turns
            // access errors into null as well.
            return (string?)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Valve\\Steam", "SteamPath", null);
        }
        catch
        {
            // ignored
        }

        return null;
    }

    public static List<long> GetSteamIds(string userDataFolder)
    {
        var steamIdFolders = Directory.GetDirectories(userDataFolder);
        if (steamIdFolders.Length == 0)
            return [];
        
        // Folder names that do not parse as a non-negative number become -1 and are dropped; for
        // example, folders 42 and abc yield [42].
        return steamIdFolders.Select(x => long.TryParse(Path.GetFileName(x), out var id) ? id : -1).Where(x => x > -1).ToList();
    }

    public static async Task<List<SteamUser>> GetSteamNames(List<long> ids)
    {
        var steamUsers = new List<SteamUser>();
        if (ServiceLocator.OfflineMode)
        {
            foreach (var id in ids)
            {
                steamUsers.Add(new SteamUser
                {
                    SteamId = id,
                    UserName = "Offline Profile",
                    Avatar = null
                });
            }

            return steamUsers;
        }

        using var httpClient = new HttpClient();
        httpClient.Timeout = TimeSpan.FromSeconds(10);
        var xmlDocument = new XmlDocument();
        foreach (var id in ids)
        {
            try
            {
                // Adds the base of individual-account SteamID64 values to the 32-bit account id;
                // for example, id 42 gives 76561197960265770.
                var profileId = 76561197960265728 + id;
                // STEAM_COMMUNITY_URL, when set, points the look-up at another address, such as a
                // local stand-in of the site.
                var result = await httpClient.GetStringAsync($"{Environment.GetEnvironmentVariable("STEAM_COMMUNITY_URL") ?? "https://steamcommunity.com"}/profiles/{profileId}?xml=1");
                xmlDocument.LoadXml(result);
                // A missing node gives a null name, which is later stored as Unknown. The same
                // XmlDocument is reloaded for each id, replacing the previous profile.
                var username = xmlDocument.SelectNodes("profile/steamID")!.Item(0)?.InnerText;
                var avatarUrl = xmlDocument.SelectNodes("profile/avatarMedium")!.Item(0)?.InnerText;
                byte[]? avatar = null;
                if (avatarUrl is not null)
                {
                    // A failed avatar download keeps the name that was already read.
                    try
                    {
                        avatar = await httpClient.GetByteArrayAsync(avatarUrl);
                    }
                    catch (Exception)
                    {
                    }
                }
                
                steamUsers.Add(new SteamUser
                {
                    SteamId = id,
                    UserName = string.IsNullOrWhiteSpace(username) ? "Unknown" : username,
                    Avatar = avatar
                });
            }
            catch (Exception)
            {
                steamUsers.Add(new SteamUser
                {
                    SteamId = id,
                    UserName = "Unknown",
                    Avatar = null
                });
            }
        }

        return steamUsers;
    }
}
