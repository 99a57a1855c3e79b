/*
 * Checks the save-folder watcher from SaveService.CreateWatcher through RecordingContext, which
 * counts the backups the watcher requests and records its status text. A burst of writes must end
 * in exactly one backup once the writes stop. A context whose GetActiveBackup returns metadata
 * must make the watcher report a skip instead of backing up.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using DD2SaveManager.Interfaces;
using DD2SaveManager.Models;
using DD2SaveManager.Services;
using Xunit;

namespace DD2SaveManager.Tests;

public class WatcherTests
{
    /// <summary>
    /// Counts the backups the watcher asks for and keeps the statuses it reports.
    /// </summary>
    private sealed class RecordingContext(BackupMetadata? activeBackup) : IBackupContext
    {
        private int _backups;

        public int Backups => _backups;

        public List<string> Statuses { get; } = [];

        public BackupMetadata GetActiveBackup() => activeBackup!;

        public void UpdateStatus(string status)
        {
            // The watcher's callbacks may run on other threads while the test reads these, hence
            // the lock here and Interlocked for the count.
            lock (Statuses)
                Statuses.Add(status);
        }

        public void CreateBackup() => Interlocked.Increment(ref _backups);
    }

    [Fact]
    public async Task CreateWatcher_BacksUpOnceAfterABurstOfSaveWritesQuietens()
    {
        using var workspace = new Workspace();
        await workspace.Initialize();
        var context = new RecordingContext(null);
        SaveService.CreateWatcher(context);

        for (var i = 0; i < 5; i++)
        {
            workspace.WriteSave("data000.bin", $"save {i}");
            await Task.Delay(300);
        }

        // No backup may start within three seconds of the last write. The loop then allows up to
        // twenty seconds for the first backup, and the extra second catches a second one.
        await Task.Delay(3000);
        Assert.Equal(0, context.Backups);

        var waited = Stopwatch.StartNew();
        while (context.Backups == 0 && waited.Elapsed.TotalSeconds < 20)
            await Task.Delay(100);
        await Task.Delay(1000);
        Assert.Equal(1, context.Backups);
    }

    [Fact]
    public async Task CreateWatcher_SkipsTheBackupWhenTheSavesMatchOne()
    {
        using var workspace = new Workspace();
        await workspace.Initialize();
        var context = new RecordingContext(new BackupMetadata());
        SaveService.CreateWatcher(context);

        workspace.WriteSave("data000.bin", "save");

        var waited = Stopwatch.StartNew();
        while (!context.Statuses.Contains("Skipped new backup") && waited.Elapsed.TotalSeconds < 20)
            await Task.Delay(100);
        Assert.Contains("Skipped new backup", context.Statuses);
        Assert.Equal(0, context.Backups);
    }
}
