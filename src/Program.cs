/*
 * Starts the WPF application on the main thread. It forces the invariant culture and reads the
 * -offline switch. It then loads the configuration synchronously and exits quietly if none is
 * returned. Next it sets the default element language and installs a crash handler that writes the
 * exception to a file. Finally it ensures the thread is STA and runs App.
 */
using DD2SaveManager.Services;

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace DD2SaveManager;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // This is set first so that parsing and formatting ignore the machine locale, and the
        // language override below reads this same culture.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

        if (args.Contains("-offline"))
            ServiceLocator.OfflineMode = true;

        // A null configuration ends startup before any window exists, so the app just exits.
        // Waiting here keeps startup on this STA thread, which the folder pickers and WPF need.
        if (!ServiceLocator.Initialize().GetAwaiter().GetResult())
            return;

        // Overriding the metadata default gives every WPF element the current culture's language
        // for binding formatting, instead of WPF's built-in default language.
        FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(
                XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)
            )
        );

        AppDomain.CurrentDomain.UnhandledException += (_, x) =>
        {
            // Returning early under a debugger lets the debugger break on the exception instead of
            // producing the file and dialog.
            if (Debugger.IsAttached)
                return;

            // The file name carries a second-resolution timestamp and is relative, so it lands in
            // the current working directory.
            var path = $"error-{DateTime.Now:yyMMddHHmmss}.txt";

            File.WriteAllText(path, x.ExceptionObject.ToString());

            MessageBox.Show(
                $"An unhandled exception occurred and the application will exit. A text-file has been made with additional details, please report this issue and attach: {path}",
                "Unhandled Exception",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );

            Application.Current.Shutdown();
        };

        // Make sure we use STA
        Thread.CurrentThread.SetApartmentState(ApartmentState.Unknown);
        Thread.CurrentThread.SetApartmentState(ApartmentState.STA);

        // InitializeComponent loads App's XAML before Run starts the dispatcher loop, which blocks
        // until the application shuts down.
        var app = new App();
        app.InitializeComponent();
        app.Run();
    }
}
