/*
 * Shows the comments for one app on a canvas. It fetches them from a server in pages and draws
 * them one at a time. Loading the control resets all state, starts a timer and asks for the first
 * 20 messages. Replies come through IRequestCallback on another thread and are marshalled to the
 * UI thread, where they are appended to m_listCache. Each timer tick moves one cached message into
 * m_listMsg and draws it at the running offset m_nMaxHeight. Scrolling near the bottom asks for 10
 * more, but only while no request is pending, no error has occurred and fewer than maxcount
 * messages are drawn.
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
using System.Windows.Controls.Primitives;

using System.Runtime.Serialization.Json;
using System.Threading;

namespace AppMarket
{
	public partial class AppDetailComment : UserControl, IRequestCallback
	{
		string m_strAppID;
		public AppDetailComment(ResourceViewItemData data)
		{
			InitializeComponent();
			m_strAppID = data.m_strAppID;
			// The vertical ScrollBar lives inside the ScrollViewer template, so it can only be
			// found after layout has run. LayoutUpdated keeps searching until one is found.
			scrollViewer1.LayoutUpdated += new EventHandler(ScrollViewer_LayoutUpdated);
		}
		ScrollBar m_scrollBar = null;
		void ScrollViewer_LayoutUpdated(object sender, EventArgs e)
		{
			if (m_scrollBar == null)
			{
				// Every vertical ScrollBar found gets the ValueChanged handler, and m_scrollBar
				// keeps the last one. Once it is set, later layout passes skip the search.
				List<ScrollBar> scrollBarList = GetVisualChildCollection<ScrollBar>(scrollViewer1);
				foreach (ScrollBar scrollBar in scrollBarList)
				{
					if (scrollBar.Orientation == System.Windows.Controls.Orientation.Vertical)
					{
						m_scrollBar = scrollBar;
						m_scrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScrollBar_ValueChanged);
					}
				}
			}
		}
		void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ScrollBar scrollBar = (ScrollBar)sender;
			object value = scrollBar.GetValue(RangeBase.ValueProperty);
			object maximum = scrollBar.GetValue(RangeBase.MaximumProperty);
			if (value != null && maximum != null)
			{
				double realValue = (double)value;
				double realMaxValue = (double)maximum;
				// The threshold sits one unit below the floored maximum. For example, Maximum
				// 812.6 gives 812 − 1 = 811, so any Value of 811 or more triggers. m_bRequest
				// blocks a second request while one is in flight, and m_bFailed stops paging after
				// any error until the control is loaded again.
				if (realValue >= System.Math.Floor(realMaxValue) - 1 && m_bRequest == false && m_bFailed==false && m_listMsg.Count < m_nMaxCount)
				{
					// The index counts the messages drawn and those still waiting in m_listCache.
					Request(m_strAppID, m_listMsg.Count() + m_listCache.Count(), 10);
				}
			}
		}
		public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
		{
			List<T> visualCollection = new List<T>();
			// Fills visualCollection through the two-argument helper in
			// Views.UserControls.AppDetailComment, then returns it.
			Views.UserControls.AppDetailComment.GetVisualChildCollection(parent as DependencyObject, visualCollection);
			return visualCollection;
		}
		List<Msg> m_listMsg = new List<Msg>();
		List<Msg> m_listCache = new List<Msg>();
		/// <summary>
		/// Stays at int.MaxValue until the first reply sets the server total, so the count check in
		/// ScrollBar_ValueChanged never blocks paging before then.
		/// </summary>
		int m_nMaxCount = int.MaxValue;
		private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			scrollViewer1.Height = e.NewSize.Height;
			scrollViewer1.Width = e.NewSize.Width;
			progressBar1.Width = e.NewSize.Width;
			canvas.Width = e.NewSize.Width;
		}
		static int sm_nCount = 0;
		void Request(string strAppID, int nIndex, int nCount)
		{
			string url = "http://www.market-server.example/myapp/api_query_msg.php";

			url += "?" + "appid=" + strAppID;
			url += "&index=" + nIndex.ToString();
			url += "&count=" + nCount.ToString();
			// sm_nCount is static and is incremented after each use, so no two requests from any
			// instance carry the same r value.
			url += "&r=" + sm_nCount.ToString();
			sm_nCount++;


			// SetState(0) sets m_bRequest to true before the request is committed. That is the
			// flag ScrollBar_ValueChanged checks.
			SetState(0);
			Helper.CommitRequest<MsgResponse>(url, this);
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			m_bFailed = false;
			m_nMaxCount = int.MaxValue;
			// 10 is the top offset of the first drawn message. Each AddMessage call pushes it
			// down.
			m_nMaxHeight = 10;
			ClearItems();
			// The timer runs on a thread-pool thread. Its first tick comes after 1000 ms and later
			// ticks every 100 ms.
			m_timer = new Timer(new TimerCallback(timerCall), null, 1000, 100);
			Request(m_strAppID, 0, 20);
		}
		void ClearItems()
		{
			canvas.Children.Clear();
			// The canvas starts at the viewport height so that it fills the view before any
			// message is drawn.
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
			m_timer.Dispose();
		}

		private void timerCall(object obj)
		{
			try
			{
				// Cache access and drawing are queued to the UI thread, so m_listCache is only
				// touched there. Any exception thrown while queuing is ignored.
				this.Dispatcher.BeginInvoke(() =>
				{
					// One message is drawn per tick, so a page of 20 appears over roughly two
					// seconds.
					if (m_listCache.Count() != 0)
					{
						Msg msg = m_listCache[0];
						m_listCache.RemoveAt(0);
						AddMessage(msg);
					}
				});
			}
			catch (Exception)
			{
			}
		}
		Timer m_timer;
		/// <summary>
		/// State 0 means loading: progress bar shown, view dimmed. State 1 shows textBlock1 with
		/// nothing loaded. State 2 is the normal view. States 1 and 2 both clear m_bRequest.
		/// </summary>
		void SetState(int nState)
		{
			if (nState == 0)
			{
				progressBar1.Visibility = System.Windows.Visibility.Visible;
				textBlock1.Visibility = System.Windows.Visibility.Collapsed;
				scrollViewer1.Opacity = 0.8f;
				m_bRequest = true;
			}
			else if (nState == 1)
			{
				progressBar1.Visibility = System.Windows.Visibility.Collapsed;
				textBlock1.Visibility = System.Windows.Visibility.Visible;
				scrollViewer1.Opacity = 1.0f;
				m_bRequest = false;
			}
			else if (nState == 2)
			{
				progressBar1.Visibility = System.Windows.Visibility.Collapsed;
				textBlock1.Visibility = System.Windows.Visibility.Collapsed;
				scrollViewer1.Opacity = 1.0f;
				m_bRequest = false;
			}
		}
		bool m_bFailed = false;
		bool m_bRequest = false;
		public void OnRequestError(string strURL, Exception e)
		{
			base.Dispatcher.BeginInvoke(() =>
			{
				m_bFailed = true;
				// Only drawn messages count here, so messages still sitting in the cache still
				// lead to state 1.
				if (m_listMsg.Count() == 0)
					SetState(1);
				else
				{
					SetState(2);
				}
			});
		}

		public void OnRequestCompleted(string strURL, object obj)
		{
			base.Dispatcher.BeginInvoke(() =>
			{
				MsgResponse response = (MsgResponse)obj;
				// maxcount is the server's total for this app. Zero means there are no comments,
				// so textBlock1 is shown instead.
				m_nMaxCount = response.maxcount;
				if (m_nMaxCount == 0)
				{
					SetState(1);
				}
				else
				{
					SetState(2);
					if (response.msg != null)
					{
						for (int i = 0; i < response.msg.Length; ++i)
						{
							// Messages are appended in reply order, and timerCall draws from the
							// front, so they come out first in, first out.
							m_listCache.Add(response.msg[i]);
						}
					}
				}
			});
		}
		int m_nMaxHeight = 10;

		void AddMessage(Msg msg)
		{
			m_listMsg.Add(msg);
			TextBlock userBlock = new TextBlock();
			// User names longer than 15 characters are cut to their first 15.
			if (msg.uname.Length > 15)
			{
				userBlock.Text = msg.uname.Substring(0, 15);
			}
			else
				userBlock.Text = msg.uname;
			userBlock.FontSize = 26;
			Canvas.SetLeft(userBlock, 10);
			// Within each row, the name sits 6 above the row top, the date sits at the row top and
			// the comment text sits 26 below it.
			Canvas.SetTop(userBlock, m_nMaxHeight - 6);
			canvas.Children.Add(userBlock);


			TextBlock dateBlock = new TextBlock();
			dateBlock.Text = msg.date;
			dateBlock.Foreground = new SolidColorBrush(Colors.Gray);
			Canvas.SetLeft(dateBlock, 280);
			dateBlock.Width = 140;
			dateBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
			Canvas.SetTop(dateBlock, m_nMaxHeight);
			canvas.Children.Add(dateBlock);


			TextBlock commentBlock = new TextBlock();
			commentBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
			Canvas.SetLeft(commentBlock, 10);
			Canvas.SetTop(commentBlock, m_nMaxHeight + 26);
			commentBlock.Width = 440;
			Escape esc = new Escape();
			commentBlock.Text = esc.unescape(msg.msg);
			canvas.Children.Add(commentBlock);


			// The next row starts at the comment's height, truncated to an int, plus 40. For
			// example, a height of 52.7 moves 10 to 102.
			m_nMaxHeight += (int)commentBlock.ActualHeight + 40;
			// The canvas is kept at least as tall as the viewport, so the scroll range grows only
			// once the content is taller than the view.
			if (m_nMaxHeight < scrollViewer1.Height)
			{
				canvas.Height = scrollViewer1.Height;
			}
			else
				canvas.Height = m_nMaxHeight;
		}
	}
}
