// Stand-in for the QuestPDF package, which no registry here serves. It hands the layout built
// through QuestPDF.Fluent to MigraDocCore, which breaks it into pages and writes the PDF through
// PdfSharpCore. See README.md.
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Utils;
using QuestPDF.Infrastructure;
using MigraDocument = MigraDocCore.DocumentObjectModel.Document;
using Unit = MigraDocCore.DocumentObjectModel.Unit;

namespace QuestPDF.Fluent;

internal sealed class Box : ITableCellContainer
{
    public float PaddingTop { get; set; }
    public float PaddingBottom { get; set; }
    public float PaddingLeft { get; set; }
    public float PaddingRight { get; set; }
    public string? Background { get; set; }
    public float BorderTop { get; set; }
    public float BorderBottom { get; set; }
    public float BorderLeft { get; set; }
    public float BorderRight { get; set; }
    public string BorderColor { get; set; } = "#000000";
    public bool Centered { get; set; }
    public int ColumnSpan { get; set; } = 1;
    public TextStyle TextStyle { get; set; } = TextStyle.Default;
    public object? Content { get; set; }
}

internal static class PdfRenderer
{
    /// <summary>
    /// Used when none of the families a style names is installed (DejaVu Sans on Debian).
    /// </summary>
    private const string FallbackFamily = "DejaVu Sans";
    private const float DefaultFontSize = 12;
    private const string DefaultColor = "#000000";

    private static readonly FontResolver InstalledFonts = new() { NullIfFontNotFound = true };

    public static void Render(IReadOnlyList<PageDescriptor> pages, string filePath)
    {
        var document = new MigraDocument();
        var backgrounds = new Dictionary<Section, string>();
        foreach (var page in pages)
            backgrounds[AddSection(document, page)] = page.Background;

        var renderer = new PdfDocumentRenderer(unicode: true) { Document = document };
        renderer.RenderDocument();

        // The page colour goes under what the renderer drew.
        for (var i = 0; i < renderer.PdfDocument.PageCount; i++)
        {
            var section = renderer.DocumentRenderer.GetDocumentObjectsFromPage(i + 1).FirstOrDefault()?.Section;
            if (section is null)
                continue;

            var pdfPage = renderer.PdfDocument.Pages[i];
            using var graphics = XGraphics.FromPdfPage(pdfPage, XGraphicsPdfPageOptions.Prepend);
            var color = ParseColor(backgrounds[section]);
            graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb((int)color.Argb)), 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
        }

