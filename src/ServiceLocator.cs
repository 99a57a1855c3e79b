/*
 * Holds process-wide static state: the loaded Configuration and the offline flag. Initialize must
 * finish before Configuration is read.
 */
using DD2SaveManager.Models;
using DD2SaveManager.Services;

using System.Threading.Tasks;

namespace DD2SaveManager;

public static class ServiceLocator
{
    public static Configuration Configuration { get; private set; }
    public static bool OfflineMode { get; set; }

    public static async Task<bool> Initialize()
    {
        Configuration = await ConfigurationService.LoadConfiguration();
        return Configuration != null;
    }
}
