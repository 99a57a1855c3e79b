/*
 * Opens a path in Windows Explorer, quoting it so a path with spaces stays one argument.
 */
using System.Diagnostics;

namespace DD2SaveManager.Services;

public static class WindowsService
{
    public static void OpenPath(string path)
    {
        Process.Start("explorer.exe", $"\"{path}\"");
    }
}
