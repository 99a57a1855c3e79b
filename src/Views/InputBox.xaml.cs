/*
 * Prompts modally for a single line of text. Show builds the window with a caption, description
 * and starting text, then blocks on ShowDialog. It copies Text back through the ref argument only
 * when the dialog ended with OK. Enter, Escape and both button handlers all close through Ok or
 * Cancel, which set DialogResult before closing.
 */
using System.Windows;
using System.Windows.Input;

namespace DD2SaveManager.Views;

public partial class InputBox : Window
{
    public string Description { get; set; }
    public string Text { get; set; }

    public InputBox(string caption, string description, string text)
    {
        this.Title = caption;

        // These are assigned before InitializeComponent, so anything the XAML reads from them
        // while loading already sees the caller's values.
        Description = description;
        Text = text;

        InitializeComponent();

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

        // Moving the caret to the end on focus makes typing extend the prefilled text rather than
        // insert at its start.
        _textBox.GotFocus += (_, _) => _textBox.CaretIndex = _textBox.Text.Length;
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

    private void Ok(object sender, RoutedEventArgs e)
    {
        Ok();
    }

    private void Ok()
    {
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Creates a modal window with a prompt where the user can enter some text.
    /// </summary>
    /// <returns>True if dialog was closed with OK, false in all other cases.</returns>
    public static bool Show(string caption, string description, ref string text)
    {
        var inputBox = new InputBox(caption, description, text);

        inputBox.ShowDialog();

        // Any result other than true, including closing the window by other means, returns false
        // and leaves the caller's text untouched.
        if (inputBox.DialogResult != true)
        {
            return false;
        }

        text = inputBox.Text;
        return true;
    }
}
