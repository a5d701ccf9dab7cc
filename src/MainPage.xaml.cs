/*
 * Main page of the app. On its first arrival it builds four pivot tabs, and after that it tells
 * each tab's PageItem when it becomes visible or hidden. Switching tabs hides the tab being left
 * and shows the one entered, and each arrival at the page shows the selected tab again. The back
 * key first leaves the category tab's sub page and otherwise asks before leaving. The application
 * bar items navigate to other pages or step the category tab back.
 */
namespace AppMarket
{
    using System;
    using System.ComponentModel;
    using System.Net.NetworkInformation;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        ~MainPage()
        {
        }

        private RecommendPage m_recommendPage;
        private CategoryPage  m_categoryPage;
        private TagPage       m_tagPage;
        private NewResourcePage m_newPage;
        private DailyRecommendPage m_dailyPage;
        private bool m_bInit = false;

        /// <summary>
        /// Only warns with a message box and stops nothing when no network is available.
        /// </summary>
        private void CheckNetwork()
        {
            if(NetworkInterface.GetIsNetworkAvailable()==false)
            {
                MessageBox.Show("没有连接网络!");
            }
        }

        /// <summary>
        /// The order of the Add calls fixes the tab indexes: category is 0, new 1, recommend 2 and
        /// ranking 3. OnBackKeyPress depends on the category tab being index 0.
        /// </summary>
        private void Initialize()
        {
            m_recommendPage = new RecommendPage(this, new SubjectList { app = new System.Collections.ObjectModel.ObservableCollection<Subject>(), game = new System.Collections.ObjectModel.ObservableCollection<Subject>() }, null, null);
            m_categoryPage  = new CategoryPage(null, this);
            m_newPage       = new NewResourcePage(null, this);
            m_tagPage       = new TagPage(null, this);

            PivotItem categoryItem   = new PivotItem();
            categoryItem.Header      = "专题分类";
            categoryItem.Content     = m_categoryPage;
            this.pivot.Items.Add(categoryItem);

            PivotItem newItem   = new PivotItem();
            newItem.Header      = "最新分享";
            newItem.Content     = m_newPage;
            this.pivot.Items.Add(newItem);

            PivotItem recommendItem   = new PivotItem();
            recommendItem.Header      = "精品聚焦";
            recommendItem.Content     = new PageItem(null, this) { Children = { m_recommendPage } }; // each tab is a PageItem
            this.pivot.Items.Add(recommendItem);

            PivotItem rankingItem   = new PivotItem();
            rankingItem.Header      = "排行榜";
            rankingItem.Content     = m_tagPage;
            this.pivot.Items.Add(rankingItem);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            try
            {
                // On the category tab with a sub page open, the back press is cancelled and the
                // tab returns to page 0. Otherwise the user is asked to confirm, and any answer
                // but OK cancels leaving.
                if (this.pivot.SelectedIndex == 0 && m_categoryPage.IsShowSubPage())
                {
                    e.Cancel = true;
                    m_categoryPage.SwitchPage(0);
                }
                else
                {
                    if (MessageBox.Show("确定要退出吗？", "WP7应用汇", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Runs after e.Cancel is decided, even when the code above throws, since the catch
            // swallows the exception.
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Both casts need each pivot item's Content to be a PageItem; any other type throws
        /// InvalidCastException. Only changes of exactly one item on each side are handled.
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 1)
            {
                PivotItem pivotItem = (PivotItem)(e.RemovedItems[0]);
                if (pivotItem != null)
                {
                    PageItem pageItem   = (PageItem)(pivotItem.Content);
                    pageItem.HidePage();
                }
            }

            if (e.AddedItems.Count == 1)
            {
                PivotItem pivotItem = (PivotItem)e.AddedItems[0];
                if (pivotItem != null)
                {
                    PageItem pageItem   = (PageItem)(pivotItem.Content);
                    pageItem.ShowPage();
                }
            }
        }

        private void ApplicationBarMenuItem_GuessLike(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/GuessLike.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SearchPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Update(object sender, EventArgs e)
        {
            // The page navigates only when an update is known; otherwise the user gets a message
            // and stays.
            if (!Update.Instance().HasUpdate())
            {
                MessageBox.Show("无可用更新!");
                return;
            }

            this.NavigationService.Navigate(new Uri("/UpdatePage.xaml", UriKind.Relative));
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // m_bInit makes the tabs be built only once, however often the page is navigated to.
            // The icon store is given the dispatcher before Initialize creates the pages.
            if (m_bInit == false)
            {
                IconStore.GetInstance().SetDispatcher(this.Dispatcher);

                Initialize();
                m_bInit = true;
            }

            // This is queued on the dispatcher, so it runs after OnNavigatedTo returns and the
            // tabs exist. It also shows the current tab again when the user returns from another
            // page.
            this.Dispatcher.BeginInvoke(() =>
            {
                PivotItem pivotItem = (PivotItem)(pivot.SelectedItem);
                if (pivotItem != null)
                {
                    PageItem pageItem = (PageItem)(pivotItem.Content);
                    pageItem.ShowPage();
                }
            }
            );
        }

        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SettingPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            // Returns the category tab to page 0 whichever tab is selected.
            m_categoryPage.SwitchPage(0);
        }

        /// <summary>
        /// The bbs address is added to the query string escaped.
        /// </summary>
        private void ApplicationBarMenuItem_About(object sender, EventArgs e)
        {
            string strBaseURL = Config.Instance().GetBbsURL();
            string strURI     = "/AboutPage.xaml?bbs=" + Uri.EscapeDataString(strBaseURL);
            this.NavigationService.Navigate(new Uri(strURI, UriKind.Relative));
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ClickApplication_Completed(object sender, EventArgs e)
        {
            // Stop returns the storyboard's animated properties to the values they had before it
            // began.
            ClickApplication.Stop();
        }
    }
}
