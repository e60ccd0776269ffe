/*
 * Loads XML from a file or a string into the node tree, together with an indented copy of the text
 * and counts of elements and attributes. The input is parsed once and written back out with
 * two-space indentation. That formatted text is then parsed again with line info, so every
 * LineNumber refers to the formatted copy rather than the original input. AppendChildren and
 * ConvertElement then call each other to build the tree, passing both counters by reference and
 * extending a path for each node. Parse errors are not caught here and reach the caller.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using XmlViewer.Models;

namespace XmlViewer.Services;

public sealed class XmlLoadResult
{
    public required XmlNodeViewModel Root { get; init; }
    public required string FormattedXml { get; init; }
    public required int ElementCount { get; init; }
    public required int AttributeCount { get; init; }
}

public sealed class XmlTreeBuilder
{
    public XmlLoadResult BuildFromFile(string path)
    {
        // The stream is disposed only after Build returns, by which point XDocument.Load has read
        // it completely.
        using var stream = File.OpenRead(path);
        return Build(stream);
    }

    public XmlLoadResult BuildFromText(string xml)
    {
        using var reader = new StringReader(xml);
        return Build(reader);
    }

    private static XmlLoadResult Build(Stream stream)
    {
        using var xmlReader = XmlReader.Create(stream, CreateReaderSettings());
        return Build(xmlReader);
    }

    private static XmlLoadResult Build(TextReader textReader)
    {
        using var xmlReader = XmlReader.Create(textReader, CreateReaderSettings());
        return Build(xmlReader);
    }

    private static XmlLoadResult Build(XmlReader reader)
    {
        // This first load keeps no line info; it serves only to produce the formatted text.
        var document = XDocument.Load(reader, LoadOptions.None);
        var formattedXml = Format(document);

        // Reparsing with the same reader settings keeps whitespace handling the same as in the
        // first pass.
        using var formattedReader = XmlReader.Create(new StringReader(formattedXml), CreateReaderSettings());
        var lineAwareDocument = XDocument.Load(formattedReader, LoadOptions.SetLineInfo);

        var elementCount = 0;
        var attributeCount = 0;
        // The synthetic root's label names the document element, for example "Document (catalog)",
        // and the root starts expanded.
        var root = new XmlNodeViewModel
        {
            Name = lineAwareDocument.Root is null ? "Document" : $"Document ({lineAwareDocument.Root.Name.LocalName})",
            Kind = XmlNodeKind.Document,
            XPath = "/",
            LineNumber = 1,
            IsExpanded = true
        };

        // The root passes an empty path, so top-level paths begin with "/", for example
        // "/catalog[1]".
        AppendChildren(root, lineAwareDocument.Nodes(), string.Empty, ref elementCount, ref attributeCount);

        return new XmlLoadResult
        {
            Root = root,
            FormattedXml = formattedXml,
            ElementCount = elementCount,
            AttributeCount = attributeCount
        };
    }

    private static void AppendChildren(
        XmlNodeViewModel parent,
        IEnumerable<XNode> nodes,
        string parentPath,
        ref int elementCount,
        ref int attributeCount)
    {
        // Created only when the first element child appears, so nodes with no element children
        // allocate no dictionary.
        Dictionary<XName, int>? siblingCounters = null;

        foreach (var node in nodes)
        {
            // Non-element nodes keep index 0, and ConvertNode does not use it for them.
            var siblingIndex = 0;
            if (node is XElement element)
            {
                siblingCounters ??= new Dictionary<XName, int>();
                // Counts per full XName, namespace included. Siblings item, note, item get item
                // indexes 1 and 2 and note index 1.
                siblingCounters.TryGetValue(element.Name, out siblingIndex);
                siblingIndex++;
                siblingCounters[element.Name] = siblingIndex;
            }

            var viewModel = ConvertNode(node, parentPath, siblingIndex, ref elementCount, ref attributeCount);
            // Whitespace-only text and unlisted node kinds come back null and are skipped, so they
            // add no child.
            if (viewModel is null) continue;

            viewModel.Parent = parent;
            parent.Children.Add(viewModel);
        }
    }

    private static XmlNodeViewModel? ConvertNode(
        XNode node,
        string parentPath,
        int siblingIndex,
        ref int elementCount,
        ref int attributeCount)
    {
        // XCData derives from XText, so CData is told apart inside the text case. Text values are
        // trimmed, while comment and instruction values are kept as they are.
        return node switch
        {
            XElement element => ConvertElement(element, parentPath, siblingIndex, ref elementCount, ref attributeCount),
            XText text when !string.IsNullOrWhiteSpace(text.Value) => new XmlNodeViewModel
            {
                Name = "#text",
                Value = text.Value.Trim(),
                Kind = text is XCData ? XmlNodeKind.CData : XmlNodeKind.Text,
                XPath = parentPath + "/text()",
                LineNumber = GetLineNumber(text)
            },
            XComment comment => new XmlNodeViewModel
            {
                Name = "#comment",
                Value = comment.Value,
                Kind = XmlNodeKind.Comment,
                XPath = parentPath + "/comment()",
                LineNumber = GetLineNumber(comment)
            },
            XProcessingInstruction instruction => new XmlNodeViewModel
            {
                Name = instruction.Target,
                Value = instruction.Data,
                Kind = XmlNodeKind.ProcessingInstruction,
                XPath = parentPath + "/processing-instruction()",
                LineNumber = GetLineNumber(instruction)
            },
            _ => null
        };
    }

    private static XmlNodeViewModel ConvertElement(
        XElement element,
        string parentPath,
        int siblingIndex,
        ref int elementCount,
        ref int attributeCount)
    {
        // Counted before its attributes and descendants, so the totals cover the whole tree.
        elementCount++;

        var localName = element.Name.LocalName;
        // Every element segment carries a 1-based position, for example "/root[1]/item[2]".
        var xpath = $"{parentPath}/{localName}[{siblingIndex}]";
        var lineNumber = GetLineNumber(element);
        var attributes = new List<XmlAttributeInfo>();

        foreach (var attribute in element.Attributes())
        {
            attributeCount++;
            attributes.Add(new XmlAttributeInfo
            {
                Name = attribute.Name.LocalName,
                Value = attribute.Value,
                Namespace = NullIfEmpty(attribute.Name.NamespaceName)
            });
        }

        // Only elements without child elements carry a Value, which is their trimmed text. The
        // document element starts expanded; other elements start expanded only when they have at
        // most one child element, which Take(2) checks without counting them all.
        var viewModel = new XmlNodeViewModel
        {
            Name = localName,
            Value = element.HasElements ? null : element.Value.Trim(),
            Kind = XmlNodeKind.Element,
            XPath = xpath,
            Namespace = NullIfEmpty(element.Name.NamespaceName),
            Attributes = attributes,
            LineNumber = lineNumber,
            IsExpanded = element.Parent is null || element.Elements().Take(2).Count() <= 1
        };

        // Attributes become child nodes ahead of the content nodes and reuse the element's line
        // number.
        foreach (var attribute in attributes)
        {
            viewModel.Children.Add(new XmlNodeViewModel
            {
                Name = attribute.Name,
                Value = attribute.Value,
                Kind = XmlNodeKind.Attribute,
                XPath = $"{xpath}/@{attribute.Name}",
                Namespace = attribute.Namespace,
                LineNumber = lineNumber,
                Parent = viewModel
            });
        }

        // Recursion continues into the element's content, with this element's path as the prefix.
        AppendChildren(viewModel, element.Nodes(), xpath, ref elementCount, ref attributeCount);
        return viewModel;
    }

    /// <summary>
    /// Returns null when the node carries no line info.
    /// </summary>
    private static int? GetLineNumber(XObject node)
        => node is IXmlLineInfo lineInfo && lineInfo.HasLineInfo() ? lineInfo.LineNumber : null;

    private static string Format(XDocument document)
    {
        // A declaration is written only if the parsed document had one.
        var settings = new XmlWriterSettings
        {
            Indent = true,
            IndentChars = "  ",
            NewLineChars = Environment.NewLine,
            OmitXmlDeclaration = document.Declaration is null
        };

        // Utf8StringWriter reports UTF-8, so a written declaration says utf-8 instead of the
        // UTF-16 that a plain StringWriter reports.
        using var output = new Utf8StringWriter();
        using (var writer = XmlWriter.Create(output, settings))
            document.Save(writer);

        return output.ToString();
    }

    /// <summary>
    /// Builds a fresh settings object for each reader. A DTD makes parsing throw, no external
    /// resources are resolved, and insignificant whitespace is dropped.
    /// </summary>
    private static XmlReaderSettings CreateReaderSettings()
        => new()
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            IgnoreWhitespace = true
        };

    /// <summary>
    /// Unqualified names have an empty namespace, which is stored as null.
    /// </summary>
    private static string? NullIfEmpty(string value)
        => string.IsNullOrEmpty(value) ? null : value;

    private sealed class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
