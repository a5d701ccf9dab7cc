/*
 * Shows the game category list inside a canvas and loads its data on demand. A request goes to the
 * shared CategoryRequestManager while a progress bar is shown. The reply comes back through the
 * IRequestCategoryCallback methods and fills a CategoryList, or shows an animated error text. Init
 * must run first: it stores the page used for navigation and builds the text and progress bar.
 * SetCategoryPageItemData, normally via ShowPage, must create the list before SetState runs, since
 * SetState touches the list directly. Icon-download events from the singleton IconStore refresh
 * single item images, and size changes keep the list filling the canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AppMarket.Helpers;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using AppMarket.Views.UserControls;
namespace AppMarket
{
    public class GameCategory : Canvas, IRequestCategoryCallback, IItemsVisible
    {
        bool isNavTo;
        /// <summary>
        /// Last array handed over by a completed request; kept after its items are copied into the
        /// list.
        /// </summary>
        private CategoryItem[] m_categoryItem;
        private CategoryList m_curCategoryList;
        /// <summary>
        /// Starts as Unknown so that the first call for an id always issues a request; only Unknown
        /// and Error allow a new request.
        /// </summary>
        private RequestEnum m_curEnum = RequestEnum.RequestEnum_Unkown;
        /// <summary>
        /// Category whose list is currently shown; callbacks for any other id are dropped.
        /// </summary>
        private int m_nCategoryID;
        private PhoneApplicationPage m_page;
        private TextBlock m_text = new TextBlock();
        /// <summary>
        /// The text and bar are created once and added to Children by InitLayout, then only shown
        /// or hidden by SetState.
        /// </summary>
        private PerformanceProgressBar m_progBar = new PerformanceProgressBar();

        public int CategoryId { get; set; }
        public CategoryList CategoryList
        {
            get
            {
                return m_curCategoryList;
            }
        }

        public GameCategory()
        {
            
        }

        /// <summary>
        /// Keeps the page for later navigation and builds the fixed layout; call it once before
        /// ShowPage.
        /// </summary>
        public void Init(PhoneApplicationPage page)
        {
            m_page = page;
            Loaded += new RoutedEventHandler(GameCategory_Loaded);
            InitCategoryPage();
        }

        private void GameCategory_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// For the id already shown, it only re-requests when the last attempt failed or never ran.
        /// A Loading or Complete state leaves everything as is. For a new id, it builds a fresh
        /// CategoryList sized to the canvas, resets the state and requests that id's data.
        /// </summary>
        public void SetCategoryPageItemData(int nid)
        {
            if (m_nCategoryID == nid)
            {
                if ((m_curEnum == RequestEnum.RequestEnum_Error) || (m_curEnum == RequestEnum.RequestEnum_Unkown))
                {
                    SetState(RequestEnum.RequestEnum_Loading);
                    // The version string is passed to the request but not checked in either
                    // callback.
                    CategoryRequestManager.GetInstance().RequestCategory("2.0", nid, this);
                }
            }
            else
            {
                m_curCategoryList = new CategoryList();
				m_curCategoryList.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
                m_curCategoryList.OnClickEvent += new CategoryList.ClickEventHandler(CategoryList_OnClickEvent);
                m_nCategoryID = nid;
                m_curEnum = RequestEnum.RequestEnum_Unkown;
                Canvas.SetLeft(m_curCategoryList, 0.0);
                Canvas.SetTop(m_curCategoryList, 0.0);
                // Before the first layout pass ActualHeight and ActualWidth are 0;
                // CategoryPage_SizeChanged then gives the list its real size.
                m_curCategoryList.Height = base.ActualHeight;
                m_curCategoryList.Width = base.ActualWidth;
                // Any exception from adding the list is swallowed, so the request below still goes
                // out.
                try
                {
                    base.Children.Add(m_curCategoryList);
                }
                catch (Exception)
                {
                }
                if ((m_curEnum == RequestEnum.RequestEnum_Error) || (m_curEnum == RequestEnum.RequestEnum_Unkown))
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
        }

        /// <summary>
        /// Callbacks may arrive on another thread, so the state change is marshalled to the UI
        /// thread. A late error for an earlier id is ignored: if the user moved from id A to id B,
        /// m_nCategoryID is B and A's error changes nothing.
        /// </summary>
        public void OnRequestError(string strVersion, int nCategoryID, Exception e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if ((m_nCategoryID == nCategoryID) && (m_curEnum == RequestEnum.RequestEnum_Loading))
                {
                    SetState(RequestEnum.RequestEnum_Error);
                }
            });
        }

        /// <summary>
        /// The same id and Loading checks as OnRequestError apply. The state is set to Complete
        /// first so the list becomes visible, then the items are appended.
        /// </summary>
        public void OnRequestCompleted(string strVersion, int nCategoryID, CategoryItem[] items)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if ((m_nCategoryID == nCategoryID) && (m_curEnum == RequestEnum.RequestEnum_Loading))
                {
                    SetState(RequestEnum.RequestEnum_Complete);
                    LoadDataFromCategory(items);
                }
            });
        }

        /// <summary>
        /// Builds a relative page address with the clicked entry's search key and name in the query
        /// string. Any navigation exception is swallowed, so a failed click simply does nothing.
        /// </summary>
        private void CategoryList_OnClickEvent(object sender, CategoryClickEventArgs e)
        {
            string strPageAdd = "/Views/ApplicationDisplayPage.xaml?SearchKey=" + e.strSearch + "&Title=" + e.strName;
            try
            {
                m_page.NavigationService.Navigate(new Uri(strPageAdd, UriKind.Relative));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// IconStore is subscribed in InitCategoryPage, before any list exists, so the null check
        /// covers downloads finishing early. The uid names the item whose image is reloaded.
        /// </summary>
        private void CategoryPage_OnDownloadCompleted(object sender, IconDownloadCategoryCompleteEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (m_curCategoryList != null)
                {
                    m_curCategoryList.ResetItemImage((int)e.uid);
                }
            });
        }

        /// <summary>
        /// The progress bar shows only for Loading and the list only for Complete. Unknown, Error
        /// and any other value hide the list and show one of two error texts with a scale-in
        /// animation.
        /// </summary>
        private void SetState(RequestEnum value)
        {
            m_curEnum = value;
            bool bConnectError = false;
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
            // Hiding the text first means only the error branches turn it back on.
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
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Text = "未知错误";
                bConnectError = true;
            }
            else
            {
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Text = "连接服务器错误";
                bConnectError = true;
            }
            if (bConnectError)
            {
                m_text.Visibility = Visibility.Visible;
                Storyboard story = new Storyboard();
                DoubleAnimation xAnimation = new DoubleAnimation();
                DoubleAnimation yAnimation = new DoubleAnimation();
                xAnimation.From = 0.0;
                xAnimation.To = 1.0;
                yAnimation.From = 0.0;
                yAnimation.To = 1.0;
                // Both axes grow from 0 to 1 over 400 ms, so the text expands from its top-left
                // corner.
                xAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400.0));
                yAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400.0));
                // Relies on InitLayout having set a TransformGroup whose first child is a
                // ScaleTransform; without it this cast fails.
                ScaleTransform trans = (m_text.RenderTransform as TransformGroup).Children[0] as ScaleTransform;
                Storyboard.SetTarget(xAnimation, trans);
                Storyboard.SetTarget(yAnimation, trans);
                Storyboard.SetTargetProperty(xAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(yAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));
                story.Children.Add(xAnimation);
                story.Children.Add(yAnimation);
                story.Begin();
                // Stopping on completion hands the scale back to its base value of 1, which
                // matches the animation's end.
                story.Completed += (s, e1) => { story.Stop();};
            }

        }
        
        /// <summary>
        /// Children are drawn in the order added: the text, then the 480 by 20 bar above it, then
        /// any list added later on top of both.
        /// </summary>
        private void InitLayout()
        {
            Canvas.SetLeft(m_text, 10.0);
            Canvas.SetTop(m_text, 0.0);
            m_text.HorizontalAlignment = HorizontalAlignment.Center;
            m_text.FontSize = 30.0;
            m_text.MinWidth = 0.0;
            m_text.Visibility = Visibility.Collapsed;
            base.Children.Add(m_text);
            TransformGroup group = new TransformGroup();
            m_text.RenderTransform = group;
            ScaleTransform scale = new ScaleTransform();
            group.Children.Add(scale);
            Canvas.SetLeft(m_progBar, 0.0);
            Canvas.SetTop(m_progBar, 0.0);
            m_progBar.Width = 480.0;
            m_progBar.Height = 20.0;
            base.Children.Add(m_progBar);
        }
        
        /// <summary>
        /// Copies each CategoryItem into a CategoryPageItemData, appends it, and marks the list as
        /// ended. It then picks one item at random and stores its icon as the game entry of
        /// ImageListControl.RandomImageDic.
        /// </summary>
        private void LoadDataFromCategory(CategoryItem[] items)
        {
            m_categoryItem = items;
            for (int i = 0; i < m_categoryItem.Length; i++)
            {
                CategoryItem nodeItem = m_categoryItem[i];
                CategoryPageItemData item = new CategoryPageItemData();
                item.TextTitle = nodeItem.name;
                item.m_nResourceID = nodeItem.id;
                item.m_uAppNum = nodeItem.num;
                item.m_searchKey = nodeItem.search;
                item.m_strIcon = nodeItem.icon;
                item.m_nSubCatNum = nodeItem.subcatnum;
                m_curCategoryList.AppendItem(item);
            }
            m_curCategoryList.SetEnd(true);
            Random r = new Random();
            // An empty items array gives index 0 from Next(0), and no item, so slot 1 keeps its
            // image.
            int index = r.Next(items.Length);
            // The as-cast yields null when the item is of another type; the shared image is then
            // left unchanged.
            CategoryPageItemData itemData = m_curCategoryList.GetItem(index) as CategoryPageItemData;
            if (itemData != null)
            {
                BitmapImage image = new BitmapImage(itemData.IconUri);
                ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.game] = image;
            }
        }

        /// <summary>
        /// Retries with the stored id only after an Unknown or Error state. It calls SetState, so a
        /// list must already exist.
        /// </summary>
        public void FlushData()
        {
            if ((m_curEnum == RequestEnum.RequestEnum_Unkown) || (m_curEnum == RequestEnum.RequestEnum_Error))
            {
                SetState(RequestEnum.RequestEnum_Loading);
                CategoryRequestManager.GetInstance().RequestCategory("2.0", m_nCategoryID, this);
            }
        }

        /// <summary>
        /// Run this once per instance; each call adds the text and bar again and adds another
        /// handler to the singleton IconStore.
        /// </summary>
        public void InitCategoryPage()
        {
            InitLayout();
            IconStore.GetInstance().OnCategoryIconDownloadCompleted += new IconStore.CategoryIconDownloadCompletedEventHandler(CategoryPage_OnDownloadCompleted);
            SizeChanged += new SizeChangedEventHandler(CategoryPage_SizeChanged);
        }

        private void CategoryPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_curCategoryList != null)
            {
                Canvas.SetLeft(m_curCategoryList, 0.0);
                Canvas.SetTop(m_curCategoryList, 0.0);
                m_curCategoryList.Height = e.NewSize.Height;
                m_curCategoryList.Width = e.NewSize.Width;
            }
        }

        /// <summary>
        /// Always loads the game category id; a repeat call for the same id only re-requests after
        /// a failure.
        /// </summary>
        public void ShowPage()
        {
            isNavTo = true;
            SetCategoryPageItemData((int)ImageListControl.CategoryImage.game);
        }

        public void HidePage()
        {
        }

    }
}
