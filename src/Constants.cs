namespace DD2SaveManager
{
    /// <summary>
    /// Contains all custom constants used throughout the Dragon's Dogma 2 Save Manager project
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The default name for the configuration file
        /// </summary>
        public const string ConfigurationFile = "DD2SaveManager.json";
    }
}
