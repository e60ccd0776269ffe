/*
 * Checks that XmlPreviewTableBuilder flattens a tree from XmlTreeBuilder into rows, each with a
 * name, a value, a section flag, a depth and a stripe flag. Names are spaced out from underscores
 * and from letter-digit runs.
 */
using XmlViewer.Services;

namespace XmlViewer.Tests;

public sealed class XmlPreviewTableBuilderTests
{
    [Fact]
    public void Build_FlattensDocumentIntoSectionsAndStripedFields()
    {
        var root = new XmlTreeBuilder().BuildFromText(
            "<faktura><!-- uwaga --><t1>A</t1><data_wystawienia>2024-01-01</data_wystawienia>"
            + "<kwota waluta=\"PLN\">12.50</kwota><pusta/></faktura>").Root;

        var rows = new XmlPreviewTableBuilder().Build(root);

        Assert.Equal(
            new[]
            {
                ("faktura:", "", true, 0),
                ("Komentarz: uwaga", "", true, 1),
                ("t 1", "A", false, 1),
                ("data wystawienia", "2024-01-01", false, 1),
                ("kwota:", "", true, 1),
                ("waluta", "PLN", false, 2),
                ("Wartość", "12.50", false, 2),
                ("pusta", "", false, 1)
            },
            rows.Select(r => (r.Name, r.Value, r.IsSection, r.Depth)));
        // Striping alternates over every row, section rows included, and starts at false on the
        // first row.
        Assert.Equal(new[] { false, true, false, true, false, true, false, true }, rows.Select(r => r.IsAltRow));
        // The first row comes from the document's root element, not from the document node that
        // holds it.
        Assert.Same(root.Children[0], rows[0].SourceNode);
    }

    [Fact]
    public void Build_SplitsOnlySingleLetterNamesFromTheirDigits()
    {
        var root = new XmlTreeBuilder().BuildFromText("<r><N12>x</N12><ab1>y</ab1><a_1>z</a_1></r>").Root;

        var names = new XmlPreviewTableBuilder().Build(root).Skip(1).Select(r => r.Name);

        // The letter part of N12 is one letter, so N12 splits; ab1 has two letters and keeps its
        // digit attached.
        Assert.Equal(new[] { "N 12", "ab1", "a 1" }, names);
    }
}
