/*
 * Pairs a save file's name with the uppercase hex SHA-1 of its contents.
 */
namespace DD2SaveManager.Models;

public class BackupFile
{
    public string FileName { get; set; }
    public string Hash { get; set; }
}
