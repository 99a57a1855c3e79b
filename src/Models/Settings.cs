/*
 * Holds persisted settings: a Steam path, a custom path, per-user mappings and the id of the last
 * chosen user. LastSteamUser looks that id up in the list on each read and is kept out of JSON, so
 * only the id is stored.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Reflection;

namespace DD2SaveManager.Models
{
    public class Settings
    {
        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public string SteamPath { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public string CustomSteamPath { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public List<SteamUserMapping> SteamUsers { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public long LastSteamUserId { get; set; }

        /// <summary>
        /// Find returns null when no mapping's SteamId equals LastSteamUserId, and reading this
        /// throws if SteamUsers is null.
        /// </summary>
        [JsonIgnore]
        public SteamUserMapping LastSteamUser => SteamUsers.Find((x) => x.SteamId == LastSteamUserId);
    }

    public class SteamUserMapping
    {
        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public long SteamId { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public string UserName { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public byte[] Avatar { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public string SteamPath { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public string CustomPath { get; set; }

        [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
        public string SaveName { get; set; }

        /// <summary>
        /// Kept out of JSON, so it is false after each load.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get; set; }
    }
}
