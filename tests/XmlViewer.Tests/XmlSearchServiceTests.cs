/*
 * Runs XmlSearchService.ApplyFilter over a two-order shop document that Load rebuilds for each
 * test. The tests check which nodes get IsMatch and that the returned count equals the number of
 * matched nodes. They also check that ancestors of hits are expanded, that unrelated branches are
 * hidden, and that a blank query resets the whole tree.
 */
using XmlViewer.Models;
using XmlViewer.Services;

namespace XmlViewer.Tests;

public sealed class XmlSearchServiceTests
{
    private static XmlNodeViewModel Load() => new XmlTreeBuilder().BuildFromText(
        "<shop xmlns:x=\"urn:EXTRA\"><order><customer>Kowalski</customer><total>10</total></order>"
        + "<order><customer>Nowak</customer><x:code ref=\"K-7\">5</x:code></order></shop>").Root;

    [Theory]
    [InlineData("kowalski", "customer,#text")]
    [InlineData("TOTAL", "total")]
    // The declaration's value matches as well as the element in that namespace.
    [InlineData("extra", "shop,x,code")]
    // An attribute hit marks both the owning element and the attribute's own node.
    [InlineData("k-7", "code,ref")]
    public void ApplyFilter_MatchesNamesValuesNamespacesAndAttributesIgnoringCase(string query, string expected)
    {
        var root = Load();

        var count = new XmlSearchService().ApplyFilter(root, query);

        // DescendantsAndSelf yields nodes in document order, so each expected list also fixes the
        // order of hits; "x" is the name of the xmlns:x declaration node on shop.
        var matched = root.DescendantsAndSelf().Where(n => n.IsMatch).Select(n => n.Name).ToList();
        Assert.Equal(expected.Split(','), matched);
        Assert.Equal(matched.Count, count);
    }

    [Fact]
    public void ApplyFilter_ExpandsAncestorsHidesOtherBranchesAndKeepsDocument()
    {
        var root = Load();
        var shop = root.Children[0];
        var orders = shop.Children.Where(c => c.Name == "order").ToList();
        // Everything is collapsed first, so any expansion seen afterwards comes from the filter
        // alone.
        foreach (var node in root.DescendantsAndSelf())
            node.IsExpanded = false;

        new XmlSearchService().ApplyFilter(root, "nowak");

        var (first, second) = (orders[0], orders[1]);
        Assert.True(shop.IsExpanded);
        Assert.True(second.IsExpanded);
        Assert.False(first.IsExpanded);
        Assert.True(root.IsVisible);
        Assert.True(second.IsVisible);
        Assert.False(first.IsVisible);
        // The second child of the second order is x:code, which does not contain the query; it is
        // hidden even though its sibling customer matched.
        Assert.False(second.Children[1].IsVisible);
    }

    [Fact]
    public void ApplyFilter_BlankQueryClearsMatchesAndShowsEverything()
    {
        var root = Load();
        var service = new XmlSearchService();
        service.ApplyFilter(root, "nowak");

        Assert.Equal(0, service.ApplyFilter(root, "   "));
        Assert.All(root.DescendantsAndSelf(), n => Assert.True(n.IsVisible && !n.IsMatch));
    }
}
