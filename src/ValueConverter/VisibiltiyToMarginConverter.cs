/*
 * Turns a Visibility into a margin whose top is always -6. Visible gives a left inset of 48, and
 * Collapsed or any value that is not a Visibility gives 0. Converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace AppMarket.ValueConverter
{
    public class VisibiltiyToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This default is returned unchanged for null or for any value that is not a
            // Visibility.
            Thickness thickness = new Thickness(0, -6, 0, 0);
            // 如果属于Visibiltiy类型，开始转换
            if (value is Visibility)
            {
                Visibility visibility = (Visibility)value;
                if (visibility == Visibility.Visible)
                    thickness = new Thickness(48, -6, 0, 0);
                else if (visibility == Visibility.Collapsed)
                    thickness = new Thickness(0, -6, 0, 0);
            }

            return thickness;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
