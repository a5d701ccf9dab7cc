/*
 * Replaces the exact price "$0.00" with a fixed label for display and passes every other value
 * through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;

namespace AppMarket.ValueConverter
{
    public class PriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = value.ToString();

            if (str == "$0.00")
            {
                return "免费";
            }

            // Returns the original object rather than its string form, so values that do not match
            // keep their type.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
