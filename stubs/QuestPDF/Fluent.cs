// Stand-in for the QuestPDF package, which no registry here serves: only the members that
// XML Viewer calls. See README.md.
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class Document
{
    private readonly List<PageDescriptor> _pages = new();

    private Document()
    {
    }

    public static Document Create(Action<IDocumentContainer> handler)
    {
        var document = new Document();
        handler(new DocumentContainer(document._pages));
        return document;
    }

    public void GeneratePdf(string filePath)
    {
        if (Settings.License is null)
            throw new InvalidOperationException("QuestPDF.Settings.License must be set before a document is generated.");

        PdfRenderer.Render(_pages, filePath);
    }

    private sealed class DocumentContainer(List<PageDescriptor> pages) : IDocumentContainer
    {
        public void Page(Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            pages.Add(page);
        }
    }
}

/// <summary>
/// One page layout; the content flows over as many pages as it needs, each with the header and
/// the footer.
/// </summary>
public sealed class PageDescriptor
{
    internal PageSize PageSize { get; private set; } = PageSizes.A4;
    internal float MarginPoints { get; private set; }
    internal string Background { get; private set; } = Colors.White;
    internal TextStyle TextStyle { get; private set; } = TextStyle.Default;
    internal Box HeaderBox { get; } = new();
    internal Box ContentBox { get; } = new();
    internal Box FooterBox { get; } = new();

    public void Size(PageSize pageSize) => PageSize = pageSize;

    /// <summary>
    /// Centimetre is the only unit the stand-in knows.
    /// </summary>
    public void Margin(float value, Unit unit) => MarginPoints = value * 72f / 2.54f;

    public void PageColor(string color) => Background = color;

    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => TextStyle = handler(TextStyle);

    public IContainer Header() => HeaderBox;

    public IContainer Content() => ContentBox;

    public IContainer Footer() => FooterBox;
}

public sealed class ColumnDescriptor
{
    internal List<Box> Items { get; } = new();

    public IContainer Item()
    {
        var item = new Box();
        Items.Add(item);
        return item;
    }
}

public sealed class TableDescriptor
{
    internal List<float> Columns { get; } = new();
    internal TableCellDescriptor HeaderCells { get; } = new();
    internal TableCellDescriptor BodyCells { get; } = new();

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
        => handler(new TableColumnsDefinitionDescriptor(Columns));

    /// <summary>
    /// Header rows are repeated at the top of every page the table spans.
    /// </summary>
    public void Header(Action<TableCellDescriptor> handler) => handler(HeaderCells);

    public ITableCellContainer Cell() => BodyCells.Cell();
}

public sealed class TableColumnsDefinitionDescriptor
{
    private readonly List<float> _columns;

    internal TableColumnsDefinitionDescriptor(List<float> columns) => _columns = columns;

    public void RelativeColumn(float size = 1) => _columns.Add(size);
}

/// <summary>
/// Cells fill the rows from left to right; a cell that does not fit starts a new row.
/// </summary>
public sealed class TableCellDescriptor
{
    internal List<Box> Cells { get; } = new();

    public ITableCellContainer Cell()
    {
        var cell = new Box();
        Cells.Add(cell);
        return cell;
    }
}

public sealed class TextDescriptor
{
    internal List<TextSpanDescriptor> Spans { get; } = new();

    public TextSpanDescriptor Span(string text) => Add(new TextSpanDescriptor(text, SpanKind.Text));

    /// <summary>
    /// CurrentPageNumber and TotalPages return nothing in this stub, unlike QuestPDF, where they
    /// return a descriptor for formatting the number.
    /// </summary>
    public void CurrentPageNumber() => Add(new TextSpanDescriptor(null, SpanKind.PageNumber));

    public void TotalPages() => Add(new TextSpanDescriptor(null, SpanKind.TotalPages));

    private TextSpanDescriptor Add(TextSpanDescriptor span)
    {
        Spans.Add(span);
        return span;
    }
}

internal enum SpanKind
{
    Text,
    PageNumber,
    TotalPages
}

public sealed class TextSpanDescriptor
{
    internal TextSpanDescriptor(string? text, SpanKind kind)
    {
        Text = text;
        Kind = kind;
    }

    internal string? Text { get; }
    internal SpanKind Kind { get; }
    internal TextStyle Style { get; private set; } = TextStyle.Default;

    public TextSpanDescriptor SemiBold() => Set(Style.SemiBold());

    public TextSpanDescriptor FontSize(float value) => Set(Style.FontSize(value));

