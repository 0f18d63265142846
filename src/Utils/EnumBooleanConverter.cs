/*
 * Maps an enum value to a boolean that is true when it equals the converter parameter, and maps
 * true back to that parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ADPhotoEditor.Utils
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null bound value throws here, since Equals is called on it.
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A false value returns Binding.DoNothing, so the source keeps its current value. Only
            // true writes the parameter back.
            if (((bool)value) == false) return Binding.DoNothing;
            else return parameter;
        }
    }
}
