/*
 * Picks a foreground brush from a node kind. It holds one frozen brush per category in static
 * fields, so every bound item reuses the same instance.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using XmlViewer.Models;

namespace XmlViewer.Converters;

public sealed class NodeKindToBrushConverter : IValueConverter
{
    /// <summary>
    /// Freezing makes these shared brushes immutable, so they can be used by many elements at once
    /// without change tracking.
    /// </summary>
    private static readonly SolidColorBrush ElementBrush = Freeze("#0F766E");
    private static readonly SolidColorBrush AttributeBrush = Freeze("#B45309");
    private static readonly SolidColorBrush TextBrush = Freeze("#334155");
    private static readonly SolidColorBrush CommentBrush = Freeze("#64748B");
    private static readonly SolidColorBrush OtherBrush = Freeze("#0369A1");

    /// <summary>
    /// Text and CData share one brush. ProcessingInstruction, Document and any value that is not an
    /// XmlNodeKind fall back to the last brush.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is XmlNodeKind kind ? kind switch
        {
            XmlNodeKind.Element => ElementBrush,
            XmlNodeKind.Attribute => AttributeBrush,
            XmlNodeKind.Text or XmlNodeKind.CData => TextBrush,
            XmlNodeKind.Comment => CommentBrush,
            _ => OtherBrush
        } : OtherBrush;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private static SolidColorBrush Freeze(string hex)
    {
        var brush = (SolidColorBrush)new BrushConverter().ConvertFromString(hex)!;
        brush.Freeze();
        return brush;
    }
}
