/*
 * XAML binding converter that gives true for a non-empty string, and false for null, for an empty
 * string or for any non-string value; converting back is not supported and throws.
 */
using System.Globalization;

namespace DraleRen.Maui.Converters
{
    public class StringValueToVisibilityConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
