// Stand-in for AvalonEdit's highlighting registry (not the real one): definitions carry only a
// name and are never drawn.
namespace ICSharpCode.AvalonEdit.Highlighting;

public interface IHighlightingDefinition
{
    string Name { get; }
}

public class HighlightingManager
{
    private readonly Dictionary<string, IHighlightingDefinition> _definitions = new()
    {
        ["XML"] = new HighlightingDefinition("XML")
    };

    private HighlightingManager() { }

    public static HighlightingManager Instance { get; } = new();

    /// <summary>
    /// Returns null for a name that is not registered.
    /// </summary>
    public IHighlightingDefinition? GetDefinition(string name) =>
        _definitions.GetValueOrDefault(name);

    private sealed record HighlightingDefinition(string Name) : IHighlightingDefinition;
}
