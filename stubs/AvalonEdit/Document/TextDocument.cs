// Stand-in for AvalonEdit's TextDocument (not the real class): lines are computed on demand
// from the editor's current text.
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.Document;

public class TextDocument
{
    private readonly TextBox _textBox;

    internal TextDocument(TextBox textBox) => _textBox = textBox;

    /// <summary>
    /// Empty text still counts as one line, as does the text after a final line break.
    /// </summary>
    public int LineCount => GetLines().Count;

    /// <summary>
    /// Takes a 1-based line number from 1 to LineCount.
    /// </summary>
    public DocumentLine GetLineByNumber(int number)
    {
        var lines = GetLines();
        if (number < 1 || number > lines.Count)
            throw new ArgumentOutOfRangeException(nameof(number));
        return lines[number - 1];
    }

    /// <summary>
    /// Splits on "\n" and "\r\n"; the line break is not part of a line's length.
    /// </summary>
    private List<DocumentLine> GetLines()
    {
        var text = _textBox.Text;
        var lines = new List<DocumentLine>();
        var start = 0;
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] != '\n')
                continue;

            var end = i > start && text[i - 1] == '\r' ? i - 1 : i;
            lines.Add(new DocumentLine(start, end - start));
            start = i + 1;
        }

        lines.Add(new DocumentLine(start, text.Length - start));
        return lines;
    }
}

/// <summary>
/// Offset is the line's first character in the text; Length excludes the line break.
/// </summary>
public sealed record DocumentLine(int Offset, int Length);
