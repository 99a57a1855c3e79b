/*
 * Wraps one backup's metadata for display. Most properties read straight through to the metadata
 * object, while Path and IsActive are stored here and set through the inherited SetField. Metadata
 * exposes the wrapped object itself, so changes made to it show up in these properties.
 */
using System;
using System.Linq;
using DD2SaveManager.Models;

namespace DD2SaveManager.ViewModels;

public class SaveViewModel : BaseViewModel
{
    private readonly BackupMetadata _metadata;
    private string _path;
    private bool _isActive;

    public string Character => _metadata.Character;

    public bool IsActive
    {
        get => _isActive;
        set => SetField(ref _isActive, value);
    }
        
    public bool IsFavorite => _metadata.IsFavorite;

    /// <summary>
    /// A backup without a name shows n/a.
    /// </summary>
    public string Name => _metadata.Name ?? "n/a";

    public DateTime Timestamp => _metadata.Timestamp;

    public string Path
    {
        get => _path;
        set => SetField(ref _path, value);
    }

    /// <summary>
    /// Lists each file as its name followed by its hash in brackets, for example "a.bin (AB12),
    /// b.bin (CD34)".
    /// </summary>
    public string Hash => string.Join(", ", _metadata.Files.Select(x => x.FileName + " (" + x.Hash + ")"));
        
    public BackupMetadata Metadata => _metadata;

    public SaveViewModel(BackupMetadata metadata) => _metadata = metadata;
}
