/*
 * Turns a level value into a theme-dependent relative image path and loads it as a bitmap;
 * converting back is not supported and yields null.
 */
using System;
using System.Windows.Data;
using AppMarket.Helpers;
using System.Windows.Media.Imaging;

namespace AppMarket.ValueConverter
{
    public class LevelToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string path = value.ToString();
            // For level 3 the path is /Images/, then the result of ThemeSettings.IsDay(), then
            // /3fen.png.
            path = string.Format("/Images/{0}/{1}fen.png", ThemeSettings.IsDay(), path);
            return new BitmapImage(new Uri(path, UriKind.Relative));
            
       
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
