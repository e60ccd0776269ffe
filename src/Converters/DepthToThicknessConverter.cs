/*
 * Maps a nesting depth to a row margin: the left side is 8 plus depth times a unit, and the right
 * side stays 8.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace XmlViewer.Converters;

public sealed class DepthToThicknessConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var depth = value is int d ? d : 0;
        var unit = 18;
        // The unit defaults to 18; a converter parameter that parses as an int replaces it, and
        // other parameters are ignored.
        if (parameter is string param && int.TryParse(param, out var customUnit))
            unit = customUnit;
        // Negative depth is clamped to zero, so depth 2 with unit 18 gives a left margin of 8 + 36
        // = 44.
        return new Thickness(8 + Math.Max(0, depth) * unit, 0, 8, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
