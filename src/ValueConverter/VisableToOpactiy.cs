/*
 * Maps Visibility to opacity for one-way bindings: Visible gives 1.0 and every other value gives
 * 0.0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AppMarket.ValueConverter
{
    public class VisableToOpactiy : IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// Implemented explicitly, so these methods are reached only through IValueConverter, which
        /// is how bindings call them.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility v = (Visibility)value;
            if (v == Visibility.Visible)
            {
                return 1.0;
            }
            else
            {
                return 0.0;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
