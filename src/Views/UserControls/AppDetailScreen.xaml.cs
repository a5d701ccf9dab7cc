/*
 * Shows up to eight screenshots of an app as tappable images and opens a full-screen page when one
 * is tapped. The constructor hides all eight image slots. It then builds one catalog image address
 * per screenshot from the locale and a trimmed id, and reveals a slot for each of the first eight.
 * Tapping a filled slot hands every slot's image to static fields on ScreenPage, along with the
 * 1-based number of the tapped slot, before navigating there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Linq;
using Coding4Fun.Phone.Controls;

namespace AppMarket.Views.UserControls
{
    public partial class AppDetailScreen : UserControl
    {
        private AppDetail m_detail=null;
        private string m_strLocale;
        private PhoneApplicationPage m_mainPage;

        /// <summary>
        /// Splits on every colon and keeps only the third part when there are exactly three parts;
        /// for example "a:b:c" gives "c", while "a:b" or "a:b:c:d" comes back unchanged.
        /// </summary>
        private string ClearId(string value)
        {
            string[] separators = new string[] {":" };
            string[] result = value.Split(separators, StringSplitOptions.None);
            if (result.Length == 3)
            {
                return result[2];
            }
            return value;
        }

        public AppDetailScreen(PhoneApplicationPage page,AppDetail detail,string strLocale)
        {
            InitializeComponent();

            // The page is kept because navigation goes through its NavigationService.
            m_mainPage = page;
            m_detail = detail;
            m_strLocale = strLocale;

            // All slots start collapsed so that, with fewer than eight screenshots, the unused
            // ones take no layout space.
            image1.Visibility = Visibility.Collapsed;
            image2.Visibility = Visibility.Collapsed;
            image3.Visibility = Visibility.Collapsed;
            image4.Visibility = Visibility.Collapsed;
            image5.Visibility = Visibility.Collapsed;
            image6.Visibility = Visibility.Collapsed;
            image7.Visibility = Visibility.Collapsed;
            image8.Visibility = Visibility.Collapsed;

            // Screenshots past the eighth match no case below, so they get no slot.
            int nCount=detail.screenshots.Count();
            for (int i = 0; i < nCount; i++)
            {
                // The locale and the cleaned id fill the path; the query asks for a resized 800 by
                // 800 JPEG.
                string strUri = string.Format("http://catalog.zune.net/v3.2/{0}/image/{1}?width=800&height=800&resize=true&contenttype=image/jpeg", m_strLocale,ClearId(detail.screenshots[i].id));
                BitmapImage bitmap = new BitmapImage();
                bitmap.UriSource = new Uri(strUri);
                switch (i)
                {
                    case 0:
                        image1.Source = bitmap;
                        image1.Visibility = Visibility.Visible;
                        break;
                    case 1:
                        image2.Source = bitmap;
                        image2.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        image3.Source = bitmap;
                        image3.Visibility = Visibility.Visible;
                        break;
                    case 3:
                        image4.Source = bitmap;
                        image4.Visibility = Visibility.Visible;
                        break;
                    case 4:
                        image5.Source = bitmap;
                        image5.Visibility = Visibility.Visible;
                        break;
                    case 5:
                        image6.Source = bitmap;
                        image6.Visibility = Visibility.Visible;
                        break;
                    case 6:
                        image7.Source = bitmap;
                        image7.Visibility = Visibility.Visible;
                        break;
                    case 7:
                        image8.Source = bitmap;
                        image8.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// nSel is 1-based and matches the number of the tapped image. All eight sources are
        /// copied, including null ones for unused slots, and the static fields are filled before
        /// Navigate is called.
        /// </summary>
        private void ShowScreen(int nSel)
        {
            ScreenPage.sm_Source1 = image1.Source;
            ScreenPage.sm_Source2 = image2.Source;
            ScreenPage.sm_Source3 = image3.Source;
            ScreenPage.sm_Source4 = image4.Source;
            ScreenPage.sm_Source5 = image5.Source;
            ScreenPage.sm_Source6 = image6.Source;
            ScreenPage.sm_Source7 = image7.Source;
            ScreenPage.sm_Source8 = image8.Source;
            ScreenPage.sm_nCurSel = nSel;
            // Any navigation failure is swallowed, leaving the user on the current screen.
            try
            {
                this.m_mainPage.NavigationService.Navigate(new Uri("/Views/ScreenPage.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
            }
        }

        private void ImageButton_Click1(object sender, RoutedEventArgs e)
        {
            // An unfilled slot has no Source, so tapping it does nothing.
            if (image1.Source != null)
            {
                ShowScreen(1);
            }
        }
        private void ImageButton_Click2(object sender, RoutedEventArgs e)
        {
            if (image2.Source != null)
            {
                ShowScreen(2);
            }
        }
        private void ImageButton_Click3(object sender, RoutedEventArgs e)
        {
            if (image3.Source != null)
            {
                ShowScreen(3);
            }
        }
        private void ImageButton_Click4(object sender, RoutedEventArgs e)
        {
            if (image4.Source != null)
            {
                ShowScreen(4);
            }
        }
        private void ImageButton_Click5(object sender, RoutedEventArgs e)
        {
            if (image5.Source != null)
            {
                ShowScreen(5);
            }
        }
        private void ImageButton_Click6(object sender, RoutedEventArgs e)
        {
            if (image6.Source != null)
            {
                ShowScreen(6);
            }
        }
        private void ImageButton_Click7(object sender, RoutedEventArgs e)
        {
            if (image7.Source != null)
            {
                ShowScreen(7);
            }
        }
        private void ImageButton_Click8(object sender, RoutedEventArgs e)
        {
            if (image8.Source != null)
            {
                ShowScreen(8);
            }
        }
    }
}