    public TextSpanDescriptor FontColor(string color) => Set(Style.FontColor(color));

    private TextSpanDescriptor Set(TextStyle style)
    {
        Style = style;
        return this;
    }
}

public sealed class LineDescriptor
{
    internal LineDescriptor(float thickness) => Thickness = thickness;

    internal float Thickness { get; }
    internal string Color { get; private set; } = "#000000";

    public void LineColor(string color) => Color = color;
}

public static class TextStyleExtensions
{
    public static TextStyle FontSize(this TextStyle style, float value) => style.With(size: value);

    public static TextStyle FontColor(this TextStyle style, string color) => style.With(color: color);

    /// <summary>
    /// The first of the families that is installed is used.
    /// </summary>
    public static TextStyle FontFamily(this TextStyle style, params string[] families) => style.With(families: families);

    /// <summary>
    /// Drawn bold: the PDF engine has no semi-bold weight.
    /// </summary>
    public static TextStyle SemiBold(this TextStyle style) => style.With(bold: true);
}

/// <summary>
/// The decorations of one chain (padding, background, borders, alignment, text style) all land on
/// the same box, and its content is set by Text, Column, Table or LineHorizontal.
/// </summary>
public static class ContainerExtensions
{
    public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);

    public static IContainer Element(this IContainer container, Func<IContainer, IContainer> handler) => handler(container);

    public static ITableCellContainer ColumnSpan(this ITableCellContainer container, int columns)
    {
        ((Box)container).ColumnSpan = columns;
        return container;
    }

    public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
    {
        var column = new ColumnDescriptor();
        handler(column);
        ((Box)container).Content = column;
    }

    public static void Table(this IContainer container, Action<TableDescriptor> handler)
    {
        var table = new TableDescriptor();
        handler(table);
        ((Box)container).Content = table;
    }

    /// <summary>
    /// A second Text, Column, Table or LineHorizontal on the same box silently replaces the earlier
    /// content here, whereas QuestPDF throws because a container holds only one child.
    /// </summary>
    public static TextSpanDescriptor Text(this IContainer container, string text)
    {
        var descriptor = new TextDescriptor();
        ((Box)container).Content = descriptor;
        return descriptor.Span(text);
    }

    public static void Text(this IContainer container, Action<TextDescriptor> handler)
    {
        var descriptor = new TextDescriptor();
        handler(descriptor);
        ((Box)container).Content = descriptor;
    }

    public static LineDescriptor LineHorizontal(this IContainer container, float thickness)
    {
        var line = new LineDescriptor(thickness);
        ((Box)container).Content = line;
        return line;
    }

    public static IContainer AlignCenter(this IContainer container) => Set(container, box => box.Centered = true);

    public static IContainer PaddingTop(this IContainer container, float value) => Set(container, box => box.PaddingTop = value);

    public static IContainer PaddingLeft(this IContainer container, float value) => Set(container, box => box.PaddingLeft = value);

    public static IContainer PaddingRight(this IContainer container, float value) => Set(container, box => box.PaddingRight = value);

    public static IContainer PaddingVertical(this IContainer container, float value)
        => Set(container, box => box.PaddingTop = box.PaddingBottom = value);

    public static IContainer PaddingHorizontal(this IContainer container, float value)
        => Set(container, box => box.PaddingLeft = box.PaddingRight = value);

    public static IContainer Background(this IContainer container, string color) => Set(container, box => box.Background = color);

    public static IContainer Border(this IContainer container, float value)
        => Set(container, box => box.BorderTop = box.BorderBottom = box.BorderLeft = box.BorderRight = value);

    public static IContainer BorderBottom(this IContainer container, float value) => Set(container, box => box.BorderBottom = value);

    public static IContainer BorderRight(this IContainer container, float value) => Set(container, box => box.BorderRight = value);

    public static IContainer BorderColor(this IContainer container, string color) => Set(container, box => box.BorderColor = color);

    public static IContainer DefaultTextStyle(this IContainer container, Func<TextStyle, TextStyle> handler)
        => Set(container, box => box.TextStyle = handler(box.TextStyle));

    /// <summary>
    /// Every decoration writes a property of the one box. So call order makes no difference here,
    /// and a repeated call such as two PaddingTop replaces the value instead of adding to it. In
    /// QuestPDF each call nests a new element, so order changes what is drawn and paddings add up.
    /// </summary>
    private static IContainer Set(IContainer container, Action<Box> change)
    {
        change((Box)container);
        return container;
    }
}
