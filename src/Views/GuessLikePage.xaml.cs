/*
 * A phone page that shows recommended apps through a ResourceView built with the "gl" setting and
 * the configured user id. When the app has no network it shows an error block instead, whose image
 * and link text depend on the WiFi and cellular flags. The link text chosen in OnNavigatedTo is
 * matched again in HyperlinkButton_Tap to open WiFi settings, cellular settings or the network
 * check page. ChangeThemeAction is handed to the app bar manager so that theme changes reapply the
 * theme to this page's layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

using AppMarket.Helpers;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AppMarket.Views
{
    public partial class GuessLikePage : PhoneApplicationPage
    {
        private ResourceView m_resView;
        public GuessLikePage()
        {
            InitializeComponent();
            // The manager's theme action is pointed at this page, so a theme switch restyles this
            // page's layout root.
            App.AppBarManager.ChangeThemeAction = ChangeThemeAction;
            IconStore.GetInstance().SetDispatcher(this.Dispatcher);
            AppMarket.Helpers.ThemeSettings.GetTheme(LayoutRoot, phone);

            // The title colour is picked once at construction from the day or night mode.
            if(App.Mode==Mode.DAY)
            {
                textTitle.Foreground=ColorDef.AppNameColorInDay;
            }
            else
            {
                textTitle.Foreground=ColorDef.AppNameColorInNight;
            }
        }

        public void ChangeThemeAction()
        {
            AppMarket.Helpers.ThemeSettings.GetTheme(LayoutRoot, phone);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            
            
            // App.IsNetEnable decides between showing the list and showing the error block.
            if (App.IsNetEnable)
            {
                ErrorBlock.Visibility = Visibility.Collapsed;
                ShowResourceInfo();
            }
            else
            {
                setNet.Foreground = ColorDef.OpenFontColor;
                // The three checks run in order and later ones overwrite earlier ones: with both
                // cellular and WiFi off the last branch wins with the generic image and text; with
                // only WiFi off the WiFi message remains.
                if (!App.IsCellularDataRoamingEnabled)//是否开启移动运营商
                {
                    errorImg.Source =new BitmapImage(new Uri("/Images/noMobile.png", UriKind.Relative));
                    setNet.Content = "点击查看手机网络";
                }
                if (!App.IsWiFi)
                {
                    errorImg.Source = new BitmapImage(new Uri("/Images/noWifi.png", UriKind.Relative));
                    setNet.Content = "点击查看WiFi网络";
                }
                if (!App.IsCellularDataRoamingEnabled && !App.IsWiFi)
                {
                    errorImg.Source = new BitmapImage(new Uri("/Images/noWeb.png", UriKind.Relative));
                    setNet.Content = "点击查看网络";
                }
                ErrorBlock.Visibility = Visibility.Visible;
            }
        }

        private void ShowResourceInfo()
        {
           
            // The view is built once and reused on later navigations; only the text colour and
            // Display run each time, so returning to the page redisplays without rebuilding.
            if (m_resView == null)
            {
                m_resView = new ResourceView(true, null, this, ContentPanel, false,
                                        10, Config.Instance().GetUserID(), true,
                                         true, "gl", null);
                m_resView.Initialize();
            }
            // The colour is set on every display so it follows the current theme.
            m_resView.m_appList.TextForeColor = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            m_resView.Display();
        }

        private void ContentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            // Size changes that arrive before the view exists are ignored; the view otherwise
            // tracks the panel's size.
            if (m_resView != null)
            {
                m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
            }
        } 

        private void ApplicationBarMenuItem_ToStart(object sender, EventArgs e)
        {
            // 与首页“猜我喜欢”磁贴相同的图片和链接；已固定时 PinToStart 不再固定
            SecondTileHelper.PinToStart("猜我喜欢", new Uri("/Images/faves.png", UriKind.Relative), UriUtility.GetGuessPageUri((int)UserControls.ImageListControl.CategoryImage.faves));
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton hlb = sender as HyperlinkButton;
            // The texts compared must match those set in OnNavigatedTo exactly; the generic text
            // is not a substring of the other two, so only one branch fires.
            if (hlb.Content.ToString().Contains("点击查看WiFi网络"))
            {
                //跳转到WiFi设置页面
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.WiFi);
            }
            if (hlb.Content.ToString().Contains("点击查看手机网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.Cellular);
            }
            if (hlb.Content.ToString().Contains("点击查看网络"))
            {
                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate( new Uri("/Views/CheckNetwork.xaml", UriKind.Relative));
            }
        }

    }
}
