/*
 * Chooses the brush for a price label: the exact string "$0.00" gets
 * ColorDef.AppMianFeiColorBrush, and any other value gets AppPriceColorBrush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;

namespace AppMarket.ValueConverter
{
    public class PriceColorConverter : IValueConverter
    {
        /// <summary>
        /// Compares value.ToString(), so value must not be null, and strings such as "0" or "$0"
        /// fall through to the price brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = value.ToString();

            if (str == "$0.00")
            {
                return ColorDef.AppMianFeiColorBrush;
            }

            return ColorDef.AppPriceColorBrush;
        }

        /// <summary>
        /// For one-way binding only; ConvertBack returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
