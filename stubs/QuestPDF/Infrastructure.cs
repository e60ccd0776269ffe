// Stand-in for the QuestPDF package, which no registry here serves: only the members that
// XML Viewer calls. See README.md.
namespace QuestPDF.Infrastructure;

public enum LicenseType
{
    Community
}

public enum Unit
{
    Centimetre
}

/// <summary>
/// A place in the layout. Its decorations and content are set through the extension methods in
/// QuestPDF.Fluent.
/// </summary>
public interface IContainer
{
}

public interface ITableCellContainer : IContainer
{
}

public interface IDocumentContainer
{
    void Page(Action<Fluent.PageDescriptor> handler);
}

/// <summary>
/// Immutable; every change gives a new style. Unset values are taken from the enclosing style.
/// </summary>
public sealed class TextStyle
{
    internal static TextStyle Default { get; } = new();

    internal float? Size { get; init; }
    internal string? Color { get; init; }
    internal string[]? Families { get; init; }
    internal bool? Bold { get; init; }

    internal TextStyle With(float? size = null, string? color = null, string[]? families = null, bool? bold = null)
        => new() { Size = size ?? Size, Color = color ?? Color, Families = families ?? Families, Bold = bold ?? Bold };

    internal TextStyle Inherit(TextStyle parent)
        => parent.With(Size, Color, Families, Bold);
}
