/*
 * Puts the bound value into a fixed remote catalog URL that asks for a primary image resized to
 * 120 by 120, and returns a bitmap that loads from it; ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using AppMarket.Helpers;

namespace AppMarket.ValueConverter
{
    public class UrlToImage : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string url = value.ToString();
            url = string.Format("http://catalog.zune.net/v3.2/zh-cn/apps/{0}/primaryImage?width=120&height=120&resize=true", url); 
            // The URL is absolute, so the single-argument Uri constructor is enough.
            return new BitmapImage(new Uri(url));
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
