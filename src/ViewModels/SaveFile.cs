/*
 * Pairs a save file's name with a hash string.
 */
namespace DD2SaveManager.ViewModels
{
    public class SaveFile
    {
        public string FileName { get; set; }
        public string Hash { get; set; }
    }
}
