/*
 * Backs up and restores the game's .bin save files. Each backup is a folder under the backup path
 * that holds copies of the files and a metadata.json listing their names and SHA-1 hashes. A
 * watcher on the save folder starts a delayed automatic backup through the supplied
 * IBackupContext, and skips it when the context reports that an active backup exists. Every path
 * is read from ServiceLocator.Configuration at the time of each call, so switching users changes
 * where later calls look.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DD2SaveManager.Interfaces;
using DD2SaveManager.Models;

namespace DD2SaveManager.Services;

public static class SaveService
{
    private static readonly JsonSerializerOptions _saveJsonSerializerOptions = new JsonSerializerOptions
    {
        WriteIndented = true
    };

    /// <summary>
    /// Only one watcher exists at a time. CreateWatcher disposes the previous one, so a user switch
    /// stops events from the old folder.
    /// </summary>
    private static FileSystemWatcher? _saveWatcher;

    /// <summary>
    /// Holds the source for the pending 5-second wait. A newer change cancels it, so a burst of
    /// events restarts the wait instead of queuing one backup per event.
    /// </summary>
    private static CancellationTokenSource? _backupCancellationTokenSource;
    
    public static void CreateWatcher(IBackupContext context)
    {
        var savePath = ServiceLocator.Configuration.SavePath;
        // FileSystemWatcher rejects a directory that does not exist, so the save folder is created
        // first.
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        _saveWatcher?.Dispose();
        _saveWatcher = new FileSystemWatcher
        {
            Path = savePath,
            Filter = "*.bin"
        };
        
        // Only created, changed and renamed .bin files trigger the handler, so deleting saves
        // starts no backup.
        _saveWatcher.Created += (_, _) => HandleChangesDetected(context);
        _saveWatcher.Changed += (_, _) => HandleChangesDetected(context);
        _saveWatcher.Renamed += (_, _) => HandleChangesDetected(context);
        
        _saveWatcher.EnableRaisingEvents = true;
    }
    
    /// <summary>
    /// Returns the first backup, in list order, whose file list contains every live .bin file with
    /// the same name and hash. Extra files in a backup do not prevent a match.
    /// </summary>
    public static BackupMetadata? GetActiveBackup(List<BackupMetadata> backups)
    {
        var saveFiles = Directory
            .GetFiles(ServiceLocator.Configuration.SavePath, "*.bin", SearchOption.TopDirectoryOnly)
            .Select(x => new BackupFile
            {
                FileName = Path.GetFileName(x),
                Hash = CalculateSHA1(x)
            })
            .ToList();

        // With no live save files, no backup can be active.
        if (saveFiles.Count == 0)
            return null;
        
        foreach (var backup in backups)
        {
            // For example, a live save.bin with hash AB matches a backup listing save.bin AB and
            // other.bin CD, but not one listing save.bin EF.
            if (saveFiles.TrueForAll(saveFile => backup.Files.Exists(x => x.FileName == saveFile.FileName && x.Hash == saveFile.Hash)))
            {
                return backup;
            }
        }

        return null;
    }

    public static List<IBackupContext.BackupResult> GetBackups()
    {
        // Every folder at any depth under the backup path that contains a metadata.json counts as
        // one backup.
        var metadataFiles = Directory.GetFiles(ServiceLocator.Configuration.BackupPath, "metadata.json", SearchOption.AllDirectories);
        var backups = new List<IBackupContext.BackupResult>();
        foreach (var metadataFile in metadataFiles)
        {
            var path = Path.GetDirectoryName(metadataFile)!;
            var content = File.ReadAllText(metadataFile);
            BackupMetadata metadata;
            // An empty metadata.json marks a folder of imported .bin files. Metadata is rebuilt
            // from those files, timestamped with the newest file write time (or now when there are
            // none), and written back so later scans read it as JSON.
            if (content.Length == 0)
            {
                var files = Directory.GetFiles(path, "*.bin", SearchOption.TopDirectoryOnly)
                    .Select(x => new FileInfo(x))
                    .ToList();

                metadata = new BackupMetadata
                {
                    Character = "Imported",
                    Files = files.Select(x => new BackupFile
                    {
                        FileName = x.Name,
                        Hash = CalculateSHA1(x.FullName)
                    }).ToList(),
                    Timestamp = files.Count == 0 ? DateTime.Now : files.Select(x => x.LastWriteTime).OrderDescending().First()
                };
                
                File.WriteAllText(metadataFile, JsonSerializer.Serialize(metadata, _saveJsonSerializerOptions));
            }
            else
            {
                metadata = JsonSerializer.Deserialize<BackupMetadata>(content)!;
            }

            // Metadata whose character is missing falls back to the label DD2.
            metadata.Character ??= "DD2";
            
            backups.Add(new IBackupContext.BackupResult(path, metadata));
        }

        return backups;
    }

    /// <summary>
    /// Copies all top-level .bin files into a new folder named after the save name and the current
    /// Unix time in milliseconds, such as DD2- followed by that number. Each file's hash is
    /// recorded. When there are no save files, it returns null and creates nothing.
    /// </summary>
    public static IBackupContext.BackupResult? CreateBackup()
    {
        var savePath = ServiceLocator.Configuration.SavePath;
        var backupPath = ServiceLocator.Configuration.BackupPath;
        var saveName = ServiceLocator.Configuration.SaveName;
        var files = Directory.GetFiles(savePath, "*.bin", SearchOption.TopDirectoryOnly);
        if (files.Length == 0)
            return null;

        var timestamp = DateTime.Now;
        var timestampInUnixTime = new DateTimeOffset(timestamp).ToUnixTimeMilliseconds();
        var outputPath = Path.Combine(backupPath, $"{saveName}-{timestampInUnixTime}");
        Directory.CreateDirectory(outputPath);

        var metadata = new BackupMetadata
        {
            Character = saveName,
            Files = [],
            Timestamp = timestamp
        };
        
        foreach (var file in files)
        {
            File.Copy(file, Path.Combine(outputPath, Path.GetFileName(file)));
            metadata.Files.Add(new BackupFile
            {
                FileName = Path.GetFileName(file),
                Hash = CalculateSHA1(file)
            });
        }

        var content = JsonSerializer.Serialize(metadata, _saveJsonSerializerOptions);
        File.WriteAllText(Path.Combine(outputPath, "metadata.json"), content);

        return new IBackupContext.BackupResult(outputPath, metadata);
    }

    /// <summary>
    /// Overwrites same-named live files with the backup's copies. Live .bin files not listed in the
    /// metadata are left in place.
    /// </summary>
    public static void RestoreBackup(string path, BackupMetadata metadata)
    {
        var outputPath = ServiceLocator.Configuration.SavePath;
        foreach (var filename in metadata.Files.Select(x => x.FileName))
        {
            File.Copy(Path.Combine(path, filename), Path.Combine(outputPath, filename), true);
        }
    }

    /// <summary>
    /// Strips characters that are invalid in file names, then moves the folder to that name
    /// directly under the backup path.
    /// </summary>
    public static string? RenameBackup(string currentPath, string newName)
    {
        var backupPath = ServiceLocator.Configuration.BackupPath;
        foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
        {
            newName = newName.Replace(invalidFileNameChar.ToString(), "");
        }

        var newPath = Path.Combine(backupPath, newName);
        // A name made only of invalid characters, such as "??", becomes empty, so newPath is the
        // backup path itself. That folder exists, so null is returned and nothing moves.
        if (Directory.Exists(newPath))
            return null;
        
        Directory.Move(currentPath, newPath);
        return newPath;
    }

    public static void DeleteBackup(string path)
    {
        // Removes the backup folder recursively, including its metadata.json.
        Directory.Delete(path, true);
    }

    public static void DeleteSave()
    {
        // Deletes only the top-level .bin files and leaves any other files in the save folder
        // untouched.
        var files = Directory.GetFiles(ServiceLocator.Configuration.SavePath, "*.bin", SearchOption.TopDirectoryOnly);
        if (files.Length == 0)
            return;

        foreach (var file in files)
        {
            File.Delete(file);
        }
    }

    public static void UpdateBackupMetadata(string path, BackupMetadata metadata)
    {
        // Replaces the whole metadata.json with the given object rather than merging it with the
        // file's current content.
        var content = JsonSerializer.Serialize(metadata, _saveJsonSerializerOptions);
        File.WriteAllText(Path.Combine(path, "metadata.json"), content);
    }
    
    /// <summary>
    /// Streams the file through SHA-1 and renders the 20-byte digest as 40 uppercase hex
    /// characters, the form stored in BackupFile.Hash and compared when matching backups.
    /// </summary>
    private static string CalculateSHA1(string fileName)
    {
        using var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        using var bufferedStream = new BufferedStream(fileStream);
        using var sha1 = SHA1.Create();
        var hash = sha1.ComputeHash(bufferedStream);

        var sb = new StringBuilder(2 * hash.Length);
        foreach (var b in hash)
        {
            sb.Append($"{b:X2}");
        }

        return sb.ToString();
    }
    
    /// <summary>
    /// Each call cancels the previous wait and starts its own 5-second delay. A cancelled delay
    /// throws out of Task.Delay, so a superseded call ends before the check and only the last event
    /// of a burst reaches the backup step.
    /// </summary>
    private static async Task HandleChangesDetected(IBackupContext context)
    {
        if (_backupCancellationTokenSource is not null)
        {
            _backupCancellationTokenSource.Cancel();
        }
         
        var tokenSource = _backupCancellationTokenSource = new CancellationTokenSource();
        
        context.UpdateStatus("Changes detected, creating backup in 5 seconds...");
        await Task.Delay(5000, tokenSource.Token);
        // No backup is made when the context reports that the current saves already match an
        // existing backup.
        if (context.GetActiveBackup() is null)
        {
            context.CreateBackup();
        }
        else
        {
            context.UpdateStatus("Skipped new backup");
        }
        
        // Resets the field only while it still holds this call's token source, so a newer call
        // that started during the backup keeps its own.
        Interlocked.CompareExchange(ref _backupCancellationTokenSource, null, tokenSource);
        tokenSource.Dispose();
    }
}
