/*
 * A user control that embeds a ResourceView listing apps related to one app, built with the "rs"
 * setting and that app's guid. The view is shown at once in the theme's foreground colour and
 * resized to follow the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;


using AppMarket;
using AppMarket.Helpers;

namespace AppMarket.Views.UserControls
{
    public partial class AppDetailRecommend : UserControl
    {
        public ResourceView m_resView;
        public AppDetailRecommend(PhoneApplicationPage page,string strGuid)
        {
            InitializeComponent();
            if (m_resView == null)
            {
                m_resView = new ResourceView(true, null, page, ContentPanel, false,
                                        11, strGuid, true,
                                         true, "rs",null);
                m_resView.Initialize();
            }
            m_resView.m_appList.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            m_resView.Display();
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutRoot.Width = e.NewSize.Width;
            LayoutRoot.Height = e.NewSize.Height;

            ContentPanel.Width = e.NewSize.Width;
            ContentPanel.Height = e.NewSize.Height;
            // The view is created in the constructor, so it exists by the time layout raises
            // SizeChanged; both panels take the new size and the view is laid out with it.
            m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
        }
    }
}
