/*
 * Hosts a ResourceView list inside a Canvas for one page. Init stores the page and hooks Loaded
 * and SizeChanged. The first Loaded or ShowPage call builds the ResourceView, and every call after
 * that recolors, lays out and redisplays the same view. Size changes reach the view only once it
 * exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using AppMarket.Model;
using System.Windows.Resources;
using System.Windows.Media.Effects;
using AppMarket.Helpers;
using System.IO.IsolatedStorage;
using AppMarket.Views;
using AppMarket.Views.UserControls;
using Microsoft.Phone.Interop;

namespace AppMarket
{
    public class ChineseRecommend : Canvas, IItemsVisible
    {
        public ResourceView m_resView;
        private PhoneApplicationPage m_page = null;
        public ChineseRecommend()
        {
        }

        /// <summary>
        /// Must run before the control loads; otherwise the Loaded handler is never attached and
        /// the list is only built through ShowPage.
        /// </summary>
        public void Init(PhoneApplicationPage page)
        {
            m_page = page;
            this.Loaded += new RoutedEventHandler(ChineseRecommend_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(ChineseRecommend_SizeChanged);
        }

        void ChineseRecommend_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.m_resView != null)
            {
                this.m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
 

            }
        }

        void ChineseRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ShowResourceInfo();
           
        }




        private void ShowResourceInfo()
        {
            if (this.m_resView == null)
            {
                // Created on the first call only, so later calls reuse the view and its cached
                // responses.
                this.m_resView = new ResourceView(true, null, m_page, this, true, 9, "61", true, true, "ad", null);
                m_resView.Initialize();
            }
            m_resView.m_appList.TextForeColor = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            m_resView.UpdateLayout(this.ActualWidth, this.ActualHeight);
            m_resView.Display();
        }

        #region PageItem Members
        public void ShowPage()
        {
            ShowResourceInfo();

       
            // Only a pure black or pure white foreground changes ModeName; any other color leaves
            // the previous mode in place.
            if (ThemeSettings.GetForegroundColor() == Colors.Black)
            {
                this.m_resView.m_appList.ModeName = "Day";
            }
            else if (ThemeSettings.GetForegroundColor() == Colors.White)
            {
                this.m_resView.m_appList.ModeName = "Night";
            }
           
        }

        public void HidePage()
        {
        }
        #endregion
    }

}
