using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

// ConfigurationService reads and writes its settings file in the working directory, which every
// test changes, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DD2SaveManager.Tests;

/// <summary>
/// A temporary working directory with a save folder and a backup folder, made the current
/// directory until disposed.
/// </summary>
public sealed class Workspace : IDisposable
{
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public string Root { get; } = Directory.CreateTempSubdirectory("dd2-tests-").FullName;

    public string Saves => Path.Combine(Root, "saves");

    public string Backups => Path.Combine(Root, "backups");

    public Workspace()
    {
        Directory.CreateDirectory(Saves);
        Directory.CreateDirectory(Backups);
        Directory.SetCurrentDirectory(Root);
    }

    /// <summary>
    /// Writes DD2SaveManager.json for one non-Steam account whose saves are in <see cref="Saves"/>
    /// and whose backups go to <see cref="Backups"/>, with the given extra account settings, and
    /// has ServiceLocator.Initialize read it.
    /// </summary>
    public async Task Initialize(string accountSettings = "")
    {
        File.WriteAllText("DD2SaveManager.json",
            $$"""
            { "CustomSteamPath": {{JsonSerializer.Serialize(Saves)}},
              "SteamUsers": [ { "SteamId": 1337, "UserName": "Yarr!", "CustomPath": {{JsonSerializer.Serialize(Backups)}} {{accountSettings}} } ],
              "LastSteamUserId": 1337 }
            """);

        Assert.True(await ServiceLocator.Initialize());
    }

    public void WriteSave(string fileName, string content) => File.WriteAllText(Path.Combine(Saves, fileName), content);

    /// <summary>
    /// The SHA-1 of the text as upper-case hex, as the backups record it.
    /// </summary>
    public static string Hash(string content) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(content)));

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(Root, true);
    }
}
