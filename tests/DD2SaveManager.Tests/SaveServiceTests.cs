using System.IO;
using System.Threading.Tasks;
using DD2SaveManager.Services;
using Xunit;

namespace DD2SaveManager.Tests;

public class SaveServiceTests
{
    [Fact]
    public async Task CreateBackup_CopiesTheSavesOfTheFolderTheSettingsName()
    {
        using var workspace = new Workspace();
        File.WriteAllText(Path.Combine(workspace.Saves, "data000.bin"), "save");
        await workspace.Initialize();

        var backup = SaveService.CreateBackup();

        Assert.NotNull(backup);
        Assert.Equal(workspace.Saves, Path.GetDirectoryName(backup.Path));
        Assert.Equal("save", File.ReadAllText(Path.Combine(backup.Path, "data000.bin")));
        Assert.True(File.Exists(Path.Combine(backup.Path, "metadata.json")));
    }
}
