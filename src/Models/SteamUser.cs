/*
 * Stores one Steam account's identity and its per-user save settings. IsSelected is computed from
 * the shared configuration on each read rather than stored, so it follows whichever user is
 * currently chosen.
 */
namespace DD2SaveManager.Models;

public class SteamUser
{
    public long SteamId { get; set; }
    public string? UserName { get; set; }
    public byte[]? Avatar { get; set; }
    
    public string? SteamPath { get; set; }
    public string? CustomPath { get; set; }
    public string? SaveName { get; set; }
    public int MaxSavesPerCharacter { get; set; }
    public int MinTimeBetweenBackups { get; set; }
    
    [System.Text.Json.Serialization.JsonIgnore]    
    public bool IsSelected => ServiceLocator.Configuration.LastSteamUserId == SteamId;
}
