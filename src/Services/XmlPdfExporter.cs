/*
 * Renders an XML tree as an A4 PDF table. Export flattens the request's root into preview rows,
 * then QuestPDF lays out pages that each have a centred title header and a page-number footer,
 * with a two-column name/value table between them, and writes the result to the given path. The
 * static cell helpers return styled containers that the table composer chains text onto, so each
 * kind of cell is styled in one place.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using XmlViewer.Models;

namespace XmlViewer.Services;

public sealed class XmlPdfExporter {
    private readonly XmlPreviewTableBuilder _previewBuilder = new();

    /// <summary>
    /// Throws before any layout when the request is null or the path is null, empty or whitespace;
    /// nothing is written until the final GeneratePdf call.
    /// </summary>
    public void Export(XmlPdfExportRequest request, string outputPath) {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrWhiteSpace(outputPath);

        // A blank or whitespace source name falls back to a generic label, so the title never ends
        // with an empty name.
        var sourceName = string.IsNullOrWhiteSpace(request.SourceName) ? "plik XML" : request.SourceName;
        var title = $"Dane z pliku XML: {sourceName}";
        var generatedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        // Rows come from the same builder class that fills the on-screen preview, so the PDF lists
        // the same rows as the preview.
        var rows = _previewBuilder.Build(request.Root);

        Document.Create(container => {
            container.Page(page => {
                page.Size(PageSizes.A4);
                page.Margin(1.4f, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontColor(Colors.Grey.Darken4).FontFamily("Segoe UI", "Arial"));

                // QuestPDF repeats the header and footer on every page, while the content table
                // flows across pages.
                page.Header().Element(header => ComposeHeader(header, title, generatedAt));
                page.Content().PaddingTop(12).Element(content => ComposeTable(content, rows));
                page.Footer().Element(ComposeFooter);
            });
        }).GeneratePdf(outputPath);
    }

    private static void ComposeHeader(IContainer container, string title, string generatedAt) {
        container.Column(column => {
            column.Item().AlignCenter().Text(title).SemiBold().FontSize(16).FontColor(Colors.Grey.Darken4);
            column.Item().PaddingTop(6).AlignCenter().Text($"Wydruk: {generatedAt}").FontSize(9).FontColor(Colors.Grey.Medium);
            column.Item().PaddingTop(10).LineHorizontal(1.5f).LineColor(Colors.Grey.Darken1);
        });
    }

    private static void ComposeTable(IContainer container, IReadOnlyList<XmlPreviewRow> rows) {
        container.Border(1.5f).BorderColor(Colors.Grey.Darken2).Table(table => {
            table.ColumnsDefinition(columns => {
                // The widths split 2.4 parts, so the name column takes 1.05/2.4 (about 44%) and
                // the value column takes 1.35/2.4 (about 56%).
                columns.RelativeColumn(1.05f);
                columns.RelativeColumn(1.35f);
            });

            // Header cells repeat at the top of each page the table spans.
            table.Header(header => {
                header.Cell().Element(HeaderNameCell).Text("NAZWA");
                header.Cell().Element(HeaderValueCell).Text("WARTOŚĆ");
            });

            foreach (var row in rows) {
                // A section row is one heading cell spanning both columns. Without the continue,
                // it would also get an extra name/value row.
                if (row.IsSection) {
                    table.Cell()
                        .ColumnSpan(2)
                        .Element(c => SectionCell(c, row.Depth))
                        .Text(row.Name)
                        .SemiBold()
                        .FontSize(11)
                        .FontColor(Colors.Teal.Darken3);
                    continue;
                }

                // Shading follows the row's own IsAltRow flag, not its loop position, and both
                // cells of a row share it.
                var bg = row.IsAltRow ? Colors.Grey.Lighten3 : Colors.White;
                table.Cell().Element(c => BodyNameCell(c, bg, row.Depth)).Text(row.Name).SemiBold().FontSize(10);
                table.Cell().Element(c => BodyValueCell(c, bg)).Text(row.Value).FontSize(10);
            }
        });
    }

    private static void ComposeFooter(IContainer container) {
        container.AlignCenter().DefaultTextStyle(x => x.FontSize(8).FontColor(Colors.Grey.Medium)).Text(text => {
            text.Span("Strona ");
            text.CurrentPageNumber();
            text.Span(" / ");
            text.TotalPages();
        });
    }

    /// <summary>
    /// Only the name cells carry a right border, which draws the single divider between the two
    /// columns.
    /// </summary>
    private static IContainer HeaderNameCell(IContainer container) =>
        container
            .Background(Colors.Teal.Darken2)
            .BorderBottom(1.5f)
            .BorderRight(1)
            .BorderColor(Colors.Teal.Darken3)
            .PaddingVertical(8)
            .PaddingHorizontal(10)
            .DefaultTextStyle(x => x.SemiBold().FontSize(11).FontColor(Colors.White));

    private static IContainer HeaderValueCell(IContainer container) =>
        container
            .Background(Colors.Teal.Darken2)
            .BorderBottom(1.5f)
            .BorderColor(Colors.Teal.Darken3)
            .PaddingVertical(8)
            .PaddingHorizontal(10)
            .DefaultTextStyle(x => x.SemiBold().FontSize(11).FontColor(Colors.White));

    /// <summary>
    /// The indent is 10 points plus 12 per depth level: depth 0 gives 10 and depth 3 gives 46.
    /// </summary>
    private static IContainer SectionCell(IContainer container, int depth) =>
        container
            .Background(Colors.Teal.Lighten4)
            .BorderBottom(1)
            .BorderColor(Colors.Grey.Darken1)
            .PaddingVertical(7)
            .PaddingRight(10)
            .PaddingLeft(10 + depth * 12);

    /// <summary>
    /// Uses the same 10 + depth * 12 left padding as SectionCell, so names line up under their
    /// section heading.
    /// </summary>
    private static IContainer BodyNameCell(IContainer container, string background, int depth) =>
        container
            .Background(background)
            .BorderBottom(1)
            .BorderRight(1)
            .BorderColor(Colors.Grey.Lighten1)
            .PaddingVertical(6)
            .PaddingRight(10)
            .PaddingLeft(10 + depth * 12);

    private static IContainer BodyValueCell(IContainer container, string background) =>
        container
            .Background(background)
            .BorderBottom(1)
            .BorderColor(Colors.Grey.Lighten1)
            .PaddingVertical(6)
            .PaddingHorizontal(10);
}
