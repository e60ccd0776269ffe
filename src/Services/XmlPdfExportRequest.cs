/*
 * Bundles the inputs for one PDF export: the tree root, which becomes the table rows, and an
 * optional source name used in the title.
 */
using XmlViewer.Models;

namespace XmlViewer.Services;

public sealed class XmlPdfExportRequest {
    public required XmlNodeViewModel Root { get; init; }
    public required string FormattedXml { get; init; }
    public required int ElementCount { get; init; }
    public required int AttributeCount { get; init; }
    public string? SourceName { get; init; }
    public string? SearchQuery { get; init; }
}
