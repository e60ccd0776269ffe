// Stand-in for the QuestPDF package, which no registry here serves: only the members that
// XML Viewer calls. See README.md.
using QuestPDF.Infrastructure;

namespace QuestPDF;

public static class Settings
{
    /// <summary>
    /// Has to be set before a document is generated; GeneratePdf refuses to run while it is null.
    /// </summary>
    public static LicenseType? License { get; set; }
}