        renderer.PdfDocument.Save(filePath);
    }

    private static Section AddSection(MigraDocument document, PageDescriptor page)
    {
        var section = document.AddSection();
        var setup = section.PageSetup;
        var margin = page.MarginPoints;
        setup.PageWidth = Unit.FromPoint(page.PageSize.Width);
        setup.PageHeight = Unit.FromPoint(page.PageSize.Height);
        setup.LeftMargin = setup.RightMargin = setup.TopMargin = setup.BottomMargin = Unit.FromPoint(margin);
        setup.HeaderDistance = setup.FooterDistance = Unit.FromPoint(margin);
        var width = page.PageSize.Width - 2 * margin;

        // The body starts below the header and ends above the footer, so both take their laid-out
        // height off the page. The content's own top and bottom padding repeats on every page too.
        var headerHeight = Measure(page.HeaderBox, setup, page.TextStyle, width);
        var footerHeight = Measure(page.FooterBox, setup, page.TextStyle, width);
        setup.TopMargin = Unit.FromPoint(margin + headerHeight + page.ContentBox.PaddingTop);
        setup.BottomMargin = Unit.FromPoint(margin + footerHeight + page.ContentBox.PaddingBottom);

        AddBox(page.HeaderBox, section.Headers.Primary.Elements, page.TextStyle, width, decorate: true);
        AddBox(page.FooterBox, section.Footers.Primary.Elements, page.TextStyle, width, decorate: true);
        AddBox(page.ContentBox, section.Elements, page.TextStyle, width, decorate: true);
        return section;
    }

    /// <summary>
    /// Lays the box out alone at the top of a page of the same setup and returns its height in
    /// points.
    /// </summary>
    private static double Measure(Box box, PageSetup setup, TextStyle style, double width)
    {
        var probe = new MigraDocument();
        var section = probe.AddSection();
        section.PageSetup = setup.Clone();
        AddBox(box, section.Elements, style, width, decorate: true);

        var renderer = new DocumentRenderer(probe);
        renderer.PrepareDocument();
        var areas = renderer.GetRenderInfoFromPage(1).Select(info => info.LayoutInfo.ContentArea).ToList();
        return areas.Count == 0 ? 0 : areas.Max(area => area.Y.Point + area.Height.Point) - setup.TopMargin.Point;
    }

    /// <summary>
    /// With decorate false the caller has put the background and borders on a table cell already.
    /// </summary>
    private static void AddBox(Box box, DocumentElements target, TextStyle inherited, double width, bool decorate)
    {
        var style = box.TextStyle.Inherit(inherited);
        switch (box.Content)
        {
            case TextDescriptor text:
                var paragraph = target.AddParagraph();
                FormatParagraph(paragraph.Format, box, style, decorate);
                foreach (var span in text.Spans)
                    AddSpan(paragraph, span, style);
                break;

            // Only the column box's text style passes down to its items. Its own padding,
            // background, borders and centring are not drawn, unlike QuestPDF, which applies them
            // around the stacked items.
            case ColumnDescriptor column:
                foreach (var item in column.Items)
                    AddBox(item, target, style, width, decorate: true);
                break;

            case LineDescriptor line:
                var rule = target.AddParagraph();
                FormatParagraph(rule.Format, box, style, decorate);
                // The line is an empty paragraph whose bottom border is the rule. It therefore
                // takes the height of a 1-point text line plus its thickness and padding, where a
                // QuestPDF line takes only its thickness.
                rule.Format.Font.Size = Unit.FromPoint(1);
                rule.Format.Borders.Bottom.Width = Unit.FromPoint(line.Thickness);
                rule.Format.Borders.Bottom.Color = ParseColor(line.Color);
                break;

            // The table box's background is not drawn, and only its outer border edges are used.
            // Its top and bottom padding count only for the page content, through the margins.
            // Inside a column item they have no effect, unlike QuestPDF.
            case TableDescriptor table:
                // The table box's vertical padding is left to the caller (the page content's goes
                // into the margins).
                AddTable(target.AddTable(), box, table, style, width - box.PaddingLeft - box.PaddingRight);
                break;
        }
    }

    private static void FormatParagraph(ParagraphFormat format, Box box, TextStyle style, bool decorate)
    {
        format.Alignment = box.Centered ? ParagraphAlignment.Center : ParagraphAlignment.Left;
        format.LeftIndent = Unit.FromPoint(box.PaddingLeft);
        format.RightIndent = Unit.FromPoint(box.PaddingRight);
        format.SpaceBefore = Unit.FromPoint(box.PaddingTop);
        format.SpaceAfter = Unit.FromPoint(box.PaddingBottom);
        SetFont(format.Font, style);
        if (decorate)
            Decorate(box, format.Borders, format.Shading);
    }

    private static void AddSpan(Paragraph paragraph, TextSpanDescriptor span, TextStyle style)
    {
        var formatted = paragraph.AddFormattedText();
        SetFont(formatted.Font, span.Style.Inherit(style));
        switch (span.Kind)
        {
            case SpanKind.PageNumber:
                formatted.AddPageField();
                break;
            case SpanKind.TotalPages:
                formatted.AddNumPagesField();
                break;
            default:
                var lines = (span.Text ?? string.Empty).ReplaceLineEndings("\n").Split('\n');
                for (var i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                        formatted.AddLineBreak();
                    formatted.AddText(lines[i]);
                }
                break;
        }
    }

    private static void AddTable(Table table, Box box, TableDescriptor descriptor, TextStyle style, double width)
    {
        table.Rows.LeftIndent = Unit.FromPoint(box.PaddingLeft);
        table.TopPadding = table.BottomPadding = table.LeftPadding = table.RightPadding = Unit.Zero;
        var total = descriptor.Columns.Sum();
        var widths = descriptor.Columns.Select(size => width * size / total).ToList();
        foreach (var columnWidth in widths)
            table.AddColumn(Unit.FromPoint(columnWidth));

        AddRows(table, descriptor.HeaderCells.Cells, widths, style, heading: true);
        AddRows(table, descriptor.BodyCells.Cells, widths, style, heading: false);

        // The box's own border closes the table's outer edges.
        var last = widths.Count - 1;
        for (var r = 0; r < table.Rows.Count; r++)
        {
            var row = table.Rows[r];
            SetBorder(row.Cells[0].Borders, borders => borders.Left, box.BorderLeft, box.BorderColor);
            for (var c = 0; c <= last; c++)
            {
                if (c + row.Cells[c].MergeRight == last)
                    SetBorder(row.Cells[c].Borders, borders => borders.Right, box.BorderRight, box.BorderColor);
                if (r == 0)
                    SetBorder(row.Cells[c].Borders, borders => borders.Top, box.BorderTop, box.BorderColor);
                if (r == table.Rows.Count - 1)
                    SetBorder(row.Cells[c].Borders, borders => borders.Bottom, box.BorderBottom, box.BorderColor);
            }
        }
    }

    private static void AddRows(Table table, List<Box> cells, List<double> widths, TextStyle style, bool heading)
    {
        Row? row = null;
        var column = 0;
        foreach (var cell in cells)
        {
            var span = Math.Clamp(cell.ColumnSpan, 1, widths.Count);
            if (row is null || column + span > widths.Count)
            {
                row = table.AddRow();
                row.HeadingFormat = heading;
                column = 0;
            }

            var target = row.Cells[column];
            target.MergeRight = span - 1;
            Decorate(cell, target.Borders, target.Shading);
            AddBox(cell, target.Elements, style, widths.Skip(column).Take(span).Sum(), decorate: false);
            column += span;
        }
    }

    private static void Decorate(Box box, Borders borders, Shading shading)
    {
        if (box.Background is not null)
            shading.Color = ParseColor(box.Background);
        SetBorder(borders, b => b.Top, box.BorderTop, box.BorderColor);
        SetBorder(borders, b => b.Bottom, box.BorderBottom, box.BorderColor);
        SetBorder(borders, b => b.Left, box.BorderLeft, box.BorderColor);
        SetBorder(borders, b => b.Right, box.BorderRight, box.BorderColor);
    }

    /// <summary>
    /// A side is only touched when it has a width, so borders set earlier stay.
    /// </summary>
    private static void SetBorder(Borders borders, Func<Borders, Border> side, float width, string color)
    {
        if (width <= 0)
            return;

        var border = side(borders);
        border.Width = Unit.FromPoint(width);
        border.Color = ParseColor(color);
    }

    private static void SetFont(Font font, TextStyle style)
    {
        font.Name = ResolveFamily(style.Families);
        font.Size = Unit.FromPoint(style.Size ?? DefaultFontSize);
        font.Color = ParseColor(style.Color ?? DefaultColor);
        font.Bold = style.Bold ?? false;
    }

    private static string ResolveFamily(string[]? families)
        => families?.FirstOrDefault(family => InstalledFonts.ResolveTypeface(family, false, false) is not null)
            ?? FallbackFamily;

    /// <summary>
    /// "#RRGGBB", fully opaque.
    /// </summary>
    private static Color ParseColor(string hex)
        => new(0xFF000000 | Convert.ToUInt32(hex.TrimStart('#'), 16));
}
