using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

// ConfigurationService reads and writes its settings file in the working directory, which every
// test changes, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DD2SaveManager.Tests;

/// <summary>
/// A temporary working directory with a save folder, made the current directory until disposed.
/// </summary>
public sealed class Workspace : IDisposable
{
    private readonly string _previousDirectory = Directory.GetCurrentDirectory();

    public string Root { get; } = Directory.CreateTempSubdirectory("dd2-tests-").FullName;

    public string Saves => Path.Combine(Root, "saves");

    public Workspace()
    {
        Directory.CreateDirectory(Saves);
        Directory.SetCurrentDirectory(Root);
    }

    /// <summary>
    /// Writes DD2SaveManager.json for one non-Steam account whose saves are in <see cref="Saves"/>,
    /// with the given extra account settings, and has ServiceLocator.Initialize read it.
    /// </summary>
    public async Task Initialize(string accountSettings = "")
    {
        File.WriteAllText("DD2SaveManager.json",
            $$"""{ "CustomSteamPath": {{JsonSerializer.Serialize(Saves)}}, "SteamUsers": [ { "SteamId": 1337, "UserName": "Yarr!" {{accountSettings}} } ], "LastSteamUserId": 1337 }""");

        Assert.True(await ServiceLocator.Initialize());
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_previousDirectory);
        Directory.Delete(Root, true);
    }
}
