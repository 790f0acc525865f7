/*
 * Converts a bool to Visibility for WPF bindings, the inverse of BoolToHiddenConverter: true
 * becomes Visible, while false or a non-bool value becomes Hidden, which keeps its layout space.
 */
using System;

using System.Windows;
using System.Windows.Data;

namespace SolmeLin.Shell.Dialogs
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is bool && (bool)value) ? Visibility.Visible : Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both map to false.
            return (value is Visibility) ? ((Visibility)value) == Visibility.Visible : false;
        }
    }
}
