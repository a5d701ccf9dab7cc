/*
 * Shows the pending update's title, version and description lines and opens its Marketplace entry
 * on request. A navigation away is first cancelled so MyTransitionOut can play. When the
 * transition completes, m_bNavFrom is set and the saved navigation is replayed, which then passes
 * OnNavigatingFrom without being stopped. The update data comes from the Update singleton, or from
 * the application state when the singleton has none.
 */
namespace AppMarket
{
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Microsoft.Phone.Tasks;

    public partial class UpdatePage : PhoneApplicationPage
    {
        UpdateInfo    m_updateInfo;
        NavigatingCancelEventArgs m_eArgs = null;
        bool          m_bNavFrom = false;

        public UpdatePage()
        {
            InitializeComponent();
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Reset on each arrival so the next departure is again held back for the outgoing
            // transition.
            m_bNavFrom = false;
            MyTransitionIn.Begin();
            LoadData();
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (!m_bNavFrom)
            {
                // Refresh navigations and targets whose URI starts with "app:" leave at once,
                // without the transition.
                if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Refresh
                    && e.Uri.OriginalString.Substring(0, 4) != "app:")
                {
                    m_eArgs = e;
                    e.Cancel = true;
                    MyTransitionOut.Begin();
                }
            }

            base.OnNavigatingFrom(e);
        }

        private void MyTransitionOut_Completed(object sender, EventArgs e)
        {
            m_bNavFrom = true;

            // Only Back, Forward and New are replayed; with any other mode the page stays after
            // the animation.
            if (m_eArgs.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                this.NavigationService.GoBack();
            }
            else if (m_eArgs.NavigationMode == System.Windows.Navigation.NavigationMode.Forward)
            {
                this.NavigationService.GoForward();
            }
            else if (m_eArgs.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                this.NavigationService.Navigate(m_eArgs.Uri);
            }
        }

        /// <summary>
        /// If the singleton has no update info, the copy kept in PhoneApplicationService state is
        /// used, which survives the app being deactivated and restored. With neither source the
        /// fields keep their loaded values and the method returns.
        /// </summary>
        private void LoadData()
        {
            m_updateInfo = Update.Instance().GetUpdateInfo();
            if (m_updateInfo == null)
            {
                if (PhoneApplicationService.Current.State.ContainsKey("Update"))
                {
                    m_updateInfo = (UpdateInfo)PhoneApplicationService.Current.State["Update"];
                }
                else
                {
                    return;
                }
            }

            Title.Text   = m_updateInfo.title;
            Version.Text = m_updateInfo.version;

            this.listBox.Items.Clear();
            for (int i = 0; i < m_updateInfo.desc.Length; i++)
            {
                this.listBox.Items.Add(m_updateInfo.desc[i]);
            }

            // Saved each time so a later LoadData without singleton data can still show the
            // update.
            PhoneApplicationService.Current.State["Update"] = m_updateInfo;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                // appid is given to the Marketplace task as the content id, and any exception from
                // building or showing the task is ignored.
                marketplaceDetailTask.ContentIdentifier =m_updateInfo.appid;
                marketplaceDetailTask.Show();
            }
            catch (Exception)
            {
            }
        }
    }
}
