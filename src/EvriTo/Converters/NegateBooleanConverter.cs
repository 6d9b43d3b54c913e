using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvriTo.Converters
{
    /// <summary>
    /// Shows one view while another, bound to the same flag, is hidden.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
