/*
 * Runs XmlPdfExporter end to end in a temporary folder. One test writes a 150-item XML file, loads
 * it with XmlTreeBuilder and exports it, then checks the PDF header and that more than two pages
 * were written. The other test checks that a whitespace-only output path throws ArgumentException.
 * xUnit makes a new instance for each test, so each test sets the license in the constructor and
 * deletes its own folder in Dispose.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using QuestPDF.Infrastructure;
using XmlViewer.Services;

namespace XmlViewer.Tests;

public sealed class XmlPdfExporterTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("xmlviewer-tests").FullName;

    public XmlPdfExporterTests()
    {
        // As App.OnStartup does before any export.
        QuestPDF.Settings.License = LicenseType.Community;
    }

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public void Export_AsTheCommandLineDoes_WritesPdfWithAPageForEachScreenful()
    {
        var items = string.Concat(Enumerable.Range(1, 150).Select(i => $"<pozycja nr=\"{i}\"><nazwa>Towar zażółć {i}</nazwa></pozycja>"));
        var inputPath = Path.Combine(_folder, "zamowienie.xml");
        File.WriteAllText(inputPath, $"<zamowienie>{items}</zamowienie>");
        var outputPath = Path.Combine(_folder, "zamowienie.pdf");

        var loadResult = new XmlTreeBuilder().BuildFromFile(inputPath);
        new XmlPdfExporter().Export(
            new XmlPdfExportRequest
            {
                Root = loadResult.Root,
                FormattedXml = loadResult.FormattedXml,
                ElementCount = loadResult.ElementCount,
                AttributeCount = loadResult.AttributeCount,
                SourceName = Path.GetFileName(inputPath)
            },
            outputPath);

        // Latin-1 maps every byte to one char, so the binary PDF can be searched as text without
        // decoding errors.
        var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(outputPath));
        Assert.StartsWith("%PDF-", pdf);
        // The \b keeps "/Pages" (the page tree node) from matching, so only page objects are
        // counted, and more than two means at least three pages.
        Assert.True(Regex.Count(pdf, @"/Type\s*/Page\b") > 2);
    }

    [Fact]
    public void Export_BlankOutputPathThrows()
    {
        var loadResult = new XmlTreeBuilder().BuildFromText("<a>1</a>");
        var request = new XmlPdfExportRequest
        {
            Root = loadResult.Root,
            FormattedXml = loadResult.FormattedXml,
            ElementCount = loadResult.ElementCount,
            AttributeCount = loadResult.AttributeCount
        };

        Assert.Throws<ArgumentException>(() => new XmlPdfExporter().Export(request, "  "));
    }
}
