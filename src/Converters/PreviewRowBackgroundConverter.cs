using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace XmlViewer.Converters;

// Zebra-striped field rows, green section headers, yellow highlight for rows
// matching the active search filter and blue for the selected row. Evaluated
// in rank order so selection/match take precedence over plain stripes.
public sealed class PreviewRowBackgroundConverter : IMultiValueConverter
{
    private static readonly SolidColorBrush FieldWhite = Freeze("#FFFFFF");
    private static readonly SolidColorBrush FieldZebra = Freeze("#F1F5F9");
    private static readonly SolidColorBrush Section = Freeze("#D1FAE5");
    private static readonly SolidColorBrush Selected = Freeze("#BFDBFE");
    private static readonly SolidColorBrush Match = Freeze("#FEF3C7");

    /// <summary>
    /// Expected binding order: [0] selected, [1] alternate row, [2] section, [3] match. A missing
    /// or non-bool value, such as an unset binding, counts as false.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var isSelected = values.Length > 0 && values[0] is true;
        var isMatch = values.Length > 3 && values[3] is true;
        var isSection = values.Length > 2 && values[2] is true;
        var isAlt = values.Length > 1 && values[1] is true;

        if (isSelected) return Selected;
        if (isMatch) return Match;
        if (isSection) return Section;
        return isAlt ? FieldZebra : FieldWhite;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private static SolidColorBrush Freeze(string hex)
    {
        var brush = (SolidColorBrush)new BrushConverter().ConvertFromString(hex)!;
        brush.Freeze();
        return brush;
    }
}
