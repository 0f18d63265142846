/*
 * One-way converter that collapses an element for a true value and shows it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ADPhotoEditor.Utils
{
    public class InvertBoolToVisibillityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null shows the element. Other values go through Convert.ToBoolean, so the string
            // "True" collapses the element and a non-convertible string throws FormatException.
            if (value != null)
            {
                if (System.Convert.ToBoolean(value))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
