/*
 * Fills the About dialog's version line from the running assembly. The informational version is
 * added only when it contributes more than the three-part number.
 */
using System.Reflection;
using System.Windows;

namespace XmlViewer.Dialogs;

public partial class AboutWindow : Window
{
    public AboutWindow()
    {
        InitializeComponent();

        var assembly = Assembly.GetExecutingAssembly();
        // ToString(3) keeps major.minor.build; if there is no version, "1.0.0" is used.
        var assemblyVersion = assembly.GetName().Version?.ToString(3) ?? "1.0.0";
        var informationalVersion = assembly
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? assemblyVersion;

        VersionText.Text = "Wersja " + assemblyVersion;
        // Informational text that starts with the same three-part number is not shown again.
        if (!string.IsNullOrWhiteSpace(informationalVersion) && !informationalVersion.StartsWith(assemblyVersion, StringComparison.Ordinal))
            VersionText.Text += "  ·  " + informationalVersion;
    }

    private void Ok_Click(object sender, RoutedEventArgs e) => DialogResult = true;
}
