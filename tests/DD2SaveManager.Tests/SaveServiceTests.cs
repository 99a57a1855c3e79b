/*
 * Exercises SaveService against a Workspace whose save and backup folders are temporary. It covers
 * creating, listing, importing, restoring, renaming, updating and deleting backups, finding the
 * backup that matches the current saves, and deleting the saves. Expected hashes come from
 * Workspace.Hash, the upper-case hex SHA-1 of the text. Each test builds its own workspace and,
 * through Initialize, a fresh configuration for account 1337.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DD2SaveManager.Models;
using DD2SaveManager.Services;
using Xunit;
using static DD2SaveManager.Tests.Workspace;

namespace DD2SaveManager.Tests;

public class SaveServiceTests
{
    [Fact]
    public async Task CreateBackup_CopiesTheSavesIntoATimestampedFolderWithTheirHashes()
    {
        using var workspace = new Workspace();
        // The extra text lands inside the account object after CustomPath, so it starts with a
        // comma; here it names the backups Arisen.
        await workspace.Initialize(""", "SaveName": "Arisen" """);

        // With no save files present, CreateBackup returns null and creates no folder.
        Assert.Null(SaveService.CreateBackup());
        Assert.Empty(Directory.GetDirectories(workspace.Backups));

        workspace.WriteSave("data000.bin", "save");
        // notes.txt sits beside the save but must be neither copied nor hashed.
        workspace.WriteSave("notes.txt", "not a save");
        var backup = SaveService.CreateBackup()!;

        // The folder name is the save name, a dash and the metadata timestamp as Unix
        // milliseconds, so the expected path is computed from the returned timestamp.
        var milliseconds = new DateTimeOffset(backup.Metadata.Timestamp).ToUnixTimeMilliseconds();
        Assert.Equal(Path.Combine(workspace.Backups, $"Arisen-{milliseconds}"), backup.Path);
        Assert.Equal(["data000.bin", "metadata.json"], Directory.GetFiles(backup.Path).Select(Path.GetFileName).Order());
        Assert.Equal("save", File.ReadAllText(Path.Combine(backup.Path, "data000.bin")));
        var written = JsonSerializer.Deserialize<BackupMetadata>(File.ReadAllText(Path.Combine(backup.Path, "metadata.json")))!;
        Assert.Equal("Arisen", written.Character);
        Assert.Equal(backup.Metadata.Timestamp, written.Timestamp);
        var file = Assert.Single(written.Files);
        Assert.Equal(("data000.bin", Hash("save")), (file.FileName, file.Hash));
    }

    [Fact]
    public async Task GetBackups_ImportsAFolderWithAnEmptyMetadataFileOnceAndDefaultsTheCharacter()
    {
        using var workspace = new Workspace();
        await workspace.Initialize();
        // The imported folder sits two levels below the backup folder, so the listing must reach
        // nested folders. Its metadata file is empty, so GetBackups builds the metadata itself:
        // character Imported, the later of the two files' write times as the timestamp, and a hash
        // for each file.
        var imported = Directory.CreateDirectory(Path.Combine(workspace.Backups, "old", "copy")).FullName;
        File.WriteAllText(Path.Combine(imported, "data000.bin"), "newer");
        File.WriteAllText(Path.Combine(imported, "data001.bin"), "older");
        File.SetLastWriteTime(Path.Combine(imported, "data000.bin"), new DateTime(2024, 3, 22, 10, 0, 0));
        File.SetLastWriteTime(Path.Combine(imported, "data001.bin"), new DateTime(2024, 3, 21, 10, 0, 0));
        File.WriteAllText(Path.Combine(imported, "metadata.json"), "");
        // This folder's metadata has no Character, and the listing fills it with DD2.
        var unnamed = Directory.CreateDirectory(Path.Combine(workspace.Backups, "unnamed")).FullName;
        File.WriteAllText(Path.Combine(unnamed, "metadata.json"), """{ "Files": [], "Timestamp": "2024-03-20T10:00:00" }""");

        var first = SaveService.GetBackups().Single(x => x.Path == imported).Metadata;
        // The second listing reads the written metadata back instead of hashing the files again.
        File.WriteAllText(Path.Combine(imported, "data000.bin"), "changed");
        var second = SaveService.GetBackups().Single(x => x.Path == imported).Metadata;

        foreach (var metadata in new[] { first, second })
        {
            Assert.Equal("Imported", metadata.Character);
            Assert.Equal(new DateTime(2024, 3, 22, 10, 0, 0), metadata.Timestamp);
            Assert.Equal([Hash("newer"), Hash("older")], metadata.Files.OrderBy(x => x.FileName).Select(x => x.Hash));
        }

        Assert.Equal("DD2", SaveService.GetBackups().Single(x => x.Path == unnamed).Metadata.Character);
    }

    [Fact]
    public async Task GetActiveBackup_IsTheBackupThatHoldsEveryCurrentSave()
    {
        using var workspace = new Workspace();
        workspace.WriteSave("data000.bin", "first");
        workspace.WriteSave("data001.bin", "second");
        await workspace.Initialize();
        // partial covers data000.bin only, so it cannot be the active backup even though its one
        // hash is current.
        var partial = new BackupMetadata { Files = [new BackupFile { FileName = "data000.bin", Hash = Hash("first") }] };
        var backup = SaveService.CreateBackup()!.Metadata;

        // Assert.Same requires the very instance from the list. Changing one save, or deleting
        // them all, leaves no backup that holds every current file, so the result becomes null.
        Assert.Same(backup, SaveService.GetActiveBackup([partial, backup]));

        workspace.WriteSave("data001.bin", "played on");
        Assert.Null(SaveService.GetActiveBackup([partial, backup]));

        SaveService.DeleteSave();
        Assert.Null(SaveService.GetActiveBackup([partial, backup]));
    }

    [Fact]
    public async Task RestoreBackup_WritesTheBackupOverTheCurrentSaves()
    {
        using var workspace = new Workspace();
        workspace.WriteSave("data000.bin", "before");
        await workspace.Initialize();
        var backup = SaveService.CreateBackup()!;
        // The save changes after the backup, so only the restore can bring back the text before.
        workspace.WriteSave("data000.bin", "after");

        SaveService.RestoreBackup(backup.Path, backup.Metadata);

        Assert.Equal("before", File.ReadAllText(Path.Combine(workspace.Saves, "data000.bin")));
    }

    [Fact]
    public async Task RenameBackup_MovesTheFolderUnlessTheNameIsTaken()
    {
        using var workspace = new Workspace();
        workspace.WriteSave("data000.bin", "save");
        await workspace.Initialize();
        var backup = SaveService.CreateBackup()!;
        var other = Directory.CreateDirectory(Path.Combine(workspace.Backups, "other")).FullName;

        // The slash is dropped from the new name, giving ArisenManual inside the backup folder,
        // and the old folder moves there.
        var renamed = SaveService.RenameBackup(backup.Path, "Arisen/Manual");

        Assert.Equal(Path.Combine(workspace.Backups, "ArisenManual"), renamed);
        Assert.True(File.Exists(Path.Combine(renamed!, "data000.bin")));
        Assert.False(Directory.Exists(backup.Path));

        // A name already used in the backup folder gives null and leaves the folder being renamed
        // where it was.
        Assert.Null(SaveService.RenameBackup(other, "ArisenManual"));
        Assert.True(Directory.Exists(other));
    }

    [Fact]
    public async Task UpdateBackupMetadata_IsWhatTheListReadsBack()
    {
        using var workspace = new Workspace();
        workspace.WriteSave("data000.bin", "save");
        await workspace.Initialize();
        var backup = SaveService.CreateBackup()!;

        backup.Metadata.IsFavorite = true;
        backup.Metadata.Name = "Before the dragon";
        // The changes are written to the backup's folder and must come back on the next
        // GetBackups.
        SaveService.UpdateBackupMetadata(backup.Path, backup.Metadata);

        var listed = Assert.Single(SaveService.GetBackups()).Metadata;
        Assert.True(listed.IsFavorite);
        Assert.Equal("Before the dragon", listed.Name);
    }

    [Fact]
    public async Task DeleteBackup_RemovesTheBackupFolder()
    {
        using var workspace = new Workspace();
        workspace.WriteSave("data000.bin", "save");
        await workspace.Initialize();
        var backup = SaveService.CreateBackup()!;

        SaveService.DeleteBackup(backup.Path);

        // Nothing is left in the backup folder afterwards, not even an empty folder.
        Assert.Empty(Directory.GetFileSystemEntries(workspace.Backups));
    }

    [Fact]
    public async Task DeleteSave_RemovesOnlyTheCurrentSaves()
    {
        using var workspace = new Workspace();
        workspace.WriteSave("data000.bin", "save");
        workspace.WriteSave("data001.bin", "save");
        workspace.WriteSave("notes.txt", "kept");
        await workspace.Initialize();

        SaveService.DeleteSave();

        Assert.Equal(["notes.txt"], Directory.GetFiles(workspace.Saves).Select(Path.GetFileName));
    }
}
