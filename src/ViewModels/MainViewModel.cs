/*
 * Holds the state a WPF window binds to while viewing one XML document. Loading from a file or
 * text replaces the single root in Roots, rebuilds the preview rows, picks an initial selection
 * and reruns the search, then sets the status line. Typing in SearchQuery restarts a 250 ms timer,
 * so filtering runs once the typing pauses; match navigation runs any pending search first.
 * SetField raises PropertyChanged only on a real change, and the selection setter also raises the
 * derived selection properties.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using XmlViewer.Models;
using XmlViewer.Services;

namespace XmlViewer.ViewModels;

public sealed class MainViewModel : INotifyPropertyChanged {
    private readonly XmlTreeBuilder _treeBuilder = new();
    private readonly XmlSearchService _searchService = new();
    private readonly XmlPreviewTableBuilder _previewBuilder = new();
    /// <summary>
    /// Its Tick handler stops the timer before searching, so each pause in typing triggers one
    /// search rather than a repeating one.
    /// </summary>
    private readonly DispatcherTimer _searchDebounce;
    private string? _filePath;
    private string _formattedXml = string.Empty;
    private string _statusText = "Otwórz plik XML lub wklej treść, aby rozpocząć.";
    private string _searchQuery = string.Empty;
    private string _rawXmlInput = string.Empty;
    private string _previewTitle = "Dane z pliku XML";
    private XmlNodeViewModel? _selectedNode;
    private int _elementCount;
    private int _attributeCount;
    private int _matchCount;
    private bool _hasDocument;

    public ObservableCollection<XmlNodeViewModel> Roots { get; } = new();
    public ObservableCollection<XmlPreviewRow> PreviewRows { get; } = new();

    public MainViewModel() {
        _searchDebounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        _searchDebounce.Tick += (_, _) => {
            _searchDebounce.Stop();
            ApplySearch();
        };
    }

    public string? FilePath {
        get => _filePath;
        private set => SetField(ref _filePath, value);
    }

    public string FormattedXml {
        get => _formattedXml;
        private set => SetField(ref _formattedXml, value);
    }

    public string StatusText {
        get => _statusText;
        set => SetField(ref _statusText, value);
    }

    public string PreviewTitle {
        get => _previewTitle;
        private set => SetField(ref _previewTitle, value);
    }

    public string SearchQuery {
        get => _searchQuery;
        set {
            if (SetField(ref _searchQuery, value)) {
                // Stop then Start resets the countdown: typing "abc" within 250 ms runs one search
                // for "abc" instead of three.
                _searchDebounce.Stop();
                _searchDebounce.Start();
            }
        }
    }

    public string RawXmlInput {
        get => _rawXmlInput;
        set => SetField(ref _rawXmlInput, value);
    }

    public XmlNodeViewModel? SelectedNode {
        get => _selectedNode;
        set {
            if (!SetField(ref _selectedNode, value)) {
                return;
            }

            OnPropertyChanged(nameof(HasSelection));
            OnPropertyChanged(nameof(SelectedNodeName));
            OnPropertyChanged(nameof(SelectedNodeValue));
            OnPropertyChanged(nameof(SelectedNodeXPath));
            OnPropertyChanged(nameof(SelectedNodeNamespace));
            OnPropertyChanged(nameof(SelectedNodeKind));
            OnPropertyChanged(nameof(SelectedNodeLine));
            OnPropertyChanged(nameof(SelectedAttributes));
            OnPropertyChanged(nameof(SelectedLineNumber));
        }
    }

    public int? SelectedLineNumber => SelectedNode?.LineNumber;

    public bool HasDocument {
        get => _hasDocument;
        private set => SetField(ref _hasDocument, value);
    }

    public bool HasSelection => SelectedNode is not null;

    public string SelectedNodeName => SelectedNode?.Name ?? "—";

    /// <summary>
    /// Blank or whitespace values show the dash, whereas Name and XPath show it only on null.
    /// </summary>
    public string SelectedNodeValue =>
        string.IsNullOrWhiteSpace(SelectedNode?.Value) ? "—" : SelectedNode!.Value!;

    public string SelectedNodeXPath => SelectedNode?.XPath ?? "—";

    public string SelectedNodeNamespace =>
        string.IsNullOrWhiteSpace(SelectedNode?.Namespace) ? "—" : SelectedNode!.Namespace!;

    public string SelectedNodeKind => SelectedNode?.KindLabel ?? "—";

    public string SelectedNodeLine =>
        SelectedNode?.LineNumber is { } line ? $"linia {line}" : "—";

    public IReadOnlyList<XmlAttributeInfo> SelectedAttributes =>
        SelectedNode?.Attributes ?? Array.Empty<XmlAttributeInfo>();

    public int ElementCount {
        get => _elementCount;
        private set => SetField(ref _elementCount, value);
    }

    public int AttributeCount {
        get => _attributeCount;
        private set => SetField(ref _attributeCount, value);
    }

    public int MatchCount {
        get => _matchCount;
        private set => SetField(ref _matchCount, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// If BuildFromFile throws, nothing below runs and the previous document stays shown.
    /// StatusText is set last, which overwrites any match-count message ApplySearch wrote during
    /// ApplyResult.
    /// </summary>
    public void LoadFromFile(string path) {
        var result = _treeBuilder.BuildFromFile(path);
        ApplyResult(result, path);
        RawXmlInput = result.FormattedXml;
        StatusText = $"Załadowano: {Path.GetFileName(path)} · elementy: {ElementCount}, atrybuty: {AttributeCount}";
    }

    /// <summary>
    /// A supplied sourceLabel replaces the whole status message, counts included.
    /// </summary>
    public void LoadFromText(string xml, string? sourceLabel = null) {
        var result = _treeBuilder.BuildFromText(xml);
        ApplyResult(result, null);
        RawXmlInput = result.FormattedXml;
        StatusText = sourceLabel ?? $"Załadowano XML z tekstu · elementy: {ElementCount}, atrybuty: {AttributeCount}";
    }

    public void ApplySearch() {
        // Stopping the timer drops a pending debounced run when search is applied directly.
        _searchDebounce.Stop();
        if (Roots.Count == 0) {
            MatchCount = 0;
            return;
        }

        // Only Roots[0] is filtered, and ApplyResult keeps exactly one root. A blank query is
        // still passed to the filter but leaves StatusText unchanged.
        MatchCount = _searchService.ApplyFilter(Roots[0], SearchQuery);
        if (!string.IsNullOrWhiteSpace(SearchQuery)) {
            StatusText = $"Znaleziono dopasowań: {MatchCount}";
        }
    }

    public void ExpandAll() {
        if (Roots.Count == 0) {
            return;
        }

        foreach (var node in Roots[0].DescendantsAndSelf()) {
            node.IsExpanded = true;
        }
    }

    public void CollapseAll() {
        if (Roots.Count == 0) {
            return;
        }

        foreach (var node in Roots[0].DescendantsAndSelf()) {
            // Document-kind nodes stay expanded so that the top level remains visible.
            node.IsExpanded = node.Kind == XmlNodeKind.Document;
        }
    }

    public void SelectNextMatch(bool forward = true) {
        if (Roots.Count == 0 || string.IsNullOrWhiteSpace(SearchQuery)) {
            return;
        }

        // While the timer is running, the IsMatch flags still reflect the previous query, so the
        // search is applied before matches are collected.
        if (_searchDebounce.IsEnabled) {
            ApplySearch();
        }

        // Numbers each node by its DescendantsAndSelf position, so matches can be compared with
        // the selection by document order.
        var order = new Dictionary<XmlNodeViewModel, int>();
        var matches = new List<XmlNodeViewModel>();
        foreach (var node in Roots[0].DescendantsAndSelf()) {
            order[node] = order.Count;
            if (node.IsMatch) {
                matches.Add(node);
            }
        }

        if (matches.Count == 0) {
            StatusText = $"Brak dopasowań dla „{SearchQuery.Trim()}”.";
            return;
        }

        // With no selection, or one outside the current tree, current is -1. Forward then picks
        // the first match, and backward finds nothing below -1 and wraps to the last.
        var current = SelectedNode is not null && order.TryGetValue(SelectedNode, out var selectedOrder)
            ? selectedOrder
            : -1;

        XmlNodeViewModel target;
        if (forward) {
            // Wraps around: with matches at positions 3, 8 and 15 and the selection at 15, forward
            // finds nothing after 15 and returns the match at 3.
            target = matches.FirstOrDefault(m => order[m] > current) ?? matches[0];
        } else {
            target = matches.LastOrDefault(m => order[m] < current) ?? matches[^1];
        }

        target.ExpandAncestors();
        target.IsSelected = true;
        SelectedNode = target;
        // The count is 1-based, so the match at position 8 above shows as 2 of 3.
        StatusText = $"Dopasowanie {matches.IndexOf(target) + 1} z {matches.Count}";
    }

    /// <summary>
    /// Linear scan by SourceNode that returns null when the node has no preview row.
    /// </summary>
    public XmlPreviewRow? FindPreviewRow(XmlNodeViewModel node) =>
        PreviewRows.FirstOrDefault(r => r.SourceNode == node);

    /// <summary>
    /// Replaces the root before rebuilding the rows and setting the selection. ApplySearch runs
    /// last so the current query is applied to the new tree.
    /// </summary>
    private void ApplyResult(XmlLoadResult result, string? filePath) {
        Roots.Clear();
        Roots.Add(result.Root);
        FilePath = filePath;
        FormattedXml = result.FormattedXml;
        ElementCount = result.ElementCount;
        AttributeCount = result.AttributeCount;
        HasDocument = true;
        PreviewTitle = string.IsNullOrWhiteSpace(filePath)
            ? "Dane z elektronicznego dokumentu (pliku XML)"
            : "Dane z pliku XML: " + Path.GetFileName(filePath);
        RebuildPreviewRows(result.Root);
        // Selects the root's first child, or the root itself when it has no children.
        SelectedNode = result.Root.Children.FirstOrDefault() ?? result.Root;
        ApplySearch();
    }

    private void RebuildPreviewRows(XmlNodeViewModel root) {
        PreviewRows.Clear();
        foreach (var row in _previewBuilder.Build(root)) {
            PreviewRows.Add(row);
        }
    }

    /// <summary>
    /// Returns whether the value changed, which SearchQuery and SelectedNode use to skip restarting
    /// the timer or raising the derived properties again. The property name comes from the calling
    /// member.
    /// </summary>
    private bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null) {
        if (EqualityComparer<T>.Default.Equals(field, value)) {
            return false;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        return true;
    }

    /// <summary>
    /// Raises change notifications for computed properties that have no backing field, such as the
    /// SelectedNode values.
    /// </summary>
    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
