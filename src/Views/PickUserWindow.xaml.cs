using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DD2SaveManager.Models;

namespace DD2SaveManager.Views;

/// <summary>
/// Lists the known accounts, the current one marked and preselected, so the user can pick one.
/// </summary>
public partial class PickUserWindow : Window
{
    public List<SteamUser> SteamUsers => ServiceLocator.Configuration.SteamUsers;
    public SteamUser? SelectedUser { get; set; }

    public PickUserWindow()
    {
        SelectedUser = SteamUsers.Find(x => x.IsSelected);

        InitializeComponent();

        // Enter confirms and Escape cancels from anywhere in the window, as in InputBox.
        this.KeyDown += (_, args) =>
        {
            if (args.Key == Key.Enter)
            {
                Ok();
            }
            else if (args.Key == Key.Escape)
            {
                Cancel();
            }
        };
    }

    private void Cancel(object sender, RoutedEventArgs e)
    {
        Cancel();
    }

    private void Cancel()
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Handles the OK button and a double-click on an account.
    /// </summary>
    private void Ok(object sender, RoutedEventArgs e)
    {
        Ok();
    }

    /// <summary>
    /// Confirms only once an account is picked, since the caller reads SelectedUser.
    /// </summary>
    private void Ok()
    {
        if (SelectedUser is null)
        {
            return;
        }

        DialogResult = true;
        Close();
    }
}
