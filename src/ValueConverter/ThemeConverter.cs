/*
 * Binding converter that returns a contrasting brush: a white SolidColorBrush becomes black and a
 * black one becomes white.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace AppMarket.ValueConverter
{
    public class ThemeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush brush = value as SolidColorBrush;
            if (brush != null && brush.Color == Colors.White)
            {
                return new SolidColorBrush(Colors.Black);
            }
            if (brush != null && brush.Color == Colors.Black)
            {
                return new SolidColorBrush(Colors.White);
            }
            // Any other colour, a value that is not a SolidColorBrush, or null falls back to a new
            // black brush.
            return new SolidColorBrush(Colors.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is provided; null is returned whatever value comes back.
            return null;
        }

        #endregion
    }
}
