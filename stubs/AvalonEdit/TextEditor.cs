// Stand-in for AvalonEdit's TextEditor (not the real control): a plain WPF TextBox does the
// editing, and only the members XML Viewer uses are provided.
using System.Windows.Controls;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit;

public class TextEditor : ContentControl
{
    public TextEditor()
    {
        TextArea = new TextArea();
        Document = new TextDocument(TextArea);
        Content = TextArea;
        // Keyboard focus goes to the inner text box, not to this wrapper.
        Focusable = false;
        TextArea.TextChanged += (_, _) => TextChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? TextChanged;

    public TextArea TextArea { get; }

    public TextDocument Document { get; }

    public TextEditorOptions Options { get; } = new();

    /// <summary>
    /// Held only; the stand-in draws no highlighting.
    /// </summary>
    public IHighlightingDefinition? SyntaxHighlighting { get; set; }

    public string Text
    {
        get => TextArea.Text;
        set => TextArea.Text = value;
    }

    /// <summary>
    /// Line numbers are 1-based. The scroll is queued until layout has run, because the text box
    /// knows its lines only after layout (for example right after the editor's tab was selected).
    /// A line outside the text is ignored.
    /// </summary>
    public void ScrollToLine(int line) =>
        Dispatcher.BeginInvoke(() =>
        {
            if (line >= 1 && line <= TextArea.LineCount)
                TextArea.ScrollToLine(line - 1);
        }, DispatcherPriority.Loaded);

    public void Select(int offset, int length) => TextArea.Select(offset, length);
}

/// <summary>
/// Held only; the stand-in's behaviour does not depend on these settings.
/// </summary>
public class TextEditorOptions
{
    public bool EnableHyperlinks { get; set; } = true;
    public bool EnableEmailHyperlinks { get; set; } = true;
    public bool ConvertTabsToSpaces { get; set; }
    public int IndentationSize { get; set; } = 4;
}
