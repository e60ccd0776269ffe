/*
 * Starts the WPF application and routes every unhandled UI, AppDomain and unobserved-task
 * exception to one error message box. Startup sets the QuestPDF community license first. It then
 * checks for a command-line PDF export, which runs XmlTreeBuilder and XmlPdfExporter without
 * opening a window.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using QuestPDF.Infrastructure;
using XmlViewer.Services;

namespace XmlViewer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The handlers are registered first so that failures later in startup are also
            // reported.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

            try
            {
                // The license must be set before any PDF is generated, including in the
                // command-line path below. If setting it fails, the app exits with code 1.
                QuestPDF.Settings.License = LicenseType.Community;
            }
            catch (Exception ex)
            {
                ShowFatal("Nie udało się zainicjalizować silnika PDF.", ex);
                Shutdown(1);
                return;
            }

            // A handled export shuts down before base.OnStartup, so the main window never opens.
            if (TryRunCliExport(e.Args))
            {
                Shutdown();
                return;
            }

            base.OnStartup(e);
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ShowFatal("Nieobsłużony błąd interfejsu.", e.Exception);
            // Marking the exception handled keeps the application running after the message is
            // shown.
            e.Handled = true;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Exception objects that are not Exception instances are ignored.
            if (e.ExceptionObject is Exception ex)
                ShowFatal("Krytyczny błąd aplikacji.", ex);
        }

        private static void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            ShowFatal("Błąd zadania w tle.", e.Exception);
            // SetObserved stops the task exception from escalating further.
            e.SetObserved();
        }

        private static void ShowFatal(string title, Exception ex)
        {
            // Failures while showing the dialog are swallowed so that the handler itself never
            // throws.
            try
            {
                MessageBox.Show(
                    $"{title}{Environment.NewLine}{Environment.NewLine}{ex.GetType().Name}: {ex.Message}",
                    "XML Viewer — błąd",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            catch { }
        }

        private static bool TryRunCliExport(string[] args)
        {
            // For example, "--EXPORT-PDF in.xml out.pdf" matches because the flag comparison
            // ignores case. Arguments past the third are ignored.
            if (args.Length < 3 || !string.Equals(args[0], "--export-pdf", StringComparison.OrdinalIgnoreCase))
                return false;

            var inputPath = args[1];
            var outputPath = args[2];

            if (!File.Exists(inputPath))
            {
                Console.Error.WriteLine("Nie znaleziono pliku XML: " + inputPath);
                Environment.ExitCode = 1;
                // This returns true even on failure, so the GUI does not start, and exit code 1
                // signals the error.
                return true;
            }

            try
            {
                var loadResult = new XmlTreeBuilder().BuildFromFile(inputPath);
                new XmlPdfExporter().Export(
                    new XmlPdfExportRequest
                    {
                        Root = loadResult.Root,
                        FormattedXml = loadResult.FormattedXml,
                        ElementCount = loadResult.ElementCount,
                        AttributeCount = loadResult.AttributeCount,
                        SourceName = Path.GetFileName(inputPath)
                    },
                    outputPath);
                Console.WriteLine("PDF zapisany: " + outputPath);
                Environment.ExitCode = 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Błąd eksportu: " + ex.Message);
                Environment.ExitCode = 1;
            }

            return true;
        }
    }
}
