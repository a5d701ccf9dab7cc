/*
 * Canvas that builds a ResourceView on first load or show, gives its app list the theme foreground
 * colour, and keeps the view sized to the canvas. Init must run before the canvas loads so that
 * the Loaded and SizeChanged handlers are attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using AppMarket.Helpers;
using Microsoft.Phone.Controls;

namespace AppMarket
{
    public class MustRecommend : Canvas, IItemsVisible
    {
        private PhoneApplicationPage m_page;
        /// <summary>
        /// Stays null until the first load or ShowPage creates it; later calls reuse the same view.
        /// </summary>
        public ResourceView m_resView;
        public MustRecommend()
        {
        }

        public void Init(PhoneApplicationPage page)
        {
            m_page = page;
            Loaded += new RoutedEventHandler(MustRecommend_Loaded);
            SizeChanged += new SizeChangedEventHandler(MustRecommend_SizeChanged);
        }

        void MustRecommend_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize before the view exists is ignored; ShowResourceInfo later sizes the view
            // from ActualWidth and ActualHeight.
            if (m_resView != null)
            {
                m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
            }
        }

        void MustRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ShowResourceInfo();
        }

        void ShowResourceInfo()
        {
            if (m_resView == null)
            {
                m_resView=new ResourceView(true, null,m_page, this, true, 9, "60", true, true, "ad", null);
                m_resView.Initialize();
            }
            m_resView.m_appList.TextForeColor = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            m_resView.UpdateLayout(this.ActualWidth, this.ActualHeight);
            m_resView.Display();
        }

        public void ShowPage() 
        {
            ShowResourceInfo();
            // A black foreground selects Day and white selects Night; any other colour leaves
            // ModeName unchanged.
            if (ThemeSettings.GetForegroundColor() == System.Windows.Media.Colors.Black)
            {
                m_resView.m_appList.ModeName = "Day";
            }
            else if(ThemeSettings.GetForegroundColor() == System.Windows.Media.Colors.White)
            {
                m_resView.m_appList.ModeName = "Night";
            }
        }
        public void HidePage(){}
    }
}
