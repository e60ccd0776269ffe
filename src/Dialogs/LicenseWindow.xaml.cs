/*
 * Shows the license dialog, which closes with a true DialogResult on OK.
 */
using System.Windows;

namespace XmlViewer.Dialogs;

public partial class LicenseWindow : Window
{
    public LicenseWindow()
    {
        InitializeComponent();
    }

    private void Ok_Click(object sender, RoutedEventArgs e) => DialogResult = true;
}
