/*
 * Shows the about screen. OnNavigatedTo reads the "bbs" query value to decide whether the forum
 * row appears, and the Loaded handler fills in the version from Config. Leaving the page is
 * intercepted: OnNavigatingFrom cancels the navigation, stores its arguments and plays
 * MyTransitionOut. MyTransitionOut_Completed then replays that navigation with m_bNavFrom set, so
 * the second attempt goes through. The hyperlink handlers open the phone's browser or email
 * composer and swallow any exception this raises.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;

namespace AppMarket
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            NavigationService.GoBack(); 
        }

        private string m_strBbs = "";
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            m_strBbs = NavigationContext.QueryString["bbs"];
            // An empty value collapses both the forum link and its label; any other value becomes
            // the link's text.
            if (m_strBbs.Length == 0)
            {
                hyperlinkButtonBbs.Visibility = Visibility.Collapsed;
                textBlockBbs.Visibility = Visibility.Collapsed;
            }
            else
            {
                hyperlinkButtonBbs.Visibility = Visibility.Visible;
                textBlockBbs.Visibility = Visibility.Visible;
                hyperlinkButtonBbs.Content = m_strBbs;
            }
            // Cleared on every arrival so the next departure is animated again, even after a
            // replayed navigation set it.
            m_bNavFrom = false;
            MyTransitionIn.Begin();
        }
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only a first attempt is held back: refreshes, URIs starting with "app:" and the
            // navigation replayed after the animation pass straight through.
            if (m_bNavFrom == false && e.NavigationMode != NavigationMode.Refresh && e.Uri.OriginalString.Substring(0, 4) != "app:")
            {
                m_eArgs = e;
                e.Cancel = true;
                MyTransitionOut.Begin();
            }
            
            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Arguments of the held-back navigation, read by MyTransitionOut_Completed to replay it.
        /// </summary>
        private NavigatingCancelEventArgs m_eArgs;
        bool m_bNavFrom = false;
        private void MyTransitionOut_Completed(object sender, EventArgs e)
        {
            // Set before replaying so OnNavigatingFrom lets the repeated navigation through
            // instead of cancelling it again.
            m_bNavFrom = true;
            // Only back, forward and new navigations are replayed; any other mode leaves the page
            // where it is.
            if (m_eArgs.NavigationMode == NavigationMode.Back)
            {
                NavigationService.GoBack();
            }
            else if (m_eArgs.NavigationMode == NavigationMode.Forward)
            {
                NavigationService.GoForward();
            }
            else if (m_eArgs.NavigationMode == NavigationMode.New)
            {
                NavigationService.Navigate(m_eArgs.Uri);
            }
        }

        private void hyperlinkButton1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask web = new WebBrowserTask();
                web.URL = "http://weibo.com/example-author";
                web.Show();
            }
            catch(System.Exception)
            {}
        }
        private void hyperlinkButton2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailComposeTask email = new EmailComposeTask();
                email.To = "feedback@appmarket.example";
                email.Subject = "wp7应用汇";
                email.Show();
            }
            catch(System.Exception)
            {}
        }

        private void hyperlinkButton3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask web = new WebBrowserTask();
                web.URL = Config.Instance().GetBbsURL();
                web.Show();
            }
            catch (System.Exception)
            { }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            string strVersion = Config.Instance().GetVersion();
            Version.Text = strVersion;
        }

    }
}
