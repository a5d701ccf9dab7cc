/*
 * User control that lists an app's comments on a canvas inside a scroll viewer and loads them page
 * by page from a web API. On load it resets its state, starts a timer and asks for the first 20
 * comments. Responses arrive through IRequestCallback, are moved to the UI thread, and their
 * messages are queued in m_listCache. On each timer tick one queued message is drawn by AddMessage
 * below the previous one, and the canvas grows to fit. Scrolling the vertical bar to the bottom
 * asks for 10 more, unless a request is in flight, the last one failed, or the server's total is
 * reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Threading;

namespace AppMarket.Views.UserControls
{
    public partial class AppDetailComment : UserControl, IRequestCallback
    {
        /// <summary>
        /// Called with the server's total comment count after each successful response; its return
        /// value is ignored.
        /// </summary>
        public Func<int, bool> GetMsgNumbersFunc = null;

        /// <summary>
        /// These brushes are static and shared by all instances. Each constructor sets them from
        /// the current day or night mode, so the last one created decides the colours.
        /// </summary>
        public static SolidColorBrush CommentDateColor;
        public static SolidColorBrush CommentContentColor;
        public static SolidColorBrush CommenterColor = ColorDef.CommenterColor;

        public int MsgNumbers = 0;

        /// <summary>
        /// Messages already taken from the cache, whether or not they were drawn; the count is the
        /// index of the next page.
        /// </summary>
        List<Msg> m_listMsg = new List<Msg>();

        string m_strAppID;
        /// <summary>
        /// Static counter sent as the "r" parameter so that every request URL is different.
        /// </summary>
        private static int sm_nCount = 0;

        /// <summary>
        /// Set by a failed request; it stops scroll paging until the next Loaded reset.
        /// </summary>
        bool m_bFailed = false;

        /// <summary>
        /// True from SetState(0) until a response or error is handled, so scrolling cannot start a
        /// second request.
        /// </summary>
        bool m_bRequest = false;

        /// <summary>
        /// Messages received but not yet drawn; the timer takes them from the front one at a time.
        /// </summary>
        List<Msg> m_listCache = new List<Msg>();

        System.Windows.Controls.Primitives.ScrollBar m_scrollBar = null;

        /// <summary>
        /// Total count reported by the server. It stays Int32.MaxValue until a response sets it, so
        /// paging is not blocked before then.
        /// </summary>
        int m_nMaxCount = Int32.MaxValue;

        /// <summary>
        /// Y position for the next message; Loaded sets it to 10 and each drawn message moves it
        /// down.
        /// </summary>
        int m_nMaxHeight = -10;

        Timer m_timer;
        
        // 构造函数
        public AppDetailComment(string strAppID)
        {
            InitializeComponent();

            m_strAppID = strAppID;

            if(App.Mode == Mode.DAY)
            {
                CommentDateColor = ColorDef.CommentDateColorInDay;
                CommentContentColor = ColorDef.CommentContentColorInDay;
            }
            else
            {
                CommentDateColor = ColorDef.CommentDateColorInNight;
                CommentContentColor = ColorDef.CommentContentColorInNight;
            }
        }
        void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollbar = sender as System.Windows.Controls.Primitives.ScrollBar;
            var value = scrollbar.GetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty);
            var maximum = scrollbar.GetValue(System.Windows.Controls.Primitives.RangeBase.MaximumProperty);
            if (value != null && maximum != null)
            {
                double dbValue = (double)value;
                double dbMaximum = (double)maximum;
                // Paging starts within one unit of the floored maximum. For example, a maximum of
                // 812.6 floors to 812, so a value of 811 or more asks for the next 10.
                if (dbValue >= Math.Floor(dbMaximum) - 1 && !m_bRequest && !m_bFailed && m_listMsg.Count < m_nMaxCount)
                {
                    Request(m_strAppID, m_listMsg.Count(), 10);
                }
            }
        }
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Depth-first search that does not look inside a matching element, so nested matches under
        /// a match are not collected.
        /// </summary>
        internal static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        } 

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            scrollViewer1.Height = e.NewSize.Height;
            scrollViewer1.Width = e.NewSize.Width;
            progressBar1.Width = e.NewSize.Width;
            canvas.Width = e.NewSize.Width;
        }

        private void Request(string strAppID, int nIndex, int nCount)
        {
            // The index and count select a page; the service and its parameters are those shown in
            // the URL.
            string url = @"http://api.example/myapp/api_query_msg.php?appid=" + strAppID + "&index=" + nIndex.ToString() + "&count=" + nCount.ToString()+"&r="+sm_nCount.ToString();
            sm_nCount++;

            // Sets m_bRequest before the request is sent, so scroll events that fire meanwhile do
            // not request again.
            SetState(0);

            Helper.CommitRequest<MsgResponse>(url, this);
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll viewer's template parts exist only once the control is loaded, so the
            // vertical bar is searched for here, once.
            if (m_scrollBar == null)
            {
                var collection = GetVisualChildCollection<System.Windows.Controls.Primitives.ScrollBar>(scrollViewer1);

                foreach(var item in collection)
                {
                    if(item.Orientation == System.Windows.Controls.Orientation.Vertical)
                    {
                        m_scrollBar = item;
                        m_scrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScrollBar_ValueChanged);
                    }
                }
            }
            m_bFailed = false;
            m_nMaxCount = Int32.MaxValue;
            m_nMaxHeight = 10;
            ClearItems();
            // The first tick comes after 1000 ms, then one every 100 ms, for as long as the
            // control stays loaded.
            m_timer = new Timer(timerCall, null, 1000, 100);
            Request(m_strAppID, 0, 20);

        }

        void ClearItems()
        {
            canvas.Children.Clear();
            canvas.Height = scrollViewer1.Height;
            m_listMsg.Clear();
            m_listCache.Clear();
        }

        void Instance_OnComment(object sender, CommentArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            LoginController.Instance.OnComment -= new LoginController.CommentEventHandler(Instance_OnComment);
            // Stops the queue drain; the next Loaded creates a new timer.
            m_timer.Dispose();
        }
        void timerCall(object obj)
        {
            try
            {
                // The timer runs on a pool thread, so the cache and the canvas are touched only on
                // the UI thread. At one message per tick, a first page of 20 takes about 2 s to
                // draw.
                this.Dispatcher.BeginInvoke(
                    () =>
                    {
                        if (m_listCache.Count() != 0)
                        {
                            var msg = m_listCache[0];
                            m_listCache.RemoveAt(0);
                            AddMessage(msg);
                        }
                    });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// State 0 shows the progress bar while loading, 1 shows the "尚无评论" text, and 2 shows the
        /// list. Any other value changes nothing.
        /// </summary>
        void SetState(int nState)
        {
            if(nState == 0)
            {
                this.progressBar1.Visibility = Visibility.Visible;
                this.textBlock1.Visibility = Visibility.Collapsed;
                this.scrollViewer1.Opacity = 0.8f;
                m_bRequest = true;

            }
            if(nState == 1)
            {
                progressBar1.Visibility = System.Windows.Visibility.Collapsed;
                if(App.Mode == Mode.DAY)
                {
                    this.textBlock1.Foreground = ColorDef.CommentNumsColorInDay;
                }
                else
                {
                    this.textBlock1.Foreground = ColorDef.CommentNumsColorInNight;
                }
                this.textBlock1.Text = "尚无评论";
                textBlock1.Margin = new Thickness(10, 0, 0, 0);
                this.textBlock1.Visibility = Visibility.Visible;
                this.scrollViewer1.Opacity = 1.0f;
                m_bRequest = false;
            }
            if(nState == 2)
            {
                this.progressBar1.Visibility = Visibility.Collapsed;
                this.textBlock1.Visibility = Visibility.Collapsed;
                this.scrollViewer1.Opacity = 1.0f;
                m_bRequest = false;
            }
            
        }


        #region IRequestCallback Members

        public void OnRequestError(string strURL, Exception e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                m_bFailed = true;
                // A failure before anything is shown shows the empty-list text; otherwise the
                // messages already drawn stay visible.
                if(m_listMsg.Count() == 0)
                {
                    SetState(1);
                }
                else
                {
                    SetState(2);
                }
            });
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                MsgResponse response = (MsgResponse)obj;

                // With a null response the old total is kept, which is Int32.MaxValue before the
                // first reply, and the list state is shown.
                if (response != null)
                {
                    m_nMaxCount = response.maxcount;
                }
                if(GetMsgNumbersFunc != null)
                {
                    GetMsgNumbersFunc(m_nMaxCount);
                }
                // A total of zero shows the empty-list text, and no messages are queued.
                if (m_nMaxCount == 0)
                {
                    SetState(1);
                }
                else
                {
                    SetState(2);
                    if (response != null && response.msg != null)
                    {
                        for (int i = 0; i < response.msg.Count(); i++ )
                        {
                            
                            m_listCache.Add(response.msg[i]);
                        }
                    }
                }

            });
        }

        private void AddMessage(Msg msg)
        {
            try
            {
                // Empty message texts are skipped. A null one throws, is caught below, and is
                // dropped before it is recorded.
                if(msg.msg.Length == 0)
                {
                    return;
                }
                // Recorded before any drawing, so a message whose unescaped text turns out empty
                // still counts toward the next page index.
                m_listMsg.Add(msg);
                TextBlock text = new TextBlock();

                Escape esc = new Escape();

                // "游客" is kept if unescaping the name throws.
                string uname = "游客";
                try
                {
                    uname = esc.unescape(msg.uname);
                }
                catch (Exception)
                {
                    
                }
                uname += " 说道:";
                // The suffix is counted in the 15-character cap. For example, a 12-character name
                // plus the 4-character " 说道:" is 16 characters, so the last colon is cut.
                if(uname.Length > 15)
                {
                    text.Text = uname.Substring(0, 15);
                }
                else
                {
                    text.Text = uname;
                }

                if (text.Text.Length == 0)
                {
                    text.Text = "游客 说道:";
                }

                text.FontSize = 28;
                text.Foreground = CommenterColor;
                Canvas.SetLeft(text, 10);
                Canvas.SetTop(text, m_nMaxHeight);

                TextBlock time = new TextBlock();
                time.Text = msg.date;
                time.Foreground = CommentDateColor;
                Canvas.SetLeft(time, 250);
                time.Width = 140;
                time.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                Canvas.SetTop(time, m_nMaxHeight);

                TextBlock content = new TextBlock();
                content.TextWrapping = TextWrapping.Wrap;
                content.Foreground = CommentContentColor;
                Canvas.SetLeft(content, 16);
                Canvas.SetTop(content, m_nMaxHeight+30);
                content.Width = 440;
                content.Text = esc.unescape(msg.msg);
                if (content.Text.Length > 0)
                {
                    text.FontSize = time.FontSize = content.FontSize = 24;
                    
                    canvas.Children.Add(text);
                    canvas.Children.Add(time);
                    canvas.Children.Add(content);

                    // Each message moves the next one down by its content height plus 60. For
                    // example, a position of 10 and a 64-unit-tall body give 134.
                    m_nMaxHeight = m_nMaxHeight + (int)content.ActualHeight + 60;

                    // The canvas is never shorter than the viewport, and it grows once the content
                    // is taller.
                    if (m_nMaxHeight < scrollViewer1.Height)
                    {
                        canvas.Height = scrollViewer1.Height;
                    }
                    else
                    {
                        canvas.Height = m_nMaxHeight;
                    }
                }
            }
            catch (Exception )
            {
                // Any exception drops this message silently; if it was recorded in m_listMsg
                // first, it stays there.
                return;
            }


        }
        #endregion
    }
    /// <summary>
    /// JSON data contract for one comment: the user name, the date text shown as is, and the
    /// escaped message text.
    /// </summary>
    [DataContractAttribute]
    public class Msg
    {
        [DataMemberAttribute]
        public string uname;
        [DataMemberAttribute]
        public string date;
        [DataMemberAttribute]
        public string msg;
    }

    /// <summary>
    /// JSON data contract for one page. Only maxcount and msg are read here; errcode is not
    /// checked.
    /// </summary>
    [DataContractAttribute]
    public class MsgResponse
    {
        [DataMemberAttribute]
        public int errcode;
        [DataMemberAttribute]
        public int maxcount;
        [DataMemberAttribute]
        public Msg[] msg;
    }
}
