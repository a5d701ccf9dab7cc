/*
 * Shows the sub-category list for one category at a time and keeps a list control and request
 * state for each category id it has shown, in a dictionary. SetCategoryPageItemData swaps the
 * visible list. It then either restores the saved state or asks CategoryRequestManager for the
 * items, passing this object as the callback. The callbacks move onto the UI thread with
 * Dispatcher and act only when the reply is for the category on screen and that category is still
 * Loading. A completed result is fed into its list one item per timer tick by LoadDataFromCategory
 * and timerCall, which share m_categoryItem, m_curAdd, m_timer and m_nFillCategoryID.
 * InitCategoryPage must run first, because SetState uses the ScaleTransform that InitLayout puts
 * on the message text.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq.Expressions;
using Microsoft.Phone.Info;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Input;
using Microsoft.Phone.Marketplace;

namespace AppMarket
{
    /// <summary>
    /// Saved per category: the list control built for that id and the request state it was left in
    /// when another category was shown.
    /// </summary>
    class SubCategoryInfo
    {
        public int m_nCategoryID;
        public CategoryList m_categoryList = new CategoryList();
        public RequestEnum m_enum = RequestEnum.RequestEnum_Unkown;
    }

    public class CategorySecond : Canvas, IRequestCategoryCallback
    {
        #region 内部成员
        public delegate void ClickEventHandler(object sender, CategoryClickEventArgs e);
        public event ClickEventHandler OnClickEvent;

        public event EventHandler OnBackEvent;

        /// <summary>
        /// Keyed by category id; an entry is added the first time an id is shown and is not removed
        /// here, so lists and their items are kept across switches.
        /// </summary>
        private Dictionary<int, SubCategoryInfo> m_mapCateToSubInfo = new Dictionary<int, SubCategoryInfo>();
        
        /// <summary>
        /// Index in m_categoryItem of the next item timerCall appends; it equals the array length
        /// once the feed is done.
        /// </summary>
        private int m_curAdd;

        /// <summary>
        /// Request state of the category on screen; it is written back into that category's
        /// SubCategoryInfo when another one is selected.
        /// </summary>
        private RequestEnum m_curEnum = RequestEnum.RequestEnum_Unkown;
       
        //标题
        private TextBlock m_titleText = new TextBlock();
        //提示
        private TextBlock m_text = new TextBlock();
        //进度条
        private PerformanceProgressBar m_progBar = new PerformanceProgressBar();
        //category item
        private CategoryItem[] m_categoryItem;
        //时间敏感
        private Timer m_timer;
        //当前新的list
        private CategoryList m_curCategoryList;
        //当前的分类id
        private int m_nCategoryID;
        // the category whose list the timer fills
        private int m_nFillCategoryID;
        #endregion

        #region Public

        public void SetCategoryPageItemData(int nid, string strTitle)
        {
            // Selecting the category already shown rebuilds nothing; it only retries a request
            // that failed or was never made.
            if (m_nCategoryID == nid)
            {
                if (m_curEnum == RequestEnum.RequestEnum_Error || m_curEnum == RequestEnum.RequestEnum_Unkown)    //请求失败或者未知
                {
                    SetState(RequestEnum.RequestEnum_Loading);
                    CategoryRequestManager.GetInstance().RequestCategory("2.0",  nid, this);
                }
                return;
            }

            //移除原来的list
            if (m_curCategoryList != null)
            {
                // A non-null current list means this id was put in the map by an earlier call, so
                // the indexer finds it.
                SubCategoryInfo info = m_mapCateToSubInfo[m_nCategoryID];
                Children.Remove(info.m_categoryList);
                // A list that was still loading comes back as Unknown and is asked for again, since
                // its reply is dropped while another category is shown.
                info.m_enum = m_curEnum == RequestEnum.RequestEnum_Loading ? RequestEnum.RequestEnum_Unkown : m_curEnum;
            }

            SubCategoryInfo newInfo = null;
            if (!m_mapCateToSubInfo.TryGetValue(nid, out newInfo))
            {
                newInfo = new SubCategoryInfo();
                newInfo.m_categoryList = new CategoryList();
                // The click handler is attached once, when the list is created, so a cached list
                // that is shown again does not gain a second handler.
                newInfo.m_categoryList.OnClickEvent += new CategoryList.ClickEventHandler(CategoryList_OnClickEvent);
                newInfo.m_nCategoryID = nid;
                m_mapCateToSubInfo[nid] = newInfo;
            }

            m_nCategoryID = nid;
            m_curCategoryList = newInfo.m_categoryList;
            // A cached Complete list is shown as it is, while Error or Unknown starts a new
            // request below.
            m_curEnum = newInfo.m_enum;

             //设置标题
             m_titleText.Text = strTitle;

             //设置列表位置
             SetLeft(m_curCategoryList, 0);
             // The list starts 54 units down, under the title; the progress bar and message text
             // use the same top in InitLayout.
             SetTop(m_curCategoryList, 54);
             // For example, a canvas 800 high gives a list 746 high.
             m_curCategoryList.Height = Height - 54;
             m_curCategoryList.Width = Width;

             //增加
             Children.Add(m_curCategoryList);

             //当前却没有保存
             if (m_curEnum == RequestEnum.RequestEnum_Error || m_curEnum == RequestEnum.RequestEnum_Unkown)    //请求失败或者未知
             {
                 SetState(RequestEnum.RequestEnum_Loading);
                 CategoryRequestManager.GetInstance().RequestCategory("2.0",  nid, this);

             }
             else
             {
                 SetState(m_curEnum);
             }
        }
        #region 处理异步请求回调
        /// <summary>
        /// Can be called off the UI thread, so the state change is posted to the Dispatcher.
        /// </summary>
        public void OnRequestError(string strVersion, int nCategoryID, Exception e)
        {
            Dispatcher.BeginInvoke(new Action(
         delegate()
         {
             //判断当前是否是当前页面
             if (m_nCategoryID == nCategoryID)
             {
                 // A late error for a list that is already Complete is ignored.
                 if (m_curEnum == RequestEnum.RequestEnum_Loading)
                 {
                     SetState(RequestEnum.RequestEnum_Error);
                 }
             }
         }));
        }

        public void OnRequestCompleted(string strVersion, int nCategoryID, CategoryItem[] items)
        {
            Dispatcher.BeginInvoke(new Action(
        delegate()
        {
            //判断当前是否是当前页面
            if (m_nCategoryID == nCategoryID)
            {
                // Replies for a category that is no longer shown are dropped; that category was
                // marked Unknown when it was left, so it is requested again when shown.
                if (m_curEnum == RequestEnum.RequestEnum_Loading)
                {
                    SetState(RequestEnum.RequestEnum_Complete);
                    // The state becomes Complete, which makes the list visible, before any items
                    // are added; the timer appends them over the next ticks.
                    LoadDataFromCategory(items); 
                }
            }
        }));
        }
        #endregion

        #region CategoryList
        private void CategoryList_OnClickEvent(object sender, CategoryClickEventArgs e)
        {
            // Passes a click in any cached list on to this control's subscribers.
            OnClickEvent(sender, e);
        }
        #endregion
        #endregion

        #region Private Function
        /// <summary>
        /// 下载之前的分类图标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CategoryPage_OnDownloadCompleted(object sender, IconDownloadCategoryCompleteEventArgs e)
        {
            //从所有数据里面查找函数   低效算法
            foreach (var pair in m_mapCateToSubInfo)
            {
                // Every cached list gets every downloaded icon id, and ResetItemImage decides
                // whether it holds an item with that id.
                pair.Value.m_categoryList.ResetItemImage((int)e.uid);
            }
        }

        /// <summary>
        /// Loading shows the indeterminate progress bar, and every state but Complete hides the
        /// list. Only Unknown, Error or any other value shows the message text, with a scale-up
        /// animation.
        /// </summary>
        private void SetState(RequestEnum value)
        {
            m_curEnum = value;
            bool bFlushState = false;
            //是否是加载状态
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
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Text = "未知错误";
                bFlushState = true;
            }
            else
            {
                // Error, and any value not handled above, ends up here.
                m_curCategoryList.Visibility = Visibility.Collapsed;
                m_text.Text = "连接服务器错误";
                bFlushState  = true;
            }

            if (bFlushState)
            {
                m_text.Visibility = Visibility.Visible;
                // Grows the message from scale 0 to 1 on both axes over 400 ms.
                Storyboard story = new Storyboard();
                DoubleAnimation animationX = new DoubleAnimation();
                DoubleAnimation animationY = new DoubleAnimation();
                animationX.From = 0;
                animationX.To = 1;
                animationY.From = 0;
                animationY.To = 1;

                animationX.Duration = new Duration(TimeSpan.FromMilliseconds(400));
                animationY.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                // Relies on InitLayout having set a TransformGroup whose first child is a
                // ScaleTransform; the same transform is reused on every call.
                ScaleTransform trans = (ScaleTransform)((TransformGroup)m_text.RenderTransform).Children[0];
                Storyboard.SetTarget(animationX, trans);
                Storyboard.SetTarget(animationY, trans);
                Storyboard.SetTargetProperty(animationX, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(animationY, new PropertyPath(ScaleTransform.ScaleYProperty));
                story.Children.Add(animationX);
                story.Children.Add(animationY);
                story.Begin();

                // Stop releases the animated values, so the transform falls back to its own ScaleX
                // and ScaleY of 1 and the text stays full size.
                story.Completed += new EventHandler((s1, e1) =>
                {
                    story.Stop();
                });

            }
        }

        /// <summary>
        /// 初始化控件的布局
        /// </summary>
        private void InitLayout()
        {
            //提示
            SetLeft(m_text, 10);
            SetTop(m_text, 54);
            m_text.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            m_text.FontSize = 30;
            m_text.MinWidth = 0;
            m_text.Visibility = Visibility.Collapsed;
            Children.Add(m_text);

            //增加动画
            TransformGroup group = new TransformGroup();
            // The ScaleTransform sits at index 0 of this group, which is where SetState looks for
            // it.
            m_text.RenderTransform = group;
            ScaleTransform trans = new ScaleTransform();
            group.Children.Add(trans);

            //进度条
            SetLeft(m_progBar, 0);
            SetTop(m_progBar, 54);
            // The bar has a fixed width of 480 and is not resized in CategoryPage_SizeChanged.
            m_progBar.Width = 480;
            m_progBar.Height = 20;
            this.Children.Add(m_progBar);


            //标题
            SetLeft(m_titleText, 15);
            SetTop(m_titleText, -6);
            m_titleText.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            m_titleText.Height = 44;
            m_titleText.Width = 360;
            m_titleText.FontSize = 38;
            this.Children.Add(m_titleText);
        }

        private void Bitmap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnBackEvent(sender, e);
        }

        /// <summary>
        /// Runs on a timer thread, first after 100 ms and then every 20 ms; obj is the category id
        /// that was current when the timer was created. With 3 items, the ticks at 100, 120 and 140
        /// ms append items 0 to 2, and the tick at 160 ms finds m_curAdd equal to 3 and disposes
        /// the timer.
        /// </summary>
        private void timerCall(object obj)
        {
            Dispatcher.BeginInvoke(new Action(
                delegate()
                {
                    SubCategoryInfo info = m_mapCateToSubInfo[(int)obj];
                    // Ticks that were already queued to the Dispatcher do nothing once m_timer has
                    // been set to null.
                    if (m_timer != null)
                    {
                        if (m_curAdd == m_categoryItem.GetLength(0))
                        {
                            m_timer.Dispose();
                            m_timer = null;
                            return;
                        }
                        else
                        {
                            CategoryItem category = m_categoryItem[m_curAdd];
                            CategoryPageItemData data = new CategoryPageItemData();
                            data.TextTitle = category.name;
                            data.m_nResourceID = category.id;
                            data.m_uAppNum = category.num;
                            data.m_searchKey = category.search;
                            data.m_strIcon = category.icon;
                            data.m_nSubCatNum = category.subcatnum;
                            // Appends to the list found by the captured id, not to
                            // m_curCategoryList, so the list keeps filling even if another
                            // category is shown in the meantime.
                            info.m_categoryList.AppendItem(data);
                            m_curAdd++;
                        }
                    }
                }));
        }

        /// <summary>
        /// 数据转变
        /// </summary>
        /// <param name="items"></param>
        private void LoadDataFromCategory(CategoryItem[] items)
        {
            // A new result replaces any running feed; the old timer is disposed before the index
            // is reset to 0, and the list it was filling is emptied and asked for again when shown.
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_mapCateToSubInfo[m_nFillCategoryID].m_categoryList.ClearAllItem();
                m_mapCateToSubInfo[m_nFillCategoryID].m_enum = RequestEnum.RequestEnum_Unkown;
            }
            // Records which list this timer fills, so that a later result can clear that list and
            // mark it for a new request.
            m_nFillCategoryID = m_nCategoryID;
            m_categoryItem = items;
            m_curAdd = 0;
            // The id is passed as timer state, so each tick knows which cached list to fill.
            m_timer = new Timer(new TimerCallback(timerCall), m_nCategoryID, 100, 20);
        }
        #endregion

        /// <summary>
        /// Retries the current category only when its state is Unknown or Error; a list that is
        /// Loading or Complete is left alone.
        /// </summary>
        public void FlushData()
        {
            if (m_curEnum == RequestEnum.RequestEnum_Unkown || m_curEnum == RequestEnum.RequestEnum_Error)    //请求失败或者未知
            {
                SetState(RequestEnum.RequestEnum_Loading);
                CategoryRequestManager.GetInstance().RequestCategory("2.0", m_nCategoryID, this);

            }
        }

        public void InitCategoryPage()
        {
            // Adds the fixed child controls and hooks the icon-download and resize events;
            // SetState needs the transform that is set up here.
            InitLayout();
            IconStore.GetInstance().OnCategoryIconDownloadCompleted += new IconStore.CategoryIconDownloadCompletedEventHandler(CategoryPage_OnDownloadCompleted);
            this.SizeChanged += new SizeChangedEventHandler(CategoryPage_SizeChanged);
        }


        /// <summary>
        /// Keeps the shown list filling the area under the title as the canvas resizes; hidden
        /// lists are sized again when SetCategoryPageItemData attaches them.
        /// </summary>
        private void CategoryPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_curCategoryList != null)
            {
                SetLeft(m_curCategoryList, 0);
                SetTop(m_curCategoryList, 54);
                m_curCategoryList.Height = e.NewSize.Height - 54;
                m_curCategoryList.Width = e.NewSize.Width;
            }
        }
    }
}
