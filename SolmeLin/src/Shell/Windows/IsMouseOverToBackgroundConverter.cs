/*
 * Turns a mouse-over flag into a background brush: true gives a grey at alpha 128 of 255, so half
 * see-through, and false or a non-bool gives transparent. Both brushes are static and shared
 * across every conversion.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace SolmeLin.Shell.Windows
{
    [ValueConversion(typeof(bool), typeof(Brush))]
    public class IsMouseOverToBackgroundConverter : IValueConverter
    {
        private static Brush Brush_MouseOut = Brushes.Transparent;
        private static Brush Brush_MouseOver = new SolidColorBrush(new Color()
        {
            A = 128, R = 176, G = 176, B = 176
        });
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(!(value is bool)) {
                return Brush_MouseOut;
            }
            return ((bool)value) ? Brush_MouseOver : Brush_MouseOut;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reports true only for a brush that equals Brush_MouseOver, which Convert hands out
            // as one shared instance.
            return (value is Brush) ? ((Brush)value).Equals(Brush_MouseOver) : false;
        }
    }
}
