// Stand-in for AvalonEdit's TextArea (not the real control): a multi-line, monospaced WPF
// TextBox without wrapping.
using System.Windows.Controls;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit;

public class TextArea : TextBox
{
    public TextArea()
    {
        AcceptsReturn = true;
        AcceptsTab = true;
        TextWrapping = System.Windows.TextWrapping.NoWrap;
        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        FontFamily = new FontFamily("Consolas");
        // Keeps a selection made from code visible while focus is elsewhere, e.g. in the tree.
        IsInactiveSelectionHighlightEnabled = true;
        Caret = new Caret(this);
    }

    public Caret Caret { get; }
}

public class Caret
{
    private readonly TextBox _textBox;

    internal Caret(TextBox textBox) => _textBox = textBox;

    /// <summary>
    /// Character offset of the caret in the text.
    /// </summary>
    public int Offset
    {
        get => _textBox.CaretIndex;
        set => _textBox.CaretIndex = value;
    }
}
