/*
 * Flattens a node tree into preview rows with a depth-first walk that starts below the root. A
 * second pass then marks alternate rows for striping. An element with element, comment or
 * instruction children, or with attributes, becomes a section row followed by its fields one level
 * deeper. A leaf element becomes a single name/value field. Every row keeps a link to the node it
 * came from.
 */
using System.Text.RegularExpressions;
using XmlViewer.Models;

namespace XmlViewer.Services;

// Builds the "human-readable" preview of an XML file as a flat, zebra-striped
// table (field name / value columns with green section headers). Field names
// made of a single letter followed by digits (t1, w1, N1…) are shown with a
// space between letter and number; underscores become spaces.
public sealed class XmlPreviewTableBuilder
{
    public IReadOnlyList<XmlPreviewRow> Build(XmlNodeViewModel root)
    {
        var rows = new List<XmlPreviewRow>();
        foreach (var child in root.Children)
            AppendNode(child, 0, rows);

        // Rows are immutable, so each one is rebuilt to set IsAltRow from its final index. Rows 1,
        // 3, 5 and so on are alternates, and section rows are counted too.
        for (var i = 0; i < rows.Count; i++)
        {
            rows[i] = new XmlPreviewRow
            {
                Name = rows[i].Name,
                Value = rows[i].Value,
                IsSection = rows[i].IsSection,
                Depth = rows[i].Depth,
                IsAltRow = i % 2 == 1,
                SourceNode = rows[i].SourceNode
            };
        }

        return rows;
    }

    private static readonly Regex CompactFieldName = new(@"^([A-Za-z])(\d+)$", RegexOptions.Compiled);

    private static void AppendNode(XmlNodeViewModel node, int depth, List<XmlPreviewRow> rows)
    {
        switch (node.Kind)
        {
            // The Document node adds no row of its own and passes its depth unchanged to its
            // children.
            case XmlNodeKind.Document:
                foreach (var child in node.Children)
                    AppendNode(child, depth, rows);
                break;

            case XmlNodeKind.Element:
                AppendElement(node, depth, rows);
                break;

            case XmlNodeKind.Attribute:
                rows.Add(CreateField(FormatName(node.Name), node.Value ?? string.Empty, depth, node));
                break;

            // Whitespace-only text produces no row.
            case XmlNodeKind.Text or XmlNodeKind.CData:
                if (!string.IsNullOrWhiteSpace(node.Value))
                    rows.Add(CreateField("#text", node.Value, depth, node));
                break;

            case XmlNodeKind.Comment:
                rows.Add(CreateSection("Komentarz: " + Truncate(node.Value, 80), depth, node));
                break;

            case XmlNodeKind.ProcessingInstruction:
                rows.Add(CreateField("<?" + node.Name + "?>", node.Value ?? string.Empty, depth, node));
                break;
        }
    }

    private static void AppendElement(XmlNodeViewModel node, int depth, List<XmlPreviewRow> rows)
    {
        // Text and CData children are never listed here; a leaf element's text is shown through
        // its own Value instead.
        var structuralChildren = node.Children
            .Where(c => c.Kind == XmlNodeKind.Element
                || c.Kind == XmlNodeKind.Comment
                || c.Kind == XmlNodeKind.ProcessingInstruction)
            .ToList();
        // Attribute children are the per-attribute nodes that the tree builder adds ahead of the
        // content nodes.
        var attributes = node.Children.Where(c => c.Kind == XmlNodeKind.Attribute).ToList();

        // Attribute fields come first, then the structural children, all at depth + 1.
        if (structuralChildren.Count > 0)
        {
            rows.Add(CreateSection(FormatName(node.Name) + ":", depth, node));
            foreach (var attribute in attributes)
                rows.Add(CreateField(FormatName(attribute.Name), attribute.Value ?? string.Empty, depth + 1, attribute));

            foreach (var child in structuralChildren)
                AppendNode(child, depth + 1, rows);
            return;
        }

        // An element with attributes but no structural children still becomes a section. Its own
        // text appears as a "Wartość" field after the attribute fields.
        if (attributes.Count > 0)
        {
            rows.Add(CreateSection(FormatName(node.Name) + ":", depth, node));
            foreach (var attribute in attributes)
                rows.Add(CreateField(FormatName(attribute.Name), attribute.Value ?? string.Empty, depth + 1, attribute));

            if (!string.IsNullOrWhiteSpace(node.Value))
                rows.Add(CreateField("Wartość", node.Value, depth + 1, node));
            return;
        }

        // A plain leaf becomes one field at the element's own depth, so <t1>5</t1> gives the name
        // "t 1" and the value "5".
        rows.Add(CreateField(FormatName(node.Name), node.Value ?? string.Empty, depth, node));
    }

    private static XmlPreviewRow CreateSection(string name, int depth, XmlNodeViewModel source)
        => new() { Name = name, Value = string.Empty, IsSection = true, Depth = depth, SourceNode = source };

    private static XmlPreviewRow CreateField(string name, string value, int depth, XmlNodeViewModel source)
        => new() { Name = name, Value = value, IsSection = false, Depth = depth, SourceNode = source };

    /// <summary>
    /// The pattern needs exactly one letter and then digits, so "ab12" is not split; it falls
    /// through to the underscore replacement, and "due_date" becomes "due date".
    /// </summary>
    private static string FormatName(string name)
    {
        var match = CompactFieldName.Match(name);
        return match.Success
            ? match.Groups[1].Value + " " + match.Groups[2].Value
            : name.Replace('_', ' ');
    }

    /// <summary>
    /// Builds comment section titles: line breaks become spaces, and text longer than max is cut
    /// with an ellipsis.
    /// </summary>
    private static string Truncate(string? value, int max)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        var text = value.ReplaceLineEndings(" ").Trim();
        return text.Length <= max ? text : text[..max] + "…";
    }
}
