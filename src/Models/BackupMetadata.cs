/*
 * Describes one backup folder as stored in its metadata.json: the saved files with their hashes, a
 * character label, an optional name, a favourite flag and the creation time.
 */
using System;
using System.Collections.Generic;

namespace DD2SaveManager.Models;

public class BackupMetadata
{
    public bool IsFavorite { get; set; }
    public string Character { get; set; }
    public string Name { get; set; }
    public List<BackupFile> Files { get; set; }
    public DateTime Timestamp { get; set; }
}
