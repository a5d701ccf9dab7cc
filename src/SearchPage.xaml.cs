/*
 * Lets the user search the catalog. The typed text becomes a ResourceView drawn on a fresh canvas
 * below the box. A search runs whenever the box loses focus with new text, or with the same text
 * after a failed request, and pressing Enter moves focus away to trigger it. Menu items open the
 * about, settings, download and update pages. As on the about page, each departure is cancelled,
 * MyTransitionOut plays, and the navigation is then replayed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using System.Net.Browser;
using System.Windows.Navigation;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace AppMarket
{
    public partial class SearchPage : PhoneApplicationPage
    {
        public SearchPage()
        {
            InitializeComponent();
        }

        private void ApplicationBarMenuItem_About(object sender, EventArgs e )
        {
            // The forum address is escaped so it survives as one query value; the about page hides
            // its forum row when that value is empty.
            string strAbout = "/AboutPage.xaml?bbs=" + Uri.EscapeDataString(Config.Instance().GetBbsURL());
            NavigationService.Navigate(new Uri(strAbout,UriKind.Relative)); 
        }

        /// <summary>
        /// The current results view and the canvas it draws on; both are replaced together on each
        /// new search.
        /// </summary>
        ResourceView m_curView;
        Canvas m_canvas;
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            m_bNavFrom = false;

            MyTransitionIn.Begin();

            // Returning to the page redisplays the existing results rather than searching again.
            if (m_curView != null)
            {

                m_curView.Display();
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Same gate as the about page: refreshes, "app:" URIs and the replayed navigation are
            // not held back.
            if (m_bNavFrom == false && e.NavigationMode != NavigationMode.Refresh && e.Uri.OriginalString.Substring(0,4) != "app:")
            {
                m_eArgs = e;
                e.Cancel = true;
                MyTransitionOut.Begin();
            }
            
            base.OnNavigatingFrom(e);
        }

        private NavigatingCancelEventArgs m_eArgs;
        bool m_bNavFrom = false;
        private void MyTransitionOut_Completed(object sender, EventArgs e)
        {
            // Set first so the replayed navigation passes OnNavigatingFrom; OnNavigatedTo clears
            // it again.
            m_bNavFrom = true;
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

        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/SettingPage.xaml", UriKind.Relative));
        }

        private void MyTransitionIn_Completed(object sender, EventArgs e)
        {
            // The box gets focus only while no search has been run yet.
            if (null == m_curView)
            {
                textBox.Focus();
            }
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

        private void ApplicationBarMenuItem_DownloadMgr(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/DownloadPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Update(object sender, EventArgs e)
        {
            // With no update available only a message box is shown; otherwise the update page
            // opens.
            if (Update.Instance().HasUpdate() == false)
            {
                MessageBox.Show("无可用更新!");
            }
            else
            {
                NavigationService.Navigate(new Uri("/UpdatePage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Text of the last search, which textBox_LostFocus compares against to avoid repeating an
        /// identical search.
        /// </summary>
        private string m_strText = "";
        private void ShowResourceInfo()
        {
            m_strText = textBox.Text;
            // Tearing down the old view includes unhooking its click handler, so the discarded
            // view no longer starts ClickApplication.
            if (m_canvas != null)
            {
                m_curView.OnClickApplication -= new ResourceView.ClickApplicationHandler(ResView_OnClickApplication);
                ContentPanel.Children.Remove(m_canvas);
                m_canvas = null;
                m_curView = null;

            }
            m_canvas = new Canvas();
            // A failure while positioning or sizing is swallowed, and the canvas is added anyway.
            try
            {
                Canvas.SetTop(m_canvas, textBox.Height);
                Canvas.SetLeft(m_canvas, 0);
                m_canvas.Width = ContentPanel.Width;
                m_canvas.Height = ContentPanel.ActualHeight - textBox.Height;
            }
            catch (System.Exception)
            { }
            ContentPanel.Children.Add(m_canvas);

            m_curView = new ResourceView(true, null, this, m_canvas, false, 7, textBox.Text, true,true,"se");
            m_curView.OnClickApplication += new ResourceView.ClickApplicationHandler(ResView_OnClickApplication);
            // Initialize, UpdateLayout and Display run in this order, using the canvas size set
            // above.
            m_curView.Initialize();
            m_curView.UpdateLayout(m_canvas.Width, m_canvas.Height);
            m_curView.Display();
        }

        private void ResView_OnClickApplication(object sender, EventArgs e)
        {
            ClickApplication.Begin();
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (textBox.Text.Length == 0)
            {
                return;
            }
            // On the first search m_strText is still empty, so the text comparison is true and the
            // still-null m_curView is never asked. After that, unchanged text is searched again
            // only if the last request failed.
            if (textBox.Text != m_strText || m_curView.IsRequestError())
            {
                ShowResourceInfo();
            }
            
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if(textBox.Text.Trim().Length != 0)
                {
                    // Moving focus away from the box raises textBox_LostFocus, which runs the
                    // search; blank or whitespace-only text does nothing.
                    this.Focus();
                }
            }
        }

    }
}
