/*
 * Shows the resources of one subject. On load it reads the subject's name, date, view count, id
 * and description from the query string and puts a header control first in the list. The rest of
 * the list comes from a static per-subject cache, or on a miss from a request to
 * SubjectResourceHelper, whose OnCompleted and OnError callbacks return through the Dispatcher.
 * Tapping an item opens a detail page, tapping its add button opens the Marketplace detail task,
 * and both log a click statistic. The page keeps its colors in step with the day or night theme.
 */
namespace AppMarket
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Collections.Generic;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Tasks;


    using Microsoft.Phone.Shell;

    using Coding4Fun.Phone.Controls;

    public partial class SubjectResourcePage : PhoneApplicationPage, IRequestSubjectResource
    {
        int m_nSubjectID;
        /// <summary>
        /// Shared by all instances, so revisiting a subject shows the stored list without a new
        /// request. This class only adds or replaces entries.
        /// </summary>
        static Dictionary<int, ResourceInfo[]> sm_IdToResInfo = new Dictionary<int, ResourceInfo[]>();

        /// <summary>
        /// Created in LayoutRoot_Loaded. ChangeThemeAction dereferences it, so that action must not
        /// run before the page has loaded.
        /// </summary>
        SubjectResourcePageHeaderCtrl m_Ctrl;
        public void ChangeThemeAction()
		{
			Helpers.ThemeSettings.GetTheme(LayoutRoot, phone);
			// IsDay returns a string, and any value other than "Day" is treated as night.
			if (Helpers.ThemeSettings.IsDay() != "Day")
            {
                m_Ctrl.user.Foreground = new SolidColorBrush(Colors.White);
                subTitle.Foreground = ColorDef.AppSubDesBackgroundBrushInNight;
            }
            else
            {
                m_Ctrl.user.Foreground = new SolidColorBrush(Colors.Black);
                subTitle.Foreground = ColorDef.AppSubDesBackgroundBrushInDay;
            }

            // Copies the header's brush so that the list's user element matches it.
            subjectResourceList.user.Foreground = m_Ctrl.user.Foreground;
		}

        public SubjectResourcePage()
        {
            InitializeComponent();

            if (Helpers.ThemeSettings.IsDay() != "Day")
            {
                subTitle.Foreground = ColorDef.SubNameInNight;
            }
            else
            {
                subTitle.Foreground = ColorDef.SubNameInDay;
            }

			// Makes this page the target of the app-wide theme change, replacing whatever handler
			// was set before.
			App.AppBarManager.ChangeThemeAction = ChangeThemeAction;

            subjectResourceList.OnAddBtnClicked += new SubjectResourceList.AddBtnClickedHandler(SubjectResourceList_OnAddBtnClicked);
            subjectResourceList.OnClicked += new SubjectResourceList.ClickedHandler(SubjectResourceList_OnClicked);

			Helpers.ThemeSettings.GetTheme(this.LayoutRoot, phone);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // When leaving by Back to a SubjectPage, re-applies that page's theme, which may have
            // changed while this page was shown.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                SubjectPage subjectPage = e.Content as SubjectPage;
                if (null != subjectPage)
                {
                    subjectPage.ChangeThemeAction();
                }
            }
        }

        private void SubjectResourceList_OnClicked(object sender, ResourceListEventArgs e)
        {
            try
            {
                // Builds a relative URI. Price, version and app name are escaped, while app ID,
                // level and free flag are appended as they are.
                string szNavigationURL =
                        "/Views/ResourceDetailPage.xaml?guid=" +
                        e.ItemData.m_strAppID + "&level=" + e.ItemData.m_nLevel +
                        "&price=" + Uri.EscapeDataString(e.ItemData.m_strPrice) +
                        "&free=" + e.ItemData.m_nFree;
                szNavigationURL += "&version=" + Uri.EscapeDataString(e.ItemData.m_strVersion);
                szNavigationURL += "&appname=" + Uri.EscapeDataString(e.ItemData.m_strApplicationNameValue);
                NavigationService.Navigate(new Uri(szNavigationURL, UriKind.Relative));

                // The click is reported only if Navigate did not throw. Any exception ends the
                // handler silently.
                string szFrom = "srpcl" + Convert.ToString(e.ItemData.m_uResourceID);
                StatReport.Instance().StatClick(szFrom);
            }
            catch (Exception)
            {
                return;
            }
        }

        void SubjectResourceList_OnAddBtnClicked(object sender, ResourceInstallEventArgs e)
        {
            try
            {
                MarketplaceDetailTask marketPlace = new MarketplaceDetailTask();
                marketPlace.ContentIdentifier = e.AppID;
                marketPlace.ContentType = MarketplaceContentType.Applications;
                marketPlace.Show();

                string szFrom = "srpcladd" + e.AppID;
                StatReport.Instance().StatClick(szFrom);
            }
            catch (Exception)
            {
            }
        }

        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            try
            {
                NavigationService.Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
                return;
            }
        }

        private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
        {
            try
            {
                NavigationService.Navigate(new Uri("/Views/SearchPage.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
                return;
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // Cancels the default back navigation so that the turnstile out-animation plays first.
            // GoBack runs from Completed, and only if there is a page to return to.
            e.Cancel = true;

            TransitionElement trans = new TurnstileTransition { Mode = TurnstileTransitionMode.BackwardOut };
            ITransition t = trans.GetTransition(this);
            t.Completed += (s1, e1) =>
            {
                // Drops the captured references once the transition has finished.
                t = null;
                trans = null;

                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            };
            t.Begin();
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with the removal in LayoutRoot_Unloaded, so the icon store stops calling a
            // page that has left the tree.
            IconStore.GetInstance().OnSIconDownloadCompleted += new IconStore.SIconDownloadCompleteEventHandler(SubjectResourcePage_OnSIconDownloadCompleted);

            //get subject detail passed as QueryString args
            var name = NavigationContext.QueryString["name"];
            var date = NavigationContext.QueryString["date"];
            var viewnum = NavigationContext.QueryString["viewnum"];
            var id = NavigationContext.QueryString["id"];
            var desc = NavigationContext.QueryString["desc"];

            // Every query key read above must be present, because the indexer throws on a missing
            // key, and id must parse as an Int32.
            m_nSubjectID = Convert.ToInt32(id);

            m_Ctrl = new SubjectResourcePageHeaderCtrl(
                        name, date, viewnum, desc);
            m_Ctrl.user.Foreground = new SolidColorBrush(Helpers.ThemeSettings.GetForegroundColor());
            // Clearing first keeps a repeated Loaded from adding a second header and a second copy
            // of the items.
            subjectResourceList.RemoveAll();
            subjectResourceList.AppendItem(m_Ctrl);

            ResourceInfo[] listRes;
            if (sm_IdToResInfo.TryGetValue(m_nSubjectID, out listRes))
            {
                progressBar.Visibility = System.Windows.Visibility.Collapsed;
                subjectResourceList.Visibility = System.Windows.Visibility.Visible;
                LoadData(listRes);
            }
            else
            {
                progressBar.Visibility = System.Windows.Visibility.Visible;
                subjectResourceList.Visibility = System.Windows.Visibility.Collapsed;
                SubjectResourceHelper.Instance.RequestResource(m_nSubjectID, this);
            }
        }

        private void LayoutRoot_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same target and method removes the one added in
            // LayoutRoot_Loaded.
            IconStore.GetInstance().OnSIconDownloadCompleted -= new IconStore.SIconDownloadCompleteEventHandler(SubjectResourcePage_OnSIconDownloadCompleted);
        }

        void SubjectResourcePage_OnSIconDownloadCompleted(object sender, IconDownloadCompleteEventArgs e)
        {
            subjectResourceList.ResetItemImage(e.strGuid);
        }

        public void OnError(int nSubId, Exception e)
        {
            // The callback may arrive off the UI thread, so UI work is marshalled through the
            // Dispatcher. Nothing is cached on error, so the next load sends the request again.
            Dispatcher.BeginInvoke(() =>
            {
                progressBar.Visibility = Visibility.Collapsed;
                MessageBox.Show("连接服务器错误");
            });
        }

        void LoadData(ResourceInfo[] listRes)
        {
            for (int i = 0; i < listRes.Length; ++i)
            {
                ResourceInfo item = listRes[i];

                ResourceViewItemData itemData = new ResourceViewItemData(true);
                itemData.m_applicationName = item.name;
                itemData.m_uResourceID = item.id;
                itemData.m_strPublisher = item.publisher;
                itemData.m_strVersion = item.version;
                itemData.m_strFileSize = item.size;
                itemData.m_strPrice = item.price;
                itemData.System = item.system;
                itemData.m_nLanguage = item.language;
                itemData.m_strSubDesc = item.subdesc;
                // Remaps the server's free code: 0 becomes 1, 2 becomes 0, and any other value
                // becomes 2. For example, a resource with free 1 gets m_nFree 2.
                if (item.free == 0)
                {
                    itemData.m_nFree = 1;
                }
                else if (item.free == 2)
                {
                    itemData.m_nFree = 0;
                }
                else
                {
                    itemData.m_nFree = 2;
                }

                itemData.m_nLevel = item.level;
                itemData.m_strIcon = item.picurl;
                itemData.m_strAppID = item.appid;

                subjectResourceList.AppendItem(itemData);
            }

            // 在列表最后加个canvas，保证最后一项能被向上移
            Canvas cv = new Canvas();
            cv.Height = 72;
            subjectResourceList.AppendItem(cv);
        }

        public void OnCompleted(int nSubId, ResourceInfo[] listRes)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progressBar.Visibility = Visibility.Collapsed;
                subjectResourceList.Visibility = System.Windows.Visibility.Visible;

                // Keyed by the callback's nSubId rather than m_nSubjectID. Storing the array
                // before loading lets a later visit to the same subject take the cached path in
                // LayoutRoot_Loaded, and a repeat result for that id overwrites the entry.
                sm_IdToResInfo[nSubId] = listRes;
                LoadData(listRes);
            });
        }
    }
}
