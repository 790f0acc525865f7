/*
 * Converts a bool to Visibility for WPF bindings: true becomes Hidden, and false or any non-bool
 * value becomes Visible.
 */
using System;

using System.Windows;
using System.Windows.Data;

namespace SolmeLin.Shell.Dialogs
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is bool && (bool)value) ? Visibility.Hidden : Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Back-conversion yields true only for Hidden; Visible, Collapsed or a non-Visibility
            // value give false.
            return (value is Visibility) ? ((Visibility)value) == Visibility.Hidden : false;
        }
    }
}
