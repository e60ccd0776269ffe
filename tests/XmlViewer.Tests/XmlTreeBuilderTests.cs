/*
 * Covers XmlTreeBuilder. Loading from a file yields two-space indented text, element and attribute
 * counts, and a Document root whose elements carry positional XPaths and line numbers. The tests
 * also check that attributes become child nodes ahead of text, that malformed input raises
 * XmlException with its line, and that a DOCTYPE is refused.
 */
using System.IO;
using System.Xml;
using XmlViewer.Models;
using XmlViewer.Services;

namespace XmlViewer.Tests;

public sealed class XmlTreeBuilderTests
{
    private const string Sample = "<root xmlns:p=\"urn:p\"><item id=\"1\" p:kind=\"a\">first</item><note/><item>second</item></root>";

    [Fact]
    public void BuildFromFile_FormatsXmlCountsNodesAndNumbersLinesInFormattedText()
    {
        // BuildFromFile takes a path, so a real temporary file is written, and the finally block
        // deletes it even when an assertion fails.
        var path = Path.GetTempFileName();
        try
        {
            File.WriteAllText(path, Sample);

            var result = new XmlTreeBuilder().BuildFromFile(path);

            var lines = result.FormattedXml.Split(Environment.NewLine);
            Assert.Equal("<root xmlns:p=\"urn:p\">", lines[0]);
            Assert.Equal("  <item id=\"1\" p:kind=\"a\">first</item>", lines[1]);
            Assert.Equal(4, result.ElementCount);
            // The namespace declaration counts as an attribute too.
            Assert.Equal(3, result.AttributeCount);

            var root = Assert.Single(result.Root.Children);
            Assert.Equal(XmlNodeKind.Document, result.Root.Kind);
            Assert.Equal(1, root.LineNumber);
            var elements = root.Children.Where(c => c.Kind == XmlNodeKind.Element).ToList();
            Assert.Equal(new[] { "/root[1]/item[1]", "/root[1]/note[1]", "/root[1]/item[2]" }, elements.Select(e => e.XPath));
            Assert.Equal(new int?[] { 2, 3, 4 }, elements.Select(e => e.LineNumber));
            // Sample is written on a single line, so one-based line numbers 2 to 4 can only point
            // into the formatted text; each must land on the line that opens that element's tag.
            Assert.All(elements, e => Assert.StartsWith("<" + e.Name, lines[e.LineNumber!.Value - 1].Trim()));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void BuildFromText_RepeatsAttributesAsChildNodesBeforeContent()
    {
        var result = new XmlTreeBuilder().BuildFromText(Sample);

        var item = result.Root.Children[0].Children.First(c => c.Name == "item");
        Assert.Equal(new[] { XmlNodeKind.Attribute, XmlNodeKind.Attribute, XmlNodeKind.Text }, item.Children.Select(c => c.Kind));
        var kind = item.Children[1];
        Assert.Equal("/root[1]/item[1]/@kind", kind.XPath);
        Assert.Equal("urn:p", kind.Namespace);
        Assert.Same(item, kind.Parent);
        Assert.Equal("first", item.Value);
    }

    [Fact]
    public void BuildFromText_MalformedDocumentThrowsWithItsLine()
    {
        var error = Assert.Throws<XmlException>(() => new XmlTreeBuilder().BuildFromText("<root>\n  <a>\n</root>"));

        Assert.Equal(3, error.LineNumber);
    }

    [Fact]
    public void BuildFromText_RefusesDoctype()
    {
        Assert.Throws<XmlException>(() => new XmlTreeBuilder().BuildFromText("<!DOCTYPE root [<!ENTITY e \"x\">]><root>&e;</root>"));
    }
}
