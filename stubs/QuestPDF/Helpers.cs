// Stand-in for the QuestPDF package, which no registry here serves: only the members that
// XML Viewer calls. See README.md.
namespace QuestPDF.Helpers;

/// <summary>
/// Page size in points (1/72 inch).
/// </summary>
public sealed class PageSize
{
    internal PageSize(float width, float height)
    {
        Width = width;
        Height = height;
    }

    internal float Width { get; }
    internal float Height { get; }
}

public static class PageSizes
{
    /// <summary>
    /// 210 × 297 mm.
    /// </summary>
    public static PageSize A4 { get; } = new(595.28f, 841.89f);
}

/// <summary>
/// Colours of the Material Design palette as "#RRGGBB".
/// </summary>
public static class Colors
{
    public const string White = "#FFFFFF";

    public static class Grey
    {
        public const string Darken4 = "#212121";
        public const string Darken2 = "#616161";
        public const string Darken1 = "#757575";
        public const string Medium = "#9E9E9E";
        public const string Lighten1 = "#BDBDBD";
        public const string Lighten3 = "#EEEEEE";
    }

    public static class Teal
    {
        public const string Darken3 = "#00695C";
        public const string Darken2 = "#00796B";
        public const string Lighten4 = "#B2DFDB";
    }
}
