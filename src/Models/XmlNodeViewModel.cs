/*
 * Holds the tree model the viewer displays. Each node carries XML data that is fixed when the node
 * is created, plus observable flags for expansion, selection, search match and visibility.
 * Children sit in an observable collection and point back up through Parent. Search code uses
 * these links to walk a whole subtree with DescendantsAndSelf and to reveal a hit by expanding its
 * ancestors. XmlPreviewRow is a separate flat row type that points back to the node it came from.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace XmlViewer.Models;

public enum XmlNodeKind
{
    Element,
    Attribute,
    Text,
    Comment,
    CData,
    ProcessingInstruction,
    Document
}

public sealed class XmlAttributeInfo
{
    public required string Name { get; init; }
    public required string Value { get; init; }
    public string? Namespace { get; init; }
}

public sealed class XmlNodeViewModel : INotifyPropertyChanged
{
    private bool _isExpanded;
    private bool _isSelected;
    private bool _isMatch;
    /// <summary>
    /// Nodes start visible so an unfiltered tree shows everything; only a search pass clears this
    /// flag.
    /// </summary>
    private bool _isVisible = true;

    public required string Name { get; init; }
    public string? Value { get; init; }
    public required XmlNodeKind Kind { get; init; }
    public required string XPath { get; init; }
    public string? Namespace { get; init; }
    public IReadOnlyList<XmlAttributeInfo> Attributes { get; init; } = Array.Empty<XmlAttributeInfo>();
    public int? LineNumber { get; init; }
    /// <summary>
    /// Settable rather than init-only, because the parent link is assigned when a node is attached
    /// under another.
    /// </summary>
    public XmlNodeViewModel? Parent { get; set; }
    public ObservableCollection<XmlNodeViewModel> Children { get; } = new();

    /// <summary>
    /// Elements mention their attribute count when they have attributes. Values are shortened per
    /// kind, so a 100-character text node shows its first 80 characters plus an ellipsis.
    /// </summary>
    public string DisplayText
    {
        get
        {
            return Kind switch
            {
                XmlNodeKind.Element when Attributes.Count > 0 => $"<{Name}>  ({Attributes.Count} attr.)",
                XmlNodeKind.Element => $"<{Name}>",
                XmlNodeKind.Attribute => $"@{Name} = \"{Truncate(Value, 60)}\"",
                XmlNodeKind.Text => "\"" + Truncate(Value, 80) + "\"",
                XmlNodeKind.Comment => "<!-- " + Truncate(Value, 60) + " -->",
                XmlNodeKind.CData => "<![CDATA[" + Truncate(Value, 40) + "]]>",
                XmlNodeKind.ProcessingInstruction => $"<?{Name}?>",
                XmlNodeKind.Document => Name,
                _ => Name
            };
        }
    }

    public string KindLabel => Kind.ToString();

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetField(ref _isExpanded, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetField(ref _isSelected, value);
    }

    public bool IsMatch
    {
        get => _isMatch;
        set => SetField(ref _isMatch, value);
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => SetField(ref _isVisible, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Yields nodes lazily in pre-order, each node before its children, and reads Children while
    /// enumerating.
    /// </summary>
    public IEnumerable<XmlNodeViewModel> DescendantsAndSelf()
    {
        yield return this;

        foreach (var child in Children)
        foreach (var descendant in child.DescendantsAndSelf())
            yield return descendant;
    }

    /// <summary>
    /// Starts at Parent, so the node's own IsExpanded is left as it is.
    /// </summary>
    public void ExpandAncestors()
    {
        for (var current = Parent; current is not null; current = current.Parent)
            current.IsExpanded = true;
    }

    /// <summary>
    /// Line breaks become spaces before trimming, so a multi-line value fits on one line; null or
    /// empty input gives an empty string.
    /// </summary>
    private static string Truncate(string? value, int max)
    {
        if (string.IsNullOrEmpty(value)) return string.Empty;
        var text = value.ReplaceLineEndings(" ").Trim();
        return text.Length <= max ? text : text[..max] + "…";
    }

    /// <summary>
    /// Notifies under the calling property's name, and only when the value actually changes;
    /// setting the same value again raises nothing.
    /// </summary>
    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

// Flat representation of the XML file — one row per field, grouped under
// green section headers.
public sealed class XmlPreviewRow
{
    public required string Name { get; init; }
    public string Value { get; init; } = string.Empty;
    public bool IsSection { get; init; }
    public int Depth { get; init; }
    public bool IsAltRow { get; init; }
    public XmlNodeViewModel? SourceNode { get; init; }
}
