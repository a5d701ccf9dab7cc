/*
 * Shows one app market category list in a Canvas, with a progress bar while loading and an
 * animated message on failure. The host page calls Init first, which builds the message and
 * progress bar and hooks size and icon events. ShowPage or SetCategoryPageItemData then creates a
 * CategoryList and asks CategoryRequestManager for that category's items. The manager answers
 * through OnRequestCompleted or OnRequestError, which switch to the UI thread, update state
 * through SetState, and fill the list. m_nCategoryID and m_curEnum together decide whether a
 * response is still wanted and whether FlushData retries, and clicking an item navigates the host
 * page.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Device.Location;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using AppMarket.Helpers;
using AppMarket.Views.UserControls;

namespace AppMarket
{
    /// <summary>
    /// 分类页面（注意：“分类”一个概念）
    /// </summary>
    public class AppCategory : Canvas, IRequestCategoryCallback, IItemsVisible
    {
        private bool isNavTo=false;
        /// <summary>
        /// Holds the items from the last completed request, which LoadDataFromCategory copies into
        /// the list.
        /// </summary>
        private CategoryItem[] m_categoryItem = null;
        /// <summary>
        /// Host page whose NavigationService is used when an item is clicked; set by Init.
        /// </summary>
        private PhoneApplicationPage m_page;

        /// <summary>
        /// Loading, Complete, Error or Unkown; SetState is the usual way to change it, because it
        /// also updates what is visible.
        /// </summary>
        private RequestEnum m_curEnum = RequestEnum.RequestEnum_Unkown; //当前分类的获取数据的状态
        private CategoryList m_curCategoryList = null;  //当前显示的分类
        /// <summary>
        /// Starts at 0, so a first request for category 0 takes the same-ID branch in
        /// SetCategoryPageItemData.
        /// </summary>
        private int m_nCategoryID; //当前显示的分类ID  

        public int CategoryId { get; set; } 
        /// <summary>
        /// 提示文字
        /// </summary>
        private TextBlock m_text = new TextBlock();
        /// <summary>
        /// 进度条
        /// </summary>
        private PerformanceProgressBar m_progBar = new PerformanceProgressBar();


        public AppCategory()
        {
        }

        /// <summary>
        /// Each call subscribes the Loaded, icon-download and SizeChanged handlers again and adds
        /// the layout children anew. It must run before any SetState call, because SetState reads
        /// the ScaleTransform that InitLayout attaches to m_text.
        /// </summary>
        public void Init(PhoneApplicationPage page)
        {
            m_page = page;
            Loaded += AppCategory_Loaded;
            IconStore.GetInstance().OnCategoryIconDownloadCompleted += new IconStore.CategoryIconDownloadCompletedEventHandler(CategoryPage_OnDownloadCompleted);
            SizeChanged += new SizeChangedEventHandler(CategoryPage_SizeChanged);
            InitCategoryPage();
        }

        void AppCategory_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设置对应ID分类的数据
        /// </summary>
        /// <param name="nid"></param>
        public void SetCategoryPageItemData(int nid)
        {
            // When the ID is already current, no new list is built. A new request is sent only if
            // the last one failed or never started, so repeated calls during Loading or after
            // Complete do nothing.
            if (m_nCategoryID == nid)
            {
                if ((m_curEnum == RequestEnum.RequestEnum_Error)
                    || (m_curEnum == RequestEnum.RequestEnum_Unkown))
                {
                    SetState(RequestEnum.RequestEnum_Loading);
                    CategoryRequestManager.GetInstance().RequestCategory("2.0", nid, this);
                }
                return;
            }

            // A different ID gets a fresh list, and the state is reset to Unkown so that callbacks
            // for the old ID are ignored by the ID check.
            m_curCategoryList = new CategoryList();
            m_curCategoryList.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            m_curCategoryList.OnClickEvent += new CategoryList.ClickEventHandler(CategoryList_OnClickEvent);
            m_nCategoryID = nid;
            m_curEnum = RequestEnum.RequestEnum_Unkown;

            Canvas.SetLeft(m_curCategoryList, 0);
            Canvas.SetTop(m_curCategoryList, 0);
            // Sized from the current actual size, which may still be zero before layout;
            // CategoryPage_SizeChanged resizes it later.
            m_curCategoryList.Height = this.ActualHeight;
            m_curCategoryList.Width = this.ActualWidth;
            try
            {
                this.Children.Add(m_curCategoryList);
            }
            catch (Exception e)
            {

            }
            

            // Because m_curEnum was just set to Unkown, a new ID always starts a request here.
            if ((m_curEnum == RequestEnum.RequestEnum_Error)
                || (m_curEnum == RequestEnum.RequestEnum_Unkown))
            {
                SetState(RequestEnum.RequestEnum_Loading);
                CategoryRequestManager.GetInstance().RequestCategory("2.0", nid, this);
            }
            else
            {
                SetState(m_curEnum);
            }
            m_curCategoryList.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());

        }

        #region IRequestCategoryCallback 成员

        public void OnRequestError(string strVersion, int nCategoryID, Exception e)
        {
            // The callback may come from another thread, so the work is posted to the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                // A response is applied only while it matches the shown category and that category
                // is still loading, so a stale or repeated response changes nothing.
                if (m_nCategoryID == nCategoryID)
                    if (m_curEnum == RequestEnum.RequestEnum_Loading)
                    {
                        SetState(RequestEnum.RequestEnum_Error);
                    }
            });
        }

        public void OnRequestCompleted(string strVersion, int nCategoryID, CategoryItem[] items)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (m_nCategoryID == nCategoryID)
                    if (m_curEnum == RequestEnum.RequestEnum_Loading)
                    {
                        SetState(RequestEnum.RequestEnum_Complete);
                        // SetState runs first so the list is already visible when the items are
                        // appended.
                        LoadDataFromCategory(items);
                    }
            });
        }

        #endregion


        /// <summary>
        /// 点击了category某项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CategoryList_OnClickEvent(object sender, CategoryClickEventArgs e)
        {

            // Both values are percent-escaped so spaces, & or = in them cannot break the query
            // string; for example a search of "a b" becomes "a%20b".
            string strAppPath = "/Views/ApplicationDisplayPage.xaml?SearchKey=" + Uri.EscapeDataString(e.strSearch)+
                "&Title="+Uri.EscapeDataString(e.strName);

            try
            {
                // Navigation exceptions are caught and ignored, so a failed click leaves the page
                // as it is.
                m_page.NavigationService.Navigate(new Uri(strAppPath, UriKind.Relative));
            }
            catch (Exception err)
            {

            }
        }


        /// <summary>
        /// 图片下载完成回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CategoryPage_OnDownloadCompleted(object sender, IconDownloadCategoryCompleteEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    if (m_curCategoryList != null)
                    {
                        // Only the list currently shown gets the refreshed icon; uid is cast to
                        // the item ID type.
                        m_curCategoryList.ResetItemImage((int)e.uid);
                    }
                });
        }


        /// <summary>
        /// 状态设置
        /// </summary>
        /// <param name="value"></param>
        private void SetState(RequestEnum value)
        {
            // Requires m_curCategoryList to exist, because every branch below changes its
            // visibility.
            m_curEnum = value;
            
            bool bShow = false;

            // The progress bar is shown and animating only while loading; it is collapsed in every
            // other state.
            if (value == RequestEnum.RequestEnum_Loading)
            {
                m_progBar.IsIndeterminate = true;
                m_progBar.Visibility = Visibility.Visible;
            }
            else
            {
                m_progBar.IsIndeterminate = false;
                m_progBar.Visibility = Visibility.Collapsed;
            }

            m_text.Visibility = Visibility.Collapsed;

            if (value == RequestEnum.RequestEnum_Loading)
            {
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Visibility = Visibility.Collapsed;
            }
            else if (value == RequestEnum.RequestEnum_Complete)
            {
                m_text.Visibility = Visibility.Collapsed;
                m_curCategoryList.Visibility = Visibility.Visible;
            }
            else if (value == RequestEnum.RequestEnum_Unkown)
            {
                // Both Unkown and Error show a message and hide the list, differing only in the
                // text.
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Text = "未知错误";
                bShow = true;
            }
            else
            {
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Text = "连接服务器错误";
                bShow = true;
            }

            if (bShow)
            {
                m_text.Visibility = Visibility.Visible;
                // The message grows from scale 0 to 1 on both axes over 400 ms.
                Storyboard story = new Storyboard();
                DoubleAnimation animX = new DoubleAnimation();
                DoubleAnimation animY = new DoubleAnimation();
                animX.From = 0.0;
                animX.To = 1.0;
                animY.From = 0.0;
                animY.To = 1.0;
                animX.Duration = TimeSpan.FromMilliseconds(400);
                animY.Duration = TimeSpan.FromMilliseconds(400);
                // Relies on InitLayout having made RenderTransform a TransformGroup whose first
                // child is a ScaleTransform.
                ScaleTransform transform = (m_text.RenderTransform as TransformGroup).Children[0] as ScaleTransform;
                
                Storyboard.SetTarget(animX, transform);
                Storyboard.SetTarget(animY, transform);
                Storyboard.SetTargetProperty(animX, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(animY, new PropertyPath(ScaleTransform.ScaleYProperty));
                story.Children.Add(animX);
                story.Children.Add(animY);
                story.Begin();
                story.Completed += delegate(object s, EventArgs e1)
                 {
                     story.Stop();
                 };
            }

        }

        /// <summary>
        /// 变成默认布局方式
        /// </summary>
        private void InitLayout()
        {
            
            // The message sits 10 units from the left at the top, in gray 30-point text, and
            // starts hidden.
            Canvas.SetLeft(m_text, 10);
            Canvas.SetTop(m_text, 0);
            m_text.HorizontalAlignment = HorizontalAlignment.Center;
            m_text.FontSize = 30;
            m_text.MinWidth = 0;
            m_text.Foreground = new SolidColorBrush(Colors.Gray);
            m_text.Visibility = Visibility.Collapsed;
            this.Children.Add(m_text);

            // The ScaleTransform starts at scale 1; SetState animates it each time a message is
            // shown.
            TransformGroup grp = new TransformGroup();
            m_text.RenderTransform = grp;
            ScaleTransform trans = new ScaleTransform();
            grp.Children.Add(trans);

            Canvas.SetLeft(m_progBar, 0);
            Canvas.SetTop(m_progBar, 0);
            // The progress bar has a fixed 480 by 20 size at the top-left and does not follow
            // SizeChanged.
            m_progBar.Width = 480;
            m_progBar.Height = 20;
            this.Children.Add(m_progBar);
        }


        /// <summary>
        /// Assumes m_curCategoryList is the list for the completed category, which the ID check in
        /// OnRequestCompleted ensures.
        /// </summary>
        private void LoadDataFromCategory(CategoryItem[] items)
        {
            m_categoryItem = items;
            // 列表
            for (int i = 0; i < m_categoryItem.Length; i++)
            {
                CategoryItem item = m_categoryItem[i];

                CategoryPageItemData itemData = new CategoryPageItemData();

                itemData.TextTitle = item.name;
                itemData.m_nResourceID = item.id;
                itemData.m_uAppNum = item.num;
                itemData.m_searchKey = item.search;
                itemData.m_strIcon = item.icon;
                itemData.m_nSubCatNum = item.subcatnum;
                m_curCategoryList.AppendItem(itemData);
            }
            // Marks the list as complete after every item is appended.
            m_curCategoryList.SetEnd(true);

            if (items.Length > 0)
            {
                Random ran = new Random();
                // Random.Next(n) returns 0 to n-1; with 5 items the chosen index is 0 to 4, so the
                // lookup stays in range.
                int nImageIndex = ran.Next(items.Length);
                BitmapImage image = new BitmapImage((m_curCategoryList.GetItem(nImageIndex) as CategoryPageItemData).IconUri);
                // The chosen icon is stored under the apps key, the same ID that ShowPage loads.
                ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.app] = image;
            }
        }

        /// <summary>
        /// Retries only the current category and only after a failure or before any request; during
        /// loading or after completion it does nothing.
        /// </summary>
        public void FlushData()
        {
            if (m_curEnum == RequestEnum.RequestEnum_Unkown || m_curEnum == RequestEnum.RequestEnum_Error)
            {
                SetState(RequestEnum.RequestEnum_Loading);

                CategoryRequestManager.GetInstance().RequestCategory("2.0", m_nCategoryID, this);
                
            }
        }


        public void InitCategoryPage()
        {
            InitLayout();
        }

        private void CategoryPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the current list filling the whole canvas; before any list exists, size
            // changes are ignored.
            if (null != m_curCategoryList)
            {
                Canvas.SetLeft(m_curCategoryList, 0);
                Canvas.SetTop(m_curCategoryList, 0);
                m_curCategoryList.Height = e.NewSize.Height;
                m_curCategoryList.Width = e.NewSize.Width;
            }
        }

        #region IItemsVisible 成员

        /// <summary>
        /// ShowPage always shows the apps category, so calling it again only re-requests that category
        /// after a failure.
        /// </summary>
        public void ShowPage()
        {
            isNavTo = true;
            // Goes through SetCategoryPageItemData, so the same-ID rules there decide whether a
            // request is sent.
            SetCategoryPageItemData((int)ImageListControl.CategoryImage.app);
        }

        public void HidePage()
        {

        }

        /// <summary>
        /// The list currently shown, or null before the first SetCategoryPageItemData call.
        /// </summary>
        public CategoryList CategoryList
        {
            get { return m_curCategoryList; }
        }

        #endregion
    }
}
