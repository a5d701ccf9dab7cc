/*
 * Converts a rating value to a star image, chosen by the value's first character and by the app's
 * day or night mode at the moment of conversion; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using AppMarket;

namespace AppMarket.ValueConverter {
	public class DoubleToImage : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only the first character is kept, so 4.5 gives "4" and the path
            // /Images/Day/4fen.png. A null value or an empty string throws here.
            string doubleamount = value.ToString().Substring(0, 1);

            BitmapImage img = null;

            if (App.Mode == Mode.DAY)
            {
                img = new BitmapImage(new Uri(string.Format("/Images/Day/{0}fen.png", doubleamount), UriKind.Relative));
            }
            else
            {
                img = new BitmapImage(new Uri(string.Format("/Images/Night/{0}fen.png", doubleamount), UriKind.Relative));
            }

            return img;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// do not support.
			return null;
		}
	}
}
