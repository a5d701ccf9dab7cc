/*
 * Shows a list of resources for the search key passed in the page's query string, under the title
 * passed with it. Each key's Canvas and ResourceView are kept in static maps, so returning to the
 * same key re-adds the existing canvas and calls Display again instead of building and
 * initialising a new view. The page registers its theme callback with the shared app bar manager
 * and, when navigating back to a SecondPage, asks that page to recolour itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
 
namespace AppMarket.Views
{
    public partial class ApplicationDisplayPage : PhoneApplicationPage
    {
        ResourceView resView;

        Canvas m_canvas;

        string m_strSearchKey;

        /// <summary>
        /// Reapplies the current theme to the page; once registered in the constructor, it runs
        /// from the app bar's day/night toggle.
        /// </summary>
        public void ChangeThemeAction()
        {
            AppMarket.Helpers.ThemeSettings.GetTheme(this.LayoutRoot, this.phone);
        }

        public ApplicationDisplayPage()
        {
            InitializeComponent();
            // Assigning replaces any callback an earlier page set, so the most recently
            // constructed page receives theme changes.
            App.AppBarManager.ChangeThemeAction = new System.Action(ChangeThemeAction);
            AppMarket.Helpers.ThemeSettings.GetTheme(this.LayoutRoot, this.phone);
            if (App.Mode == Mode.DAY)
            {
                this.textTitle.Foreground = ColorDef.AppNameColorInDay;
            }
            else
            {
                this.textTitle.Foreground = ColorDef.AppNameColorInNight;
            }
        }

        static Dictionary<string, Canvas> s_mapKeyToCanvas = new Dictionary<string, Canvas>();
        static Dictionary<Canvas, AppMarket.ResourceView> s_mapCanvasToView = new Dictionary<Canvas, AppMarket.ResourceView>();
        ResourceView m_resView;
        NavigatingCancelEventArgs m_eArgs;
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The cached canvas is detached on leaving because an element can have only one
            // parent, and a later visit, possibly on a new page instance, adds it again.
            this.ContentPanel.Children.Remove(m_canvas);

            if (e.NavigationMode == NavigationMode.Back)
            {
                //更改主界面字体样式
                SecondPage page = e.Content as SecondPage;
                if (page != null)
                {
                    page.ChangeThemeAction();
                }
            }
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
           
            base.OnNavigatedTo(e);
            // Both query keys are required; the indexer throws if either is missing.
            m_strSearchKey = NavigationContext.QueryString["SearchKey"];
            this.textTitle.Text = NavigationContext.QueryString["Title"];

            ShowResourceInfo();
        }
        void ShowResourceInfo()
        {
            //移除画布
            if (m_canvas != null)
            {
                this.ContentPanel.Children.Remove(m_canvas);
            }

            //页面恢复,重新加载资源
            Canvas canvasView;
            // On the first visit for a key, this builds a canvas the size of the content panel,
            // creates and initialises its view, and caches both.
            if (!s_mapKeyToCanvas.TryGetValue(m_strSearchKey, out canvasView))
            {
                canvasView = new Canvas();
                Canvas.SetTop(canvasView, 0);
                Canvas.SetLeft(canvasView, 0);

                canvasView.Width = ContentPanel.ActualWidth;
                canvasView.Height = ContentPanel.ActualHeight;
                this.ContentPanel.Children.Add(canvasView);

                resView = new ResourceView(true, null, this, canvasView, true, 9, m_strSearchKey, true, true, "ad", null);

                s_mapCanvasToView[canvasView] = resView;
                s_mapKeyToCanvas[m_strSearchKey] = canvasView;
                resView.Initialize();

            }
            else
            {
                this.ContentPanel.Children.Add(canvasView);
            }

            // Display runs on every visit, for both new and cached views.
            s_mapCanvasToView[canvasView].Display();
            m_resView = s_mapCanvasToView[canvasView];

            // 每次结束到这里进行字体颜色的切换
            m_resView.m_appList.TextForeColor = new System.Windows.Media.SolidColorBrush(AppMarket.Helpers.ThemeSettings.GetForegroundColor());
            this.m_canvas = canvasView;
        }

        private void ContentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the canvas filling the panel and passes the new size to the view so it can lay
            // itself out again.
            Canvas.SetLeft(m_canvas,0);
            Canvas.SetTop(m_canvas,0);
            m_canvas.Width = e.NewSize.Width;
            m_canvas.Height = e.NewSize.Height;
            m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
        }
    }
}
