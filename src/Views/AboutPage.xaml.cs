/*
 * Drives the About page. On load it plays a slide-in transition, shows the app version and applies
 * theme colours. Its buttons open a browser, an email draft or a Marketplace detail view. A back
 * press is held until a slide-out transition finishes, and m_bLeaving keeps presses made during
 * that transition from starting a second one.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using BindableApplicationBar;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;
using AppMarket.Helpers;

namespace AppMarket.Views
{
    public partial class AboutPage : PhoneApplicationPage
    {
        // set while the slide-out of a back press plays
        private bool m_bLeaving = false;

        public AboutPage()
        {
            InitializeComponent();

            // A new slide-in transition is built each time the page loads, and its Completed
            // handler does nothing.
            this.Loaded += (sender, args) =>
            {
                TransitionElement trans = new Microsoft.Phone.Controls.SlideTransition() { Mode = Microsoft.Phone.Controls.SlideTransitionMode.SlideRightFadeIn };
                var t = trans.GetTransition(this);
                t.Completed += (s1, e1) =>
                {

                };
                t.Begin();

            };

            hyperlinkButton1.Click += (sender, args) =>
            {
                // Any exception from building or showing the launcher task is discarded, so a
                // failed launch leaves the page as it was.
                try
                {
                    WebBrowserTask webBrowserTask = new WebBrowserTask();

                    webBrowserTask.Uri = new Uri("http://weibo.com/exampleapp", UriKind.Absolute);

                    webBrowserTask.Show();
                }
                catch
                {
                }
            };

            hyperlinkButton2.Click += (sender, args) =>
            {
                try
                {
                    WebBrowserTask webBrowserTask = new WebBrowserTask();

                    webBrowserTask.Uri = new Uri("http://www.exampleapp.example", UriKind.Absolute);

                    webBrowserTask.Show();
                }
                catch
                {
                }
            };

            hyperlinkButton3.Click += (sender, args) =>
            {
                try
                {
                    // The draft has a fixed subject and recipient and an empty body for the user
                    // to fill in.
                    EmailComposeTask emailComposeTask = new EmailComposeTask();
                    emailComposeTask.Subject = "示例应用 意见反馈";
                    emailComposeTask.Body = "";
                    emailComposeTask.To = "feedback@exampleapp.example";
                    emailComposeTask.Show();
                }
                catch
                {
                }
            };

            string appVersion = Config.Instance().GetAppVersion();
            // The version text is the label, then "V", then the configured version; for example,
            // "1.2" is shown after the label as "V1.2".
            textVersion.Text ="版本："+ "V"+ appVersion;
            ThemeSettings.GetTheme(LayoutRoot, phone);

            hyperlinkButton1.Foreground = ColorDef.OpenFontColor;

            // With a white foreground the title uses the lighter grey 0x66, and otherwise the
            // darker grey 0x33.
            if (ThemeSettings.GetForegroundColor() == Colors.White)
            {
                textTitle.Foreground = new SolidColorBrush(Color.FromArgb(255, 0x66, 0x66, 0x66));
                
            }
            else
            {
                textTitle.Foreground = new SolidColorBrush(Color.FromArgb(255, 0x33, 0x33, 0x33));
            }

        }

        /// <summary>
        /// 覆盖back事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // Cancels the default back navigation so the slide-out can play first; GoBack runs
            // only after it completes, once for presses made while it plays.
            e.Cancel = true;
            // While a slide-out is already playing, further presses stay cancelled and start
            // nothing new.
            if (m_bLeaving)
            {
                return;
            }
            m_bLeaving = true;
            TransitionElement trans = new Microsoft.Phone.Controls.SlideTransition() { Mode = Microsoft.Phone.Controls.SlideTransitionMode.SlideLeftFadeOut };
            var t = trans.GetTransition(this);
            // GoBack runs only when a back entry exists. The flag is cleared in both cases, so a
            // later press can start a new slide-out.
            t.Completed += (s1, e1) =>
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                    t = null;
                    trans = null;
                }
                m_bLeaving = false;
            };
            t.Begin();
        }

        /// <summary>
        /// Opens the Marketplace detail view for a fixed application identifier, discarding any
        /// exception thrown by the task.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.Show();
            }
            catch
            {

            }
        }
    }
}
