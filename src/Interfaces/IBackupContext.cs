namespace DD2SaveManager.Interfaces
{
    /// <summary>
    /// Interface for backup operations providing access to backup metadata and operations
    /// </summary>
    public interface IBackupContext
    {
        /// <summary>
        /// Represents a backup result with metadata
        /// </summary>
        public record BackupResult(
            string Path,
            Models.BackupMetadata Metadata);

        /// <summary>
        /// Gets the currently active backup metadata
        /// </summary>
        /// <returns>The current active backup metadata, or null if no active backup</returns>
        Models.BackupMetadata GetActiveBackup();

        /// <summary>
        /// Updates the status message
        /// </summary>
        /// <param name="status">The new status message</param>
        void UpdateStatus(string status);

        /// <summary>
        /// Creates a new backup
        /// </summary>
        void CreateBackup();
    }
}
