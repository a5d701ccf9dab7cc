/*
 * Hosts a four-tab pivot of app categories, game categories and two recommendation lists, and
 * links each tab's view to the page through Init. pivot_SelectionChanged drives tab visibility
 * through IItemsVisible. OnNavigatingFrom and OnNavigatedTo share m_bNav: on a first arrival the
 * id query value picks the starting tab, and on a return the current tab is shown again. Each
 * arrival also registers ChangeThemeAction with the app bar manager, which recolors the category
 * lists for day or night.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using AppMarket.Helpers;
using System.Windows.Media;
using AppMarket.Views;
using Microsoft.Phone.Shell;
using AppMarket.Views.UserControls;

namespace AppMarket
{
    /// <summary>
    /// SecondPage 页面代码页，用于显示 类型、游戏等界面.
    /// </summary>
    public partial class SecondPage : PhoneApplicationPage
    {
        /// <summary>
        /// True from leaving this page until coming back to it; OnNavigatedTo reads it to tell a
        /// return from a first arrival, then resets it.
        /// </summary>
        bool m_bNav = false;
        AppCategory m_appCategory;
        GameCategory m_gameCategory;
        ChineseRecommend m_chineseRecommend;
        MustRecommend m_mustRecommend;
        /// <summary>
        /// Re-reads the four pivot contents with as-casts, so a field of another type stays null
        /// and the checks below skip it; only the two category lists are recolored.
        /// </summary>
        public void ChangeThemeAction()
        {
            Helpers.ThemeSettings.GetTheme(LayoutRoot, phone);
            m_appCategory = (pivot.Items[0] as PivotItem).Content as AppCategory;
            m_gameCategory = (pivot.Items[1] as PivotItem).Content as GameCategory;
            m_chineseRecommend = (pivot.Items[2] as PivotItem).Content as ChineseRecommend;
            m_mustRecommend = (pivot.Items[3] as PivotItem).Content as MustRecommend;

            // IsDay returns a string: "Day" gives black list text, and any other value gives
            // white.
            if (Helpers.ThemeSettings.IsDay() == "Day")
            {
                if (m_appCategory != null)
                   if( m_appCategory.CategoryList != null)
                   m_appCategory.CategoryList.user.Foreground = ColorDef.BlackBrush;

                if (m_gameCategory != null)
                    if (m_gameCategory.CategoryList != null)
                        m_gameCategory.CategoryList.user.Foreground = ColorDef.BlackBrush;
            }
            else
            {
                if (m_appCategory != null)
                    if (m_appCategory.CategoryList != null)
                        m_appCategory.CategoryList.user.Foreground = ColorDef.WhiteBrush;

                if (m_gameCategory != null)
                    if (m_gameCategory.CategoryList != null)
                        m_gameCategory.CategoryList.user.Foreground = ColorDef.WhiteBrush;
            }
        }
        /// <summary>
        /// The pivot items must hold AppCategory, GameCategory, ChineseRecommend and MustRecommend
        /// in that order, because each as-cast result has Init called on it without a null check.
        /// </summary>
        public SecondPage()
        {
            InitializeComponent();
            IconStore.GetInstance().SetDispatcher(Dispatcher);

            Loaded += new RoutedEventHandler(SecondPage_Loaded);
            m_appCategory = (pivot.Items[0] as PivotItem).Content as AppCategory;
            m_appCategory.Init(this);
            m_gameCategory = (pivot.Items[1] as PivotItem).Content as GameCategory;
            m_gameCategory.Init(this);
            m_chineseRecommend = (pivot.Items[2] as PivotItem).Content as ChineseRecommend;
            m_chineseRecommend.Init(this);
            m_mustRecommend = (pivot.Items[3] as PivotItem).Content as MustRecommend;
            m_mustRecommend.Init(this);
            Helpers.ThemeSettings.GetTheme(LayoutRoot, phone);
            // Day mode gives textBlock1 the darker opaque gray (51,51,51); night mode gives the
            // lighter (102,102,102).
            if (App.Mode == Mode.DAY)
                this.textBlock1.Foreground = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            else
                this.textBlock1.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
            this.pivot.UpdateLayout();
        }
        
        /// <summary>
        /// e.Cancel is left false, so the back key still navigates back normally.
        /// </summary>
        protected override void OnBackKeyPress(
        System.ComponentModel.CancelEventArgs e)
        {

        }
        private void SecondPage_Loaded(object sender, RoutedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 2:
                    break;
                case 3:
                    break;
            }
        }

        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            try
            {
                NavigationService.Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
            }
            catch (Exception exception)
            {
            	
            }
        }

        private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
        {
            try
            {
                NavigationService.Navigate(new Uri("/Views/SearchPage.xaml", UriKind.Relative));
            }
            catch (Exception exception)
            {

            }
        }
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            m_bNav = true;
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Re-registered on every arrival, so the app bar's theme switch recolors this page
            // while it is shown.
            App.AppBarManager.ChangeThemeAction = new Action(ChangeThemeAction);

            // The QueryString indexer throws when the id key is absent, so callers must supply it.
            string strID = NavigationContext.QueryString["id"];
            // On a return the selection is unchanged and no SelectionChanged fires, so the current
            // view is shown here instead.
            if (m_bNav)
            {
                switch (pivot.SelectedIndex)
                {
                    case 0:
                        m_appCategory.ShowPage();
                        break;
                    case 1:
                        m_gameCategory.ShowPage();
                        break;
                    case 2:
                        m_chineseRecommend.ShowPage();
                        break;
                    case 3:
                        m_mustRecommend.ShowPage();
                        break;
                }
                m_bNav = false;
            }
            else
            {
                // For example, "2" selects ChineseRecommend, and the changed selection makes
                // pivot_SelectionChanged show it; values outside "0" to "3" keep the default tab.
                if (strID == "1")
                {
                    pivot.SelectedIndex = 1;
                }
                else if (strID == "0")
                {
                    pivot.SelectedIndex = 0;
                }
                else if (strID == "2")
                {
                    pivot.SelectedIndex = 2;
                }
                else if (strID == "3")
                {
                    pivot.SelectedIndex = 3;
                }
            }
        }

        private void Pivot_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The content of each pivot item must implement IItemsVisible, or the direct cast throws.
        /// A removed or added item is handled only when it is alone in its list, and the outgoing
        /// view is hidden before the incoming one is shown.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 1)
            {
                PivotItem pivotItem = (PivotItem)e.RemovedItems[0];
                if (pivotItem != null)
                {
                    IItemsVisible page = (IItemsVisible)pivotItem.Content;
                    if (page != null)
                    {
                        page.HidePage();
                    }
                }
            }
            if (e.AddedItems.Count == 1)
            {
                PivotItem pivotItem = (PivotItem)e.AddedItems[0];
                if (pivotItem != null)
                {
                    IItemsVisible page = (IItemsVisible)pivotItem.Content;
                    if (page != null)
                    {
                        page.ShowPage();
                    }
                }
            }
        }
        public GameCategory GameCategory
        {
            get { return this.m_gameCategory; }
        }
    }
}
