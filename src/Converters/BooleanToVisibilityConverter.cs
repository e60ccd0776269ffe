/*
 * Turns a bound bool into Visible or Collapsed, and Invert flips the outcome. Any non-bool value,
 * null included, counts as false, so it gives Collapsed unless Invert is set.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace XmlViewer.Converters;

public sealed class BooleanToVisibilityConverter : IValueConverter
{
    public bool Invert { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var visible = value is bool flag && flag;
        if (Invert) visible = !visible;
        return visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
