/*
 * Holds the settings that are written to disk, and works out the active user's paths and limits
 * from them. Properties marked JsonIgnore are computed on each read and are left out of the
 * settings file. LastSteamUser caches the lookup of LastSteamUserId in SteamUsers, and looks it up
 * again once the id no longer matches the cached user.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Serialization;

namespace DD2SaveManager.Models;

public class Configuration
{
    private SteamUser? _lastSteamUser;
    
    public string? SteamPath { get; set; }
    public string? CustomSteamPath { get; set; }
    public List<SteamUser> SteamUsers { get; set; }
    public long? LastSteamUserId { get; set; }
    
    [JsonIgnore]
    public SteamUser? LastSteamUser
    {
        get
        {
            if (LastSteamUserId is null)
                return null;
            
            if (_lastSteamUser is null || _lastSteamUser.SteamId != LastSteamUserId)
                _lastSteamUser = SteamUsers.Find(x => x.SteamId == LastSteamUserId);
            
            return _lastSteamUser;
        }
    }

    [JsonIgnore]
    public string SavePath => LastSteamUser?.SteamPath ?? CustomSteamPath ?? Path.GetFullPath(Path.Combine(SteamPath!, LastSteamUserId!.ToString()!, "2054970", "remote", "win64_save"));

    [JsonIgnore] 
    public string BackupPath => LastSteamUser?.CustomPath is { } customPath && Directory.Exists(LastSteamUser.CustomPath) ? customPath : SavePath;
    
    [JsonIgnore] 
    public string SaveName => LastSteamUser?.SaveName ?? "DD2";
    
    [JsonIgnore] 
    public int MaxSavesPerCharacter => LastSteamUser?.MaxSavesPerCharacter ?? 0;
    
    [JsonIgnore] 
    public int MinTimeBetweenBackups => LastSteamUser?.MinTimeBetweenBackups ?? 0;
}
