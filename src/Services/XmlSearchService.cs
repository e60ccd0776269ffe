/*
 * Filters the node tree with a case-insensitive substring search over each node's name, value,
 * namespace and attributes. Hits are marked, their ancestors are expanded, and branches with no
 * hit are hidden. An empty or whitespace-only query resets every node to visible and unmatched,
 * and returns 0.
 */
using XmlViewer.Models;

namespace XmlViewer.Services;

public sealed class XmlSearchService
{
    public int ApplyFilter(XmlNodeViewModel root, string? query)
    {
        var trimmed = query?.Trim() ?? string.Empty;
        if (trimmed.Length == 0)
        {
            Clear(root);
            return 0;
        }

        var matches = 0;
        // The root is tested too, and every node's IsMatch is rewritten, so hits from an earlier
        // query are cleared.
        foreach (var node in root.DescendantsAndSelf())
        {
            var isMatch = Matches(node, trimmed);
            node.IsMatch = isMatch;
            if (isMatch)
            {
                matches++;
                node.ExpandAncestors();
            }
        }

        UpdateVisibility(root, hasActiveFilter: true);
        return matches;
    }

    public void Clear(XmlNodeViewModel root)
    {
        foreach (var node in root.DescendantsAndSelf())
        {
            node.IsMatch = false;
            node.IsVisible = true;
        }
    }

    private static bool Matches(XmlNodeViewModel node, string query)
        => Contains(node.Name, query)
            || Contains(node.Value, query)
            || Contains(node.Namespace, query)
            || node.Attributes.Any(a => Contains(a.Name, query) || Contains(a.Value, query));

    /// <summary>
    /// A null or empty field never matches.
    /// </summary>
    private static bool Contains(string? value, string query)
        => !string.IsNullOrEmpty(value) && value.Contains(query, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Works in post-order: children are settled first, so a parent stays visible whenever any
    /// descendant is visible. The Document node stays visible even with no hits.
    /// </summary>
    private static bool UpdateVisibility(XmlNodeViewModel node, bool hasActiveFilter)
    {
        var hasVisibleChild = false;

        foreach (var child in node.Children)
            hasVisibleChild |= UpdateVisibility(child, hasActiveFilter);

        var isVisible = !hasActiveFilter
            || node.IsMatch
            || hasVisibleChild
            || node.Kind == XmlNodeKind.Document;

        node.IsVisible = isVisible;
        return isVisible;
    }
}
