/*
 * Hosts the XML viewer window and keeps three views in step: an AvalonEdit code editor, a tree
 * bound to the view model, and a flat preview list of name/value rows. Documents come in from the
 * command line, the open dialog, drag and drop, the clipboard or the editor (F5), and each path
 * goes through a MainViewModel load method before the editor text is refreshed from the view
 * model. Two reentrancy flags, _syncingEditor and _syncingSelection, stop programmatic edits and
 * selections from echoing back into the view model. Parse errors switch to the code tab with the
 * faulting position selected. Copy, PDF export and save-as read from the selected row, the view
 * model or the editor text.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using XmlViewer.Dialogs;
using XmlViewer.Models;
using XmlViewer.Services;
using XmlViewer.ViewModels;

namespace XmlViewer;

public partial class MainWindow : Window
{
    /// <summary>
    /// The only view model instance, also used as DataContext; its PropertyChanged events drive the
    /// editor text, the window title and selection syncing.
    /// </summary>
    private readonly MainViewModel _viewModel = new();
    private readonly XmlPdfExporter _pdfExporter = new();
    /// <summary>
    /// True while code writes XmlEditor.Text, so XmlEditor_TextChanged does not copy that text back
    /// into RawXmlInput.
    /// </summary>
    private bool _syncingEditor;
    /// <summary>
    /// Guards the two-way link between the preview list and SelectedNode: while one side is being
    /// updated in code, the other side's handler returns early instead of looping.
    /// </summary>
    private bool _syncingSelection;

    public MainWindow()
    {
        // Any failure while building the window is shown with the exception type and message, then
        // rethrown so startup still fails.
        try
        {
            InitializeComponent();
            DataContext = _viewModel;
            ConfigureXmlEditor();

            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The command-line file is opened once the window has loaded, not during construction,
            // so the load and any message box it raises run with the window's elements in place.
            Loaded += (_, _) => OpenFileFromCommandLine();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"Nie udało się uruchomić okna aplikacji.{Environment.NewLine}{Environment.NewLine}{ex.GetType().Name}: {ex.Message}",
                "XML Viewer — błąd startu",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            throw;
        }
    }

    private void ConfigureXmlEditor()
    {
        // If the "XML" highlighting definition cannot be obtained, the editor falls back to plain
        // text instead of failing startup.
        try
        {
            XmlEditor.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("XML");
        }
        catch
        {
            XmlEditor.SyntaxHighlighting = null;
        }

        XmlEditor.Options.EnableHyperlinks = false;
        XmlEditor.Options.EnableEmailHyperlinks = false;
        XmlEditor.Options.ConvertTabsToSpaces = true;
        XmlEditor.Options.IndentationSize = 2;
        // An alpha of 80 out of 255 makes the selection about 31% opaque, so selected text stays
        // readable.
        XmlEditor.TextArea.SelectionBrush = new SolidColorBrush(Color.FromArgb(80, 15, 118, 110));
    }

    private void OpenFileFromCommandLine()
    {
        // Skip(1) drops the executable path; the first argument that does not start with "--" and
        // names an existing file wins, e.g. "app.exe --x data.xml" loads data.xml. Unlike drag and
        // drop, the extension is not checked here.
        var path = Environment.GetCommandLineArgs()
            .Skip(1)
            .FirstOrDefault(a => !a.StartsWith("--", StringComparison.Ordinal) && File.Exists(a));
        if (path != null)
            LoadFileSafe(path);
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MainViewModel.FormattedXml))
            SyncEditorFromViewModel();

        if (e.PropertyName == nameof(MainViewModel.FilePath))
            Title = string.IsNullOrWhiteSpace(_viewModel.FilePath)
                ? "XML Viewer"
                : $"{Path.GetFileName(_viewModel.FilePath)} — XML Viewer";

        // SelectedNode can change from the tree, the preview list or a search; every change moves
        // the preview row and highlights the node's line in the editor.
        if (e.PropertyName == nameof(MainViewModel.SelectedNode))
        {
            SyncPreviewSelectionFromNode();
            HighlightSelectedNodeInEditor();
        }
    }

    private void SyncEditorFromViewModel()
    {
        // The editor shows the formatted XML when there is any and the raw input otherwise; the
        // equality check avoids an assignment, and the TextChanged it raises, when the text is
        // already in place.
        var text = string.IsNullOrEmpty(_viewModel.FormattedXml)
            ? _viewModel.RawXmlInput
            : _viewModel.FormattedXml;
        if (XmlEditor.Text == text)
            return;

        _syncingEditor = true;
        try
        {
            XmlEditor.Text = text;
        }
        finally
        {
            _syncingEditor = false;
        }
    }

    private void SyncPreviewSelectionFromNode()
    {
        // Returns while the preview list itself is driving the selection, because the row is
        // already selected then.
        if (_syncingSelection || _viewModel.SelectedNode == null)
            return;

        var row = _viewModel.FindPreviewRow(_viewModel.SelectedNode);
        // A node with no preview row leaves the list selection unchanged.
        if (row == null)
            return;

        _syncingSelection = true;
        try
        {
            PreviewList.SelectedItem = row;
            PreviewList.ScrollIntoView(row);
        }
        finally
        {
            _syncingSelection = false;
        }
    }

    private void HighlightSelectedNodeInEditor()
    {
        // Skips nodes with no known line (null or below 1) and lines past the editor's line count,
        // since GetLineByNumber would throw when the editor text is out of step with the tree.
        if (_viewModel.SelectedLineNumber is not { } line || line < 1)
            return;

        if (XmlEditor.Document.LineCount < line)
            return;

        var docLine = XmlEditor.Document.GetLineByNumber(line);
        XmlEditor.ScrollToLine(line);
        // Selects the whole line, not including its line terminator.
        XmlEditor.Select(docLine.Offset, docLine.Length);
    }

    private void XmlEditor_TextChanged(object? sender, EventArgs e)
    {
        if (_syncingEditor)
            return;

        // User edits only update RawXmlInput; the tree and preview are not reparsed until F5 or
        // the load-text command.
        _viewModel.RawXmlInput = XmlEditor.Text;
    }

    private void PreviewList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_syncingSelection)
            return;

        // Rows without a SourceNode are ignored. Ancestors are expanded before selecting so the
        // tree item can show. Setting SelectedNode with the flag raised makes
        // SyncPreviewSelectionFromNode return at once, but the editor highlight still runs.
        if (PreviewList.SelectedItem is XmlPreviewRow { SourceNode: { } node })
        {
            _syncingSelection = true;
            try
            {
                node.ExpandAncestors();
                node.IsSelected = true;
                _viewModel.SelectedNode = node;
            }
            finally
            {
                _syncingSelection = false;
            }
        }
    }

    private void CellTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A click inside a cell's text box also selects its row in the list.
        if (sender is not TextBox box)
            return;

        if (box.DataContext is XmlPreviewRow row)
            PreviewList.SelectedItem = row;

        // Jednym kliknięciem zaznacza całą zawartość komórki.
        if (box.IsKeyboardFocusWithin)
            return;

        // The first click focuses the box and selects all its text; marking it handled stops the
        // click from placing the caret, which would clear the selection. Clicks in an already
        // focused box fall through so the caret can be placed.
        box.Focus();
        e.Handled = true;
        box.SelectAll();
    }

    private void PreviewList_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Requires exactly Control, so Ctrl+Shift+C is not intercepted.
        if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
        {
            // Ctrl+C najpierw w zaznaczeniu tekstu wewnątrz komórki, potem wartość z siatki.
            if (Keyboard.FocusedElement is TextBox { SelectionLength: > 0 })
                return;

            CopySelectedRowValue();
            e.Handled = true;
        }
    }

    private void CopyValue_Click(object sender, RoutedEventArgs e) => CopySelectedRowValue();

    private void CopyName_Click(object sender, RoutedEventArgs e)
    {
        if (GetSelectedPreviewRow() is not { } row)
            return;
        SetClipboardText(row.Name, "Skopiowano nazwę.");
    }

    private void CopyRow_Click(object sender, RoutedEventArgs e)
    {
        if (GetSelectedPreviewRow() is not { } row)
            return;

        // Section rows and empty values copy only the name; otherwise name and value are
        // tab-separated, e.g. "id\t42".
        var text = row.IsSection || string.IsNullOrEmpty(row.Value)
            ? row.Name
            : row.Name + "\t" + row.Value;
        SetClipboardText(text, "Skopiowano wiersz.");
    }

    private void CopyTable_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.PreviewRows.Count == 0)
        {
            _viewModel.StatusText = "Brak wierszy do skopiowania.";
            return;
        }

        // A header line and then one tab-separated line per row, so the text pastes into a
        // spreadsheet as two columns; section rows fill only the first column. The count in the
        // status includes section rows.
        var lines = new List<string> { "NAZWA\tWARTOŚĆ" };
        foreach (var row in _viewModel.PreviewRows)
        {
            if (row.IsSection)
                lines.Add(row.Name);
            else
                lines.Add(row.Name + "\t" + row.Value);
        }

        SetClipboardText(string.Join(Environment.NewLine, lines), $"Skopiowano tabelę ({_viewModel.PreviewRows.Count} wierszy).");
    }

    private void CopySelectedRowValue()
    {
        if (GetSelectedPreviewRow() is not { } row)
            return;

        // Uses a whitespace check, unlike CopyRow_Click: a value of "  " copies the name here but
        // name, tab and spaces there.
        var text = row.IsSection || string.IsNullOrWhiteSpace(row.Value) ? row.Name : row.Value;
        SetClipboardText(text, "Skopiowano do schowka.");
    }

    /// <summary>
    /// Falls back to the row behind the focused element, e.g. a cell text box that holds focus
    /// while the list has no selected item.
    /// </summary>
    private XmlPreviewRow? GetSelectedPreviewRow()
    {
        if (PreviewList.SelectedItem is XmlPreviewRow selected)
            return selected;

        if (Keyboard.FocusedElement is FrameworkElement { DataContext: XmlPreviewRow focused })
            return focused;

        return null;
    }

    /// <summary>
    /// Clipboard failures, such as the clipboard being held by another process, are reported in the
    /// status bar instead of being raised.
    /// </summary>
    private void SetClipboardText(string text, string status)
    {
        try
        {
            Clipboard.SetText(text ?? string.Empty);
            _viewModel.StatusText = status;
        }
        catch (Exception ex)
        {
            _viewModel.StatusText = "Nie udało się skopiować: " + ex.Message;
        }
    }

    private void OpenFile_Click(object sender, RoutedEventArgs e) => OpenFile();
    private void Paste_Click(object sender, RoutedEventArgs e) => PasteFromClipboard();
    private void LoadText_Click(object sender, RoutedEventArgs e) => LoadFromEditor();
    private void ExportPdf_Click(object sender, RoutedEventArgs e) => ExportPdf();
    private void SaveAs_Click(object sender, RoutedEventArgs e) => SaveXmlAs();
    private void FindPrevious_Click(object sender, RoutedEventArgs e) => _viewModel.SelectNextMatch(forward: false);

    private void Exit_Click(object sender, RoutedEventArgs e) => Close();

    private void AboutVersion_Click(object sender, RoutedEventArgs e) =>
        new AboutWindow { Owner = this }.ShowDialog();

    private void License_Click(object sender, RoutedEventArgs e) =>
        new LicenseWindow { Owner = this }.ShowDialog();

    private void Find_Click(object sender, RoutedEventArgs e) => _viewModel.SelectNextMatch(forward: true);
    private void ExpandAll_Click(object sender, RoutedEventArgs e) => _viewModel.ExpandAll();
    private void CollapseAll_Click(object sender, RoutedEventArgs e) => _viewModel.CollapseAll();

    private void FocusSearch_Click(object sender, RoutedEventArgs e)
    {
        SearchBox.Focus();
        SearchBox.SelectAll();
    }

    private void SearchBox_KeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                // Only Shift on its own searches backwards; any other modifier combination
                // searches forwards.
                _viewModel.SelectNextMatch(forward: Keyboard.Modifiers != ModifierKeys.Shift);
                e.Handled = true;
                break;
            case Key.Escape:
                // Clears the query and reapplies the search so the view model re-evaluates with an
                // empty query.
                _viewModel.SearchQuery = string.Empty;
                _viewModel.ApplySearch();
                e.Handled = true;
                break;
        }
    }

    private void XmlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        // Values that are not nodes, such as null, are ignored, so SelectedNode keeps the last
        // node.
        if (e.NewValue is XmlNodeViewModel node)
            _viewModel.SelectedNode = node;
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // F3 and F5 are handled whatever the modifiers, before the Ctrl-only shortcuts below.
        if (e.Key == Key.F3)
        {
            _viewModel.SelectNextMatch(forward: Keyboard.Modifiers != ModifierKeys.Shift);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.F5)
        {
            LoadFromEditor();
            e.Handled = true;
            return;
        }

        if (Keyboard.Modifiers != ModifierKeys.Control)
            return;

        switch (e.Key)
        {
            case Key.O:
                OpenFile();
                e.Handled = true;
                break;
            case Key.E:
                ExportPdf();
                e.Handled = true;
                break;
            case Key.S:
                SaveXmlAs();
                e.Handled = true;
                break;
            // Ctrl+V loads the clipboard as a new document only when focus is neither in the
            // editor nor in an editable text box, so normal pasting still works there; read-only
            // text boxes do not block it.
            case Key.V when !XmlEditor.TextArea.IsKeyboardFocusWithin &&
                              FocusManager.GetFocusedElement(this) is not TextBox { IsReadOnly: false }:
                PasteFromClipboard();
                e.Handled = true;
                break;
            case Key.F:
                SearchBox.Focus();
                SearchBox.SelectAll();
                e.Handled = true;
                break;
        }
    }

    private void Window_DragOver(object sender, DragEventArgs e)
    {
        // Offers the copy effect only when the first dropped file has an .xml extension.
        e.Effects = HasXmlFile(e) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void Window_Drop(object sender, DragEventArgs e)
    {
        if (!HasXmlFile(e))
            return;

        // Only the first file of a multi-file drop is loaded.
        var path = ((string[])e.Data.GetData(DataFormats.FileDrop))[0];
        LoadFileSafe(path);
        e.Handled = true;
    }

    private void OpenFile()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Pliki XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*",
            Title = "Otwórz plik XML"
        };

        if (dialog.ShowDialog(this) == true)
            LoadFileSafe(dialog.FileName);
    }

    private void ExportPdf()
    {
        // Needs a loaded document with at least one root; only Roots[0] is exported.
        if (!_viewModel.HasDocument || _viewModel.Roots.Count == 0)
        {
            _viewModel.StatusText = "Brak dokumentu XML do eksportu.";
            return;
        }

        // E.g. "orders.xml" suggests "orders-visualization.pdf".
        var suggestedName = string.IsNullOrWhiteSpace(_viewModel.FilePath)
            ? "xml-visualization.pdf"
            : Path.GetFileNameWithoutExtension(_viewModel.FilePath) + "-visualization.pdf";

        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "Plik PDF (*.pdf)|*.pdf",
            Title = "Wydrukuj / eksportuj PDF",
            FileName = suggestedName,
            AddExtension = true,
            DefaultExt = "pdf"
        };

        if (dialog.ShowDialog(this) != true)
            return;

        try
        {
            // The XML text comes from the editor when it is not blank, so it may include edits not
            // yet reparsed into the tree and the counts.
            var request = new XmlPdfExportRequest
            {
                Root = _viewModel.Roots[0],
                FormattedXml = string.IsNullOrWhiteSpace(XmlEditor.Text)
                    ? _viewModel.FormattedXml
                    : XmlEditor.Text,
                ElementCount = _viewModel.ElementCount,
                AttributeCount = _viewModel.AttributeCount,
                SourceName = _viewModel.FilePath is null ? "dokument XML" : Path.GetFileName(_viewModel.FilePath),
                SearchQuery = string.IsNullOrWhiteSpace(_viewModel.SearchQuery) ? null : _viewModel.SearchQuery
            };

            _pdfExporter.Export(request, dialog.FileName);
            _viewModel.StatusText = "Wyeksportowano PDF: " + dialog.FileName;

            if (MessageBox.Show(
                    this,
                    $"PDF zapisany:{Environment.NewLine}{dialog.FileName}{Environment.NewLine}{Environment.NewLine}Otworzyć plik?",
                    "Wydruk PDF",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // UseShellExecute opens the PDF with the application registered for it.
                Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, "Błąd eksportu PDF", MessageBoxButton.OK, MessageBoxImage.Warning);
            _viewModel.StatusText = "Błąd eksportu PDF: " + ex.Message;
        }
    }

    private void PasteFromClipboard()
    {
        // An empty clipboard and a clipboard holding only whitespace get separate status messages.
        if (!Clipboard.ContainsText())
        {
            _viewModel.StatusText = "Schowek nie zawiera tekstu.";
            return;
        }

        var text = Clipboard.GetText();
        if (string.IsNullOrWhiteSpace(text))
        {
            _viewModel.StatusText = "Schowek jest pusty.";
            return;
        }

        try
        {
            _viewModel.LoadFromText(text, "Załadowano XML ze schowka.");
            // The editor is resynced explicitly after the load; the call returns at once if
            // PropertyChanged handling already put the same text in. Tab 0 brings the preview back
            // to the front.
            SyncEditorFromViewModel();
            PreviewTabs.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            // Passing the clipboard text lets the error view put it in the editor for correction.
            ShowXmlError(ex, "Błąd XML", text);
        }
    }

    private void LoadFromEditor()
    {
        var text = XmlEditor.Text;
        if (string.IsNullOrWhiteSpace(text))
        {
            _viewModel.StatusText = "Kod XML jest pusty.";
            return;
        }

        try
        {
            _viewModel.LoadFromText(text, "Odświeżono podgląd z edytora.");
            SyncEditorFromViewModel();
            PreviewTabs.SelectedIndex = 0;
        }
        catch (Exception ex)
        {
            // Passes null because the editor already holds the failing text and must not be
            // replaced.
            ShowXmlError(ex, "Błąd XML", null);
        }
    }

    private void LoadFileSafe(string path)
    {
        try
        {
            _viewModel.LoadFromFile(path);
            SyncEditorFromViewModel();
            PreviewTabs.SelectedIndex = 0;
        }
        catch (System.Xml.XmlException xmlEx)
        {
            // For XML errors the file is read again so the editor can show the broken text; if
            // that read fails, rawText stays null and the editor keeps its contents. Other
            // failures, such as I/O errors, only show a message box.
            string? rawText = null;
            try { rawText = File.ReadAllText(path); } catch { }
            ShowXmlError(xmlEx, "Błąd w pliku " + Path.GetFileName(path), rawText);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, "Błąd wczytywania", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>Pokazuje błąd XML i ustawia kursor w wierszu/kolumnie, której dotyczy wyjątek.</summary>
    private void ShowXmlError(Exception ex, string title, string? rawText)
    {
        // Exceptions that are not XmlException, or carry no line number, get a plain message box
        // and leave the editor and tabs alone.
        if (ex is not System.Xml.XmlException xmlEx || xmlEx.LineNumber <= 0)
        {
            MessageBox.Show(this, ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (rawText != null)
        {
            // Pokaż surowy XML, by użytkownik mógł go poprawić — edytor dostaje błędny tekst, żeby można było go edytować.
            _syncingEditor = true;
            try
            {
                XmlEditor.Text = rawText;
            }
            finally
            {
                _syncingEditor = false;
            }

            // Set by hand because the flag above kept TextChanged from doing it.
            _viewModel.RawXmlInput = rawText;
        }

        _viewModel.StatusText = $"Błąd XML — linia {xmlEx.LineNumber}, kolumna {xmlEx.LinePosition}. Popraw kod i naciśnij Odśwież (F5).";

        PreviewTabs.SelectedIndex = 1; // zakładka „Kod XML”

        if (xmlEx.LineNumber <= XmlEditor.Document.LineCount)
        {
            var docLine = XmlEditor.Document.GetLineByNumber(xmlEx.LineNumber);
            // LinePosition is 1-based and is clamped into the line. E.g. for the line "  <a x=1>"
            // (length 9) and LinePosition 8, column is 7 and the selection covers "1>" up to the
            // line end.
            var column = Math.Clamp(xmlEx.LinePosition - 1, 0, docLine.Length);
            var offset = docLine.Offset + column;

            XmlEditor.ScrollToLine(xmlEx.LineNumber);
            XmlEditor.Select(offset, docLine.Length - column);
            XmlEditor.TextArea.Caret.Offset = offset;
        }

        MessageBox.Show(
            this,
            xmlEx.Message + Environment.NewLine + Environment.NewLine +
            "Miejsce błędu zaznaczono w zakładce „Kod XML”.",
            title,
            MessageBoxButton.OK,
            MessageBoxImage.Warning);

        // Focus is queued at Input priority so it lands in the editor after the modal box has
        // closed and the tab switch has been processed.
        Dispatcher.BeginInvoke(() => XmlEditor.TextArea.Focus(), System.Windows.Threading.DispatcherPriority.Input);
    }

    private void SaveXmlAs()
    {
        var text = XmlEditor.Text;
        if (string.IsNullOrWhiteSpace(text))
        {
            _viewModel.StatusText = "Brak kodu XML do zapisania.";
            return;
        }

        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "Pliki XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*",
            Title = "Zapisz kod XML jako",
            FileName = string.IsNullOrWhiteSpace(_viewModel.FilePath)
                ? "dokument.xml"
                : Path.GetFileName(_viewModel.FilePath),
            AddExtension = true,
            DefaultExt = "xml"
        };

        if (dialog.ShowDialog(this) != true)
            return;

        try
        {
            // UTF-8 bez BOM z deklaracją „utf-8” — BOM + „utf-16” od ToString() powodowałyby parse error przy ponownym otwarciu.
            text = XmlDeclarationEncoding().Replace(text, "${1}utf-8${2}", 1);
            File.WriteAllText(dialog.FileName, text, new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            _viewModel.StatusText = "Zapisano: " + dialog.FileName;
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, "Błąd zapisu", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Checks that file-drop data is present and not empty, and that the first file ends in ".xml"
    /// in any case, e.g. "DATA.XML".
    /// </summary>
    private static bool HasXmlFile(DragEventArgs e) =>
        e.Data.GetDataPresent(DataFormats.FileDrop) &&
        ((string[])e.Data.GetData(DataFormats.FileDrop)).Length > 0 &&
        Path.GetExtension(((string[])e.Data.GetData(DataFormats.FileDrop))[0])
            .Equals(".xml", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Group 1 runs from the declaration start through the opening quote and group 2 is the closing
    /// quote, so only the encoding value between them is replaced; [^&gt;]*? keeps the match inside
    /// the declaration.
    /// </summary>
    [GeneratedRegex(@"\A(\s*<\?xml[^>]*?\bencoding\s*=\s*[""'])[^""']*([""'])")]
    private static partial Regex XmlDeclarationEncoding();
}
