using DD2SaveManager.Interfaces;
using DD2SaveManager.Models;
using DD2SaveManager.Services;
using DD2SaveManager.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace DD2SaveManager.Views
{
    /// <summary>
    /// Represents the main window of the application.
    /// </summary>
    /// <seealso cref="Window"/>
    /// <seealso cref="INotifyPropertyChanged"/>
    /// <seealso cref="IBackupContext"/>
    public partial class MainWindow : Window, INotifyPropertyChanged, IBackupContext
    {
        #region Fields

        private ObservableCollection<SaveViewModel> _saves;
        private SaveViewModel _selectedSave;

        private readonly Configuration _configuration;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the save path.
        /// </summary>
        /// <value>
        /// The save path.
        /// </value>
        /// <seealso cref="Configuration.SavePath"/>
        public string SavePath => _configuration.SavePath;

        /// <summary>
        /// Gets the backup path.
        /// </summary>
        /// <value>
        /// The backup path.
        /// </value>
        /// <seealso cref="Configuration.BackupPath"/>
        public string BackupPath => _configuration.BackupPath;

        /// <summary>
        /// Gets the save name.
        /// </summary>
        /// <value>
        /// The save name.
        /// </value>
        /// <seealso cref="Configuration.SaveName"/>
        /// <remarks>Save name is the name of the character.</remarks>
        public string SaveName => _configuration.SaveName;

        /// <summary>
        /// Gets the maximum number of save per character.
        /// </summary>
        /// <value>
        /// The maximum number of save per character.
        /// </value>
        /// <seealso cref="Configuration.MaxSavesPerCharacter"/>
        public int MaxSavesPerCharacter => _configuration.MaxSavesPerCharacter;

        /// <summary>
        /// Gets the minimum time between backups.
        /// </summary>
        /// <value>
        /// The minimum time between backups.
        /// </value>
        /// <seealso cref="Configuration.MinTimeBetweenBackups"/>
        public int MinTimeBetweenBackups => _configuration.MinTimeBetweenBackups;

        /// <summary>
        /// Gets the currently selected Steam user.
        /// </summary>
        /// <value>
        /// The currently selected Steam user.
        /// </value>
        /// <remarks>The currently selected Steam user.</remarks>
        public SteamUser SelectedUser => _configuration.LastSteamUser;

        /// <summary>
        /// Gets or sets the current status;
        /// </summary>
        /// <value>
        /// The current status;
        /// </value>
        /// <remarks>Used to show details of operations in a status label/toaster.</remarks>
        public string Status { get; set; } = "Welcome, Arisen!";

        /// <summary>
        /// Gets or sets the saves.
        /// </summary>
        /// <value>
        /// The saves.
        /// </value>
        public ObservableCollection<SaveViewModel> Saves
        {
            get => _saves;
            set
            {
                // Assigning the same collection instance raises no change notification.
                if (Equals(value, _saves))
                {
                    return;
                }

                _saves = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the saves collection view.
        /// </summary>
        /// <value>
        /// The saves collection view.
        /// </value>
        public ListCollectionView SavesCollectionView { get; set; }

        /// <summary>
        /// Gets or sets the selected save.
        /// </summary>
        /// <value>
        /// The selected save.
        /// </value>
        public SaveViewModel SelectedSave
        {
            get => _selectedSave;
            set
            {
                // Selecting the already selected save raises no change notification.
                if (Equals(value, _selectedSave))
                {
                    return;
                }

                _selectedSave = value;

                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Setup fields
            this._configuration = ServiceLocator.Configuration;

            // Setup collections
            this._saves = new ObservableCollection<SaveViewModel>();
            // The view wraps this collection instance. Saves is later cleared and refilled, not
            // replaced, so the sorting and grouping set here keep applying.
            this.SavesCollectionView = new ListCollectionView(this._saves);

            // Newest backups first within each character group. The first sort key decides the
            // order inside a group.
            this.SavesCollectionView.SortDescriptions.Add(new SortDescription(nameof(SaveViewModel.Timestamp), ListSortDirection.Descending));
            this.SavesCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(SaveViewModel.Character)));

            // Initialize component
            this.InitializeComponent();

            Version version = Assembly.GetExecutingAssembly().GetName().Version!;
            this.Title = $"DD2 Save Manager v{version.Major}.{version.Minor}.{version.Build}";

            // Select user, refresh backups and update UI
            this.SelectUser(false);

            // Save configuration on close
            this.Closing += (_, _) => ConfigurationService.SaveConfiguration(this._configuration);
        }

        /// <summary>
        /// Select user, refresh backups and update UI.
        /// </summary>
        private void SelectUser(bool force)
        {
            // Check user choice
            if (force || (this._configuration.LastSteamUser == null && this._configuration.SteamUsers.Count > 0))
            {
                // The picker only appears when it is forced, or when no user is remembered and at
                // least one is known.
                PickUserWindow window = new PickUserWindow();

                if (window.ShowDialog() == true)
                {
                    this._configuration.LastSteamUserId = window.SelectedUser.SteamId;
                }

                // Falls back to the first known user, if any, when the dialog is cancelled or its
                // choice does not resolve. This way a user is selected before the saves are scanned.
                if (this._configuration.LastSteamUser == null && this._configuration.SteamUsers.Count > 0)
                {
                    this._configuration.LastSteamUserId = this._configuration.SteamUsers[0].SteamId;
                }
            }

            // Auto-update saves
            this.RefreshSaves(true);

            // Update UI
            this.OnPropertyChanged(nameof(SavePath));
            this.OnPropertyChanged(nameof(BackupPath));
            this.OnPropertyChanged(nameof(SaveName));
            this.OnPropertyChanged(nameof(MaxSavesPerCharacter));
            this.OnPropertyChanged(nameof(MinTimeBetweenBackups));
            this.OnPropertyChanged(nameof(SelectedUser));
            this.OnPropertyChanged(nameof(Saves));
            this.OnPropertyChanged(nameof(SelectedSave));
            this.OnPropertyChanged(nameof(Status));

            // Refresh data grid columns
            this.RefreshColumnWidths();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rescans current save list. 
        /// </summary>
        /// <param name="createWatcher">A value indicating whether to create new watcher.</param>
        /// <seealso cref="ScanSaves"/>
        private void RefreshSaves(bool createWatcher = false)
        {
            // Create new watcher
            if (createWatcher)
            {
                // A new watcher is only needed when the watched save folder can change, that is,
                // on user selection and Steam path changes. A change of backup folder rescans
                // without one.
                SaveService.CreateWatcher(this);
            }

            // Scan saves
            this.ScanSaves();
        }

        /// <summary>
        /// Gets a list of existing saves.
        /// </summary>
        /// <seealso cref="SaveService.GetBackups"/>
        /// <remarks>Will create new backup if no backup found.</remarks>
        private void ScanSaves()
        {
            // Clears and refills the existing collection instead of assigning Saves.
            // SavesCollectionView wraps this exact instance, and a new collection would not be
            // shown through it.
            this.Saves.Clear();

            foreach (var backup in SaveService.GetBackups())
            {
                this.Saves.Add(new SaveViewModel(backup.Metadata) { Path = backup.Path });
            }

            // Create new backup if no backup found
            BackupMetadata activeBackup = this.GetActiveBackup();

            if (activeBackup == null)
            {
                this.CreateBackup();
            }

            // When a backup was just created, activeBackup is still null here, so UpdateActiveSave
            // detects the active one again and can find the new entry.
            this.UpdateActiveSave(activeBackup);
        }

        /// <summary>
        /// Gets the active backup.
        /// </summary>
        /// <returns>The active backup.</returns>
        public BackupMetadata GetActiveBackup()
        {
            // The result is matched back to an entry in Saves by == on its metadata, so it has to
            // be one of the metadata objects passed in here.
            return SaveService.GetActiveBackup(this.Saves.Select(x => x.Metadata).ToList());
        }

        /// <summary>
        /// Backs up the current save.
        /// </summary>
        /// <seealso cref="SaveService.CreateBackup"/>
        /// <seealso cref="CleanupBackups"/>
        public void CreateBackup()
        {
            // Runs on main thread. This method can be called from the save watcher which is
            // on a secondary thread. 
            this.Dispatcher.Invoke(() =>
            {
                // Invoke is synchronous, so a watcher thread calling this waits until the backup,
                // cleanup and view refresh have finished.
                var result = SaveService.CreateBackup();

                if (result == null)
                {
                    this.UpdateStatus("Failed to create backup");

                    return;
                }

                this.Saves.Add(new SaveViewModel(result.Metadata) { Path = result.Path });

                // Must run after the new entry is added, so the cleanup sees it as the newest
                // backup. Cleanup can delete that same entry again when it falls inside the
                // minimum interval.
                this.CleanupBackups();

                // Re-detects the active save after cleanup, because the entry just added or an old
                // one may have been removed.
                this.UpdateActiveSave();

                this.SavesCollectionView.Refresh();
            });
        }

        /// <summary>
        /// Forcibly backups the current save.
        /// </summary>
        /// <seealso cref="SaveService.CreateBackup"/>
        /// <seealso cref="CleanupBackups"/>
        private void ForceCreateBackup()
        {
            var result = SaveService.CreateBackup();

            if (result == null)
            {
                this.UpdateStatus("Failed to create backup");

                return;
            }

            // A favorite is never considered by CleanupBackups, so a manual backup is kept
            // regardless of the count or interval limits. This method does not run cleanup at all.
            result.Metadata.Name = "Manual save";
            result.Metadata.IsFavorite = true;

            // Writes the changed name and favorite flag back to the backup, because the values
            // returned by CreateBackup were set before this change.
            SaveService.UpdateBackupMetadata(result.Path, result.Metadata);

            this.Saves.Add(new SaveViewModel(result.Metadata) { Path = result.Path });

            this.UpdateActiveSave();

            this.SavesCollectionView.Refresh();
        }

        /// <summary>
        /// Cleans up old saves.
        /// </summary>
        /// <seealso cref="Configuration.MinTimeBetweenBackups"/>
        /// <seealso cref="Configuration.MaxSavesPerCharacter"/>
        /// <remarks>Removes favorites from list as these never get deleted.</remarks>
        private void CleanupBackups()
        {
            string status = string.Empty;
            // Only the configured character's non-favorite backups are considered, so favorites
            // and other characters are never counted or deleted here.
            var saves = this.Saves.Where(x => x.Metadata.Character == this.SaveName && !x.Metadata.IsFavorite)
                .OrderByDescending(x => x.Timestamp).ToList();

            // Abort if no saves
            if (!saves.Any())
            {
                return;
            }

            // Cleanup new saves that spawn before min time interval
            if (saves.Count >= 2 && this._configuration.MinTimeBetweenBackups > 0 &&
                saves[0].Timestamp - saves[1].Timestamp < TimeSpan.FromMinutes(this._configuration.MinTimeBetweenBackups))
            {
                var save = saves[0];

                SaveService.DeleteBackup(save.Path);

                this.Saves.Remove(save);

                // Also removed from the local list, so a discarded new backup does not count
                // toward the maximum below.
                saves.Remove(save);

                status = "Removed new backup | ";
            }
            else
            {
                status = "Created new backup | ";
            }

            // Check maximum saves and delete oldest
            if (this._configuration.MaxSavesPerCharacter > 0)
            {
                // Keeps the MaxSavesPerCharacter newest entries, since the list is sorted newest
                // first. For example, a limit of 5 with 7 non-favorite backups deletes the 2
                // oldest. A value of 0 or less means no limit.
                var removedSaves = saves.Skip(this._configuration.MaxSavesPerCharacter).ToList();

                foreach (var save in removedSaves)
                {
                    SaveService.DeleteBackup(save.Path);

                    this.Saves.Remove(save);
                }

                status += $"Removed {removedSaves.Count} old backup(s)";

                // The status is only reported inside this branch. With no maximum set, the text
                // built above is never shown.
                this.UpdateStatus(status);
            }
        }

        /// <summary>
        /// Finds active save and updates its <see cref="SaveViewModel.IsActive"/> property.
        /// </summary>
        /// <param name="backupMetadata">The active backup metadata.</param>
        private void UpdateActiveSave(BackupMetadata backupMetadata = null)
        {
            // Find active save
            foreach (var save in this.Saves)
            {
                save.IsActive = false;
            }

            // Use the detected active backup if no backup metadata passed
            var activeBackup = backupMetadata ?? this.GetActiveBackup();

            // Leaves every save inactive. Past this point the metadata must match exactly one
            // entry in Saves by ==, or the Single call throws.
            if (activeBackup == null)
            {
                return;
            }

            // Update active save
            var activeSave = this.Saves.Single(x => x.Metadata == activeBackup);
            activeSave.IsActive = true;
        }

        /// <summary>
        /// Sets the backup as active save
        /// </summary>
        /// <seealso cref="SaveService.RestoreBackup"/>
        private void SetActiveSave()
        {
            if (this.SelectedSave == null)
            {
                return;
            }

            var result = MessageBox.Show($"Are you sure you wish to replace the current active save with the save \"{this.SelectedSave.Name}\" " +
                                         $"created at \"{this.SelectedSave.Timestamp}\"?",
                "Replace active save?", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // The restore only proceeds on an explicit Yes.
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // Safety check
            this.UpdateSaveName(this.SelectedSave.Metadata.Character);

            // Do restore
            SaveService.RestoreBackup(this.SelectedSave.Path, this.SelectedSave.Metadata);

            // Marks the restored backup active directly instead of detecting it again.
            this.UpdateActiveSave(this.SelectedSave.Metadata);
        }

        /// <summary>
        /// Toggles favorite for currently selected save.
        /// </summary>
        private void SetFavoriteSave()
        {
            // Does the same action on all selected items
            if (this.DataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            // Each item is flipped on its own. A selection that mixes favorites and non-favorites
            // is inverted item by item, not set to one state.
            foreach (var item in this.DataGrid.SelectedItems.Cast<SaveViewModel>())
            {
                // Update favorite
                item.Metadata.IsFavorite = !item.Metadata.IsFavorite;

                // Update backup metadata
                SaveService.UpdateBackupMetadata(item.Path, item.Metadata);
            }

            // Refresh collection view
            this.SavesCollectionView.Refresh();
        }

        /// <summary>
        /// Renames the character of the currently selected save.
        /// </summary>
        /// <seealso cref="SaveService.RenameBackup"/>
        private void RenameCharacter()
        {
            // Does the same action on all selected items
            if (this.DataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            // Scan new name
            var name = this.SelectedSave.Metadata.Character;

            // Cancel or an empty entry aborts. The prompt is prefilled from SelectedSave even when
            // several rows are selected.
            if (!InputBox.Show("Update character", "Enter a new character for your save:", ref name) ||
                string.IsNullOrEmpty(name))
            {
                return;
            }

            foreach (var item in this.DataGrid.SelectedItems.Cast<SaveViewModel>())
            {
                // Items already under this character keep their path and file name.
                if (name == item.Metadata.Character)
                {
                    continue;
                }

                // Save new path
                var newPath = SaveService.RenameBackup(item.Path, $"{name}-{item.Metadata.Name}-{new DateTimeOffset(item.Timestamp).ToUnixTimeMilliseconds()}");

                // A null result leaves this item's path and character unchanged.
                if (newPath != null)
                {
                    // The path is updated first, so the metadata is written to the renamed backup.
                    item.Path = newPath;

                    // Update backup metadata
                    item.Metadata.Character = name;

                    SaveService.UpdateBackupMetadata(item.Path, item.Metadata);
                }
            }

            // Make sure user don't make concurrent changes
            this.ResetSelection();

            // Update
            this.SavesCollectionView.Refresh();
        }

        /// <summary>
        /// Renames the name of the currently selected save.
        /// </summary>
        /// <seealso cref="SaveService.RenameBackup"/>
        private void RenameSave()
        {
            // Does the same action on all selected items
            if (this.DataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            // Scan new name
            var name = this.SelectedSave.Metadata.Name;

            if (!InputBox.Show("Update name", "Enter a new name for your save:", ref name))
            {
                return;
            }

            // An empty name is stored as null. The file name then has no name segment and takes
            // the form character-milliseconds instead of character-name-milliseconds.
            if (string.IsNullOrEmpty(name))
            {
                name = null;
            }

            foreach (var item in this.DataGrid.SelectedItems.Cast<SaveViewModel>())
            {
                // Skips items whose name already matches. This includes null against null, so
                // clearing an unnamed save does nothing.
                if (name == item.Metadata.Name)
                {
                    continue;
                }

                // Save new path
                var newPath = SaveService.RenameBackup(item.Path, $"{item.Metadata.Character}-{(name == null ? string.Empty : $"{name}-")}{new DateTimeOffset(item.Timestamp).ToUnixTimeMilliseconds()}");

                if (newPath != null)
                {
                    item.Path = newPath;

                    // Update backup metadata
                    item.Metadata.Name = name;

                    SaveService.UpdateBackupMetadata(item.Path, item.Metadata);
                }
            }

            // Update
            this.SavesCollectionView.Refresh();
        }

        /// <summary>
        /// Deletes currently selected save.
        /// </summary>
        /// <seealso cref="SaveService.DeleteBackup"/>
        private void DeleteSaves()
        {
            // Does the same action on all selected items
            if (this.DataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            // With one row selected, SelectedSave is that row, so the prompt and the deletion both
            // use it.
            if (this.DataGrid.SelectedItems.Count == 1)
            {
                var result = MessageBox.Show($"Are you sure you wish to delete the save \"{this.SelectedSave.Name}\" " +
                                             $"created at \"{this.SelectedSave.Timestamp}\"?",
                    "Delete save?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result != MessageBoxResult.Yes)
                {
                    return;
                }

                SaveService.DeleteBackup(this.SelectedSave.Path);

                this.Saves.Remove(this.SelectedSave);

                // Re-detects the active save, because the deleted backup may have been the active
                // one.
                this.UpdateActiveSave();
            }
            else
            {
                var result = MessageBox.Show("Are you sure you wish to delete the selected saves?", "Delete saves?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result != MessageBoxResult.Yes)
                {
                    return;
                }

                // Copies the selection before deleting. Removing an item from Saves also drops it
                // from DataGrid.SelectedItems, which would otherwise change the sequence while it
                // is being walked.
                this.DataGrid.SelectedItems.Cast<SaveViewModel>().ToList().ForEach(x =>
                {
                    SaveService.DeleteBackup(x.Path);

                    this.Saves.Remove(x);
                });

                this.UpdateActiveSave();
            }

            // Make sure user don't make concurrent changes
            this.ResetSelection();
        }

        /// <summary>
        /// Updates the current status.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <seealso cref="Status"/>
        public void UpdateStatus(string status)
        {
            // Runs on main thread. This method can be called from the save watcher which is
            // on a secondary thread. 
            this.Dispatcher.Invoke(() =>
            {
                // Status is an auto-property that raises no notification itself, so the change is
                // announced here. "t" is the short time format of the current culture.
                this.Status = $"[{DateTime.Now:t}] {status}";

                this.OnPropertyChanged(nameof(Status));
            });
        }

        /// <summary>
        /// Updates the name of the save.
        /// </summary>
        /// <param name="name">The name.</param>
        private void UpdateSaveName(string name)
        {
            if (name == this.SaveName)
            {
                return;
            }

            var result = MessageBox.Show($"Do you wish to change the character to '{name}'?",
                $"Change character ", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Any answer other than No, and with YesNo that means Yes, switches the configured
            // character.
            if (result == MessageBoxResult.No)
            {
                return;
            }

            this.SelectedUser.SaveName = name;
            this.OnPropertyChanged(nameof(SaveName));
        }

        /// <summary>
        /// Resets the selected item.
        /// </summary>
        private void ResetSelection()
        {
            this.DataGrid.SelectedIndex = -1;
        }

        /// <summary>
        /// Triggers a UI layout update refresh the column sizes in the datagrid.
        /// </summary>
        private void RefreshColumnWidths()
        {
            // Setting every column to width 0, laying out, then restoring the stored widths makes
            // auto-sized columns measure again against the current rows. Without this they keep
            // widths from earlier content.
            var widths = this.DataGrid.Columns.Select(x => x.Width).ToList();

            foreach (var column in this.DataGrid.Columns)
            {
                column.Width = 0;
            }

            this.DataGrid.UpdateLayout();

            for (var i = 0; i < this.DataGrid.Columns.Count; i++)
            {
                this.DataGrid.Columns[i].Width = widths[i];
            }

            this.DataGrid.UpdateLayout();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Event fires when Steam path changed
        /// </summary>
        private void OnChangeSteamPath(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectedUser == null)
            {
                return;
            }

            using FolderBrowserDialog dialog = new FolderBrowserDialog();

            dialog.SelectedPath = SavePath;
            dialog.Description = "Browse to the folder where the game stores your saves.";
            dialog.ShowNewFolderButton = false;

            // Cancelling or picking the same folder returns without rescanning.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || this.SelectedUser.SteamPath == dialog.SelectedPath)
            {
                return;
            }

            this.SelectedUser.SteamPath = dialog.SelectedPath;

            // The save folder changed, so a new watcher is created for it before rescanning.
            this.RefreshSaves(true);

            this.OnPropertyChanged(nameof(SavePath));
        }

        /// <summary>
        /// Event fires when Steam path reset
        /// </summary>
        private void OnResetSteamPath(object sender, MouseButtonEventArgs e)
        {
            // A null Steam path means the default is already in use.
            if (this.SelectedUser?.SteamPath == null)
            {
                return;
            }

            var result = MessageBox.Show("Do you wish to reset the Steam path back to default value?",
                "Reset Steam path", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            // Null makes the default save location apply again, which is why the watcher is
            // recreated below.
            this.SelectedUser.SteamPath = null;

            this.RefreshSaves(true);

            this.OnPropertyChanged(nameof(SavePath));
        }

        /// <summary>
        /// Event fires when custom path changed
        /// </summary>
        private void OnChangeCustomPath(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectedUser == null)
            {
                return;
            }

            using FolderBrowserDialog dialog = new FolderBrowserDialog();

            dialog.SelectedPath = BackupPath;
            dialog.Description = "Browse to a folder of your choice to store backups.";
            dialog.ShowNewFolderButton = true;

            // Cancelling or picking the same folder returns without rescanning.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || this.SelectedUser.CustomPath == dialog.SelectedPath)
            {
                return;
            }

            this.SelectedUser.CustomPath = dialog.SelectedPath;

            // Only the backup folder changed, so the watcher on the save folder is kept and only
            // the list is rescanned.
            this.RefreshSaves();

            this.OnPropertyChanged(nameof(BackupPath));
        }

        /// <summary>
        /// Event fires when custom path reset
        /// </summary>
        private void OnResetCustomPath(object sender, MouseButtonEventArgs e)
        {
            // A null custom path means the default backup folder is already in use.
            if (this.SelectedUser?.CustomPath == null)
            {
                return;
            }

            var result = MessageBox.Show("Do you wish to reset the custom path back to the default value?",
                "Reset custom path", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            this.SelectedUser.CustomPath = null;

            this.RefreshSaves();

            this.OnPropertyChanged(nameof(BackupPath));
        }

        /// <summary>
        /// Event fires when character name changed
        /// </summary>
        private void OnChangeSaveName(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectedUser == null)
            {
                return;
            }

            var name = this.SaveName;

            if (!InputBox.Show("Change character", "Enter a new character for your saves:", ref name))
            {
                return;
            }

            this.SelectedUser.SaveName = name;

            this.OnPropertyChanged(nameof(SaveName));
        }

        /// <summary>
        /// Event fires when character name reset
        /// </summary>
        private void OnResetSaveName(object sender, MouseButtonEventArgs e)
        {
            // A null save name means the default character is already in use.
            if (this.SelectedUser?.SaveName == null)
            {
                return;
            }

            var result = MessageBox.Show("Do you wish to reset the character back to the default value?",
                "Reset character", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            this.SelectedUser.SaveName = null;

            this.OnPropertyChanged(nameof(SaveName));
        }

        /// <summary>
        /// Event fires when max saves changed
        /// </summary>
        private void OnChangeMaxSaves(object sender, MouseButtonEventArgs e)
        {
            var value = this.MaxSavesPerCharacter.ToString();

            // Cancel or non-numeric input leaves the value unchanged. Any integer is accepted, and
            // CleanupBackups treats 0 or less as no limit.
            if (this.SelectedUser == null ||
                !InputBox.Show("Change maximum saves", "Enter the maximum number of saves to keep (per character, excluding favorites):", ref value) ||
                !int.TryParse(value, out var number))
            {
                return;
            }

            this.SelectedUser.MaxSavesPerCharacter = number;

            this.OnPropertyChanged(nameof(MaxSavesPerCharacter));
        }

        /// <summary>
        /// Event fires when max saves reset
        /// </summary>
        private void OnResetMaxSaves(object sender, MouseButtonEventArgs e)
        {
            // Reset stores 0, so a value of 0 means there is nothing to reset.
            if (this.SelectedUser == null ||
                this.SelectedUser.MaxSavesPerCharacter == 0)
            {
                return;
            }

            var result = MessageBox.Show("Do you wish to reset the maximum number of saves back to the default value?",
                "Reset maximum saves", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            this.SelectedUser.MaxSavesPerCharacter = 0;

            this.OnPropertyChanged(nameof(MaxSavesPerCharacter));
        }

        /// <summary>
        /// Event fires when min time changed
        /// </summary>
        private void OnChangeMinTime(object sender, MouseButtonEventArgs e)
        {
            var value = this.MinTimeBetweenBackups.ToString();

            // Cancel or non-numeric input leaves the value unchanged. CleanupBackups treats 0 or
            // less as no minimum interval.
            if (this.SelectedUser == null ||
                !InputBox.Show("Change minimum time", "Enter the minimum time between saves to keep (in minutes, per character, excluding favorites):", ref value) ||
                !int.TryParse(value, out var number))
            {
                return;
            }

            this.SelectedUser.MinTimeBetweenBackups = number;

            this.OnPropertyChanged(nameof(MinTimeBetweenBackups));
        }

        /// <summary>
        /// Event fires when min time reset
        /// </summary>
        private void OnResetMinTime(object sender, MouseButtonEventArgs e)
        {
            // Reset stores 0, so a value of 0 means there is nothing to reset.
            if (this.SelectedUser == null ||
                this.SelectedUser.MinTimeBetweenBackups == 0)
            {
                return;
            }

            var result = MessageBox.Show("Do you wish to reset the minimum time between saves back to the default value?",
                "Reset minimum time", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            this.SelectedUser.MinTimeBetweenBackups = 0;

            this.OnPropertyChanged(nameof(MinTimeBetweenBackups));
        }

        /// <summary>
        /// Event fires to open Steam path
        /// </summary>
        private void OnOpenSteamPath(object sender, MouseButtonEventArgs e)
        {
            WindowsService.OpenPath(SavePath);
        }

        /// <summary>
        /// Event fires to open custom path
        /// </summary>
        private void OnOpenCustomPath(object sender, MouseButtonEventArgs e)
        {
            WindowsService.OpenPath(BackupPath);
        }

        /// <summary>
        /// Event fires to switch user
        /// </summary>
        private void OnSwitchUser(object sender, MouseButtonEventArgs e)
        {
            this.SelectUser(true);
        }

        /// <summary>
        /// Event fires for set save action
        /// </summary>
        private void OnDoubleClickSave(object sender, MouseButtonEventArgs e)
        {
            this.SetActiveSave();
        }

        /// <summary>
        /// Event fires for save list action
        /// </summary>
        private void OnPreviewKeyDownSave(object sender, KeyEventArgs e)
        {
            // F5 rescans the list without creating a new watcher.
            if (e.Key == Key.F5)
            {
                this.RefreshSaves();
            }
            else if (e.Key == Key.Delete)
            {
                this.DeleteSaves();
            }
            else if (e.Key == Key.Enter)
            {
                this.SetActiveSave();
            }
            else if (e.Key == Key.Escape)
            {
                this.ResetSelection();
            }
            else if (e.Key == Key.F2)
            {
                this.RenameSave();
            }
            else if (e.Key == Key.B)
            {
                this.SetFavoriteSave();
            }
        }

        /// <summary>
        /// Event fires when open save menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnOpenSave(object sender, RoutedEventArgs e)
        {
            if (this.SelectedSave == null)
            {
                return;
            }

            WindowsService.OpenPath(this.SelectedSave.Path);
        }

        /// <summary>
        /// Event fires when set save menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnSetActiveSave(object sender, RoutedEventArgs e)
        {
            this.SetActiveSave();
        }
        
        /// <summary>
        /// Event fires when set favorite menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnSetFavoriteSave(object sender, RoutedEventArgs e)
        {
            this.SetFavoriteSave();
        }

        /// <summary>
        /// Event fires when save rename menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnRenameCharacter(object sender, RoutedEventArgs e)
        {
            this.RenameCharacter();
        }

        /// <summary>
        /// Event fires when save rename menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnRenameSave(object sender, RoutedEventArgs e)
        {
            this.RenameSave();
        }

        /// <summary>
        /// Event fires when refresh menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnRefreshSaves(object sender, RoutedEventArgs e)
        {
            this.RefreshSaves();
        }

        /// <summary>
        /// Event fires when delete saves menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnDeleteSaves(object sender, RoutedEventArgs e)
        {
            this.DeleteSaves();
        }

        /// <summary>
        /// Event fires when start new game menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnStartNewGame(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure you wish the start a new game? This will remove your current save, regardless if it has a backup.",
                "Start new game", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
            {
                return;
            }

            // Removes the game's current save, not any backup. The backup list is left as it is.
            SaveService.DeleteSave();

            // Re-detects the active backup now that the current save is gone.
            this.UpdateActiveSave();

            this.UpdateStatus("Removed current save");
        }

        /// <summary>
        /// Event fires when create save menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnCreateSave(object sender, RoutedEventArgs e)
        {
            this.ForceCreateBackup();
        }

        /// <summary>
        /// Event fires when property value changes.
        /// </summary>
        /// <param name="propertyName">Name of the <see cref="PropertyChanged" /> property that changed.</param>
        /// <seealso cref="PropertyChanged"/>
        /// <remarks>Don't call this method directly, it gets invoked automatically if property value changes.</remarks>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When called from a property setter, CallerMemberName supplies that property's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
