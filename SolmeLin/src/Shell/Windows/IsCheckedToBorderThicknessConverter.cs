/*
 * Maps a bool to a border thickness: true gives 1.0, while false or any non-bool gives 0.0. The
 * reverse gives true only for exactly 1.0, so a non-double or any other number reads as unchecked.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SolmeLin.Shell.Windows
{
    [ValueConversion(typeof(bool), typeof(double))]
    public class IsCheckedToBorderThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is bool) ? ((bool)value ? 1.0 : 0.0) : 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is double) ? ((double)value == 1.0) : false;
        }
    }
}
