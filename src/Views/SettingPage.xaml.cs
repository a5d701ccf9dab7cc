/*
 * Settings page with three switches. switchfree shows checked when Config.ShowAll is false,
 * switchappname shows checked when Config.ShowOriginal is false, and exitswitch mirrors the
 * "IsExitRemind" value kept in isolated-storage settings. The constructor reads these values and
 * the day/night theme to set each switch's checked state, "开启"/"关闭" header and colour; the click
 * handlers write the new value back and repaint the switch. Loaded plays a slide-up transition,
 * the back key plays a slide-down one before going back, and leaving for MainPage hands it the
 * current ShowAll and has it rebuild its app bar.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using AppMarket.Helpers;

namespace AppMarket.Views
{
    public partial class SettingPage : PhoneApplicationPage,IDisposable
    {
        //字体颜色依赖属性

        public static readonly DependencyProperty FontColorBrushProperty = DependencyProperty.Register("FontColorBrush", typeof(SolidColorBrush), typeof(SettingPage), new PropertyMetadata(ColorDef.SettingPageContentColorInDay, null));

        //字体颜色的依赖属属性

        public SolidColorBrush FontColorBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(FontColorBrushProperty);
            }
            set
            {
                
                // Set by the constructor to the day or night content colour; the registered
                // default is the day colour.
                SetValue(FontColorBrushProperty, value);
            }
        }
        /// <summary>
        /// Sets the global App.Mode from the theme as a side effect, then paints the switches. The
        /// same inverted mapping appears in Loaded and the click handlers, so changing it in one
        /// place alone would put the checks and Config out of step.
        /// </summary>
        public SettingPage()
        {
            InitializeComponent();

            bool bExitRemind = false;
            // A missing "IsExitRemind" value leaves bExitRemind false, so the exit reminder shows as
            // off.
            IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet("IsExitRemind", out bExitRemind);

            //设置颜色
            if(ThemeSettings.IsDay() == "Day")
                App.Mode = Mode.DAY;
            else
                App.Mode = Mode.NIGHT;
            // All three switches get the switch-off background colour for the current mode,
            // whatever their checked state.
            if (App.Mode == Mode.DAY)
            {
                switchappname.Background = switchfree.Background = exitswitch.Background = ColorDef.SwitchCloseColorInDay;
                FontColorBrush = ColorDef.SettingPageContentColorInDay;
            }
            else
            {
                switchappname.Background = switchfree.Background = exitswitch.Background = ColorDef.SwitchCloseColorInNight;
                FontColorBrush = ColorDef.SettingPageContentColorInNight;
            }

            // Checked means ShowAll is off; the header and the open colour follow the checked
            // state.
            if (!Config.Instance().ShowAll)
            {
                switchfree.IsChecked = true;
                switchfree.Header = "开启";
                switchfree.Foreground = ColorDef.OpenFontColor;
            }
            else
            {
                switchfree.IsChecked = false;
                switchfree.Header = "关闭";
                if (App.Mode == Mode.DAY)
                    switchfree.Foreground = ColorDef.CloseFontColorInDay;
                else
                    switchfree.Foreground = ColorDef.CloseFontColorInNight;
            }

            // Inverted like switchfree: ShowOriginal true shows the switch as off.
            if (Config.Instance().ShowOriginal)
            {
                switchappname.IsChecked = false;
                switchappname.Header = "关闭";
                if (App.Mode == Mode.DAY)
                    switchappname.Foreground = ColorDef.CloseFontColorInDay;
                else
                    switchappname.Foreground = ColorDef.CloseFontColorInNight;
            }
            else
            {
                switchappname.IsChecked = true;
                switchappname.Header = "开启";
                switchappname.Foreground = ColorDef.OpenFontColor;
            }

            if (bExitRemind == true)
            {
                exitswitch.IsChecked = true;
                exitswitch.Header = "开启";
                exitswitch.Foreground = ColorDef.OpenFontColor;
            }
            else
            {
                exitswitch.IsChecked = false;
                exitswitch.Header = "关闭";
                if (App.Mode == Mode.DAY)
                    exitswitch.Foreground = ColorDef.CloseFontColorInDay;
                else
                    exitswitch.Foreground = ColorDef.CloseFontColorInNight;
            }
        }

        /// <summary>
        /// 在访问过后退按键时提供
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Cancelling the default back navigation lets the slide-down transition finish first;
            // GoBack runs in Completed, and with no back entry the press leaves the page where it
            // is.
            base.OnBackKeyPress(e);
            e.Cancel = true;
            TransitionElement trans = new SlideTransition { Mode = SlideTransitionMode.SlideDownFadeOut };
            ITransition t = trans.GetTransition(this);
            t.Completed += (s1, e1) =>
            {
                t = null;
                trans = null;
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            };
            t.Begin();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // e.Content is the page being navigated to, so this acts only when the destination is
            // MainPage; ShowAll is copied from Config before SetAppBarColl is called.
            MainPage main = e.Content as MainPage;
            if (main != null)
            {
                //进入的时候刷新一次列表
                main.ShowAll = Config.Instance().ShowAll;
                main.SetAppBarColl();
            }
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Paints the button opaque green with "启用" when enabled, or opaque red with "关闭" when
        /// disabled.
        /// </summary>
        private void SetButtonState(Button btn, bool bEnable)
        {
            if (bEnable)
            {
                Color color = new Color();
                color.A = 0xFF;
                color.R = 0x93;
                color.G = 0xDE;
                color.B = 0x22;
                btn.Foreground = new SolidColorBrush(color);
                btn.Content = "启用";
            }
            else
            {
                Color color = new Color();
                color.A = 0xFF;
                color.R = 0xFF;
                color.G = 0x22;
                color.B = 0x22;
                btn.Foreground = new SolidColorBrush(color);
                btn.Content = "关闭";
            }
        }

        /// <summary>
        /// Runs each time the page is loaded into the visual tree and rereads Config for the two
        /// Config-backed switches; headers and colours keep what the constructor or the handlers
        /// set.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (Config.Instance().ShowAll)
            {
                switchfree.IsChecked = false;
            }
            else
            {
                switchfree.IsChecked = true;
            }

            if (Config.Instance().ShowOriginal)
            {
                switchappname.IsChecked = false;
            }
            else
            {
                switchappname.IsChecked = true;
            }

            TransitionElement trans = new SlideTransition { Mode = SlideTransitionMode.SlideUpFadeIn };
            ITransition t = trans.GetTransition(this);
            t.Completed += (s1, e1) =>
            {
                t = null;
                trans = null;
                return;
            };
            // The Completed handler only drops references; the slide-up has no follow-up action.
            t.Begin();
        }

        /// <summary>
        /// Shows an indeterminate progress bar in a nearly transparent system tray on this page.
        /// </summary>
        private void loadingIndicator()
        {
            ProgressIndicator progress = new ProgressIndicator();
            progress.IsIndeterminate = true;
            progress.IsVisible = true;
            SystemTray.SetOpacity(this, 0.1);
            SystemTray.SetProgressIndicator(this, progress);
            SystemTray.SetIsVisible(this, true);
        }

        private void switchappname_Click(object sender, RoutedEventArgs e)
        {
            this.loadingIndicator();
            // BeginInvoke defers the Config write and the repaint until after this handler
            // returns, and the queued work reads IsChecked as it stands when it runs.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (switchappname.IsChecked.Value)
                {
                    Config.Instance().ShowOriginal = false;
                    switchappname.Header = "开启";
                    switchappname.Foreground = ColorDef.OpenFontColor;
                }
                else
                {
                    Config.Instance().ShowOriginal = true;
                    switchappname.Header = "关闭";
                    if (App.Mode == Mode.DAY)
                        switchappname.Foreground = ColorDef.CloseFontColorInDay;
                    else
                        switchappname.Foreground = ColorDef.CloseFontColorInNight;
                }
            });
            SystemTray.SetIsVisible(this, false);
        }

        private void switchfree_Click(object sender, RoutedEventArgs e)
        {
            // Builds the same tray indicator as loadingIndicator, but the update below runs
            // synchronously before the tray is hidden.
            ProgressIndicator progress = new ProgressIndicator();
            progress.IsIndeterminate = true;
            progress.IsVisible = true;
            SystemTray.SetOpacity(this, 0.1);
            SystemTray.SetProgressIndicator(this, progress);
            SystemTray.SetIsVisible(this, true);

            // Checked is stored as ShowAll false; MainPage picks the value up in OnNavigatedFrom.
            if (switchfree.IsChecked.Value)
            {
                Config.Instance().ShowAll = false;
                switchfree.Header = "开启";
                switchfree.Foreground = ColorDef.OpenFontColor;
            }
            else
            {
                Config.Instance().ShowAll = true;
                switchfree.Header = "关闭";
                if (App.Mode == Mode.DAY)
                    switchfree.Foreground = ColorDef.CloseFontColorInDay;
                else
                    switchfree.Foreground = ColorDef.CloseFontColorInNight;
            }
            SystemTray.SetIsVisible(this, false);
        }

        /// <summary>
        /// Writes "IsExitRemind" straight to isolated-storage settings; the constructor reads it
        /// the next time the page is created.
        /// </summary>
        private void exitswitch_Click(object sender, RoutedEventArgs e)
        {
            if (exitswitch.IsChecked.Value)
            {   
                IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet("IsExitRemind", true);
                exitswitch.Header = "开启";
                exitswitch.Foreground = ColorDef.OpenFontColor;
            }
            else
            {
                IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet("IsExitRemind", false);
                exitswitch.Header = "关闭";
                if (App.Mode == Mode.DAY)
                    exitswitch.Foreground = ColorDef.CloseFontColorInDay;
                else
                    exitswitch.Foreground = ColorDef.CloseFontColorInNight;
            }
        }
        #region IDisposable Members
        ~SettingPage()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only sets the disposed flag; repeated calls return early, and nothing else is released
        /// whether the call comes from Dispose or the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            disposed = true;
        }
        private bool disposed = false;

        /// <summary>
        /// Suppresses finalisation because Dispose(true) has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
