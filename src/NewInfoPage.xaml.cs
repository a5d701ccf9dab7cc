/*
 * Shows the rich-text body of one news item, chosen by id, inside a scroll viewer, with a loading
 * bar and error text. ShowInfo stores the request URL, switches to Loading and commits the
 * request. Both callbacks run on the UI thread and act only when the URL matches the stored one
 * and the state is still Loading, so replies to an earlier ShowInfo call are dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;


namespace AppMarket
{
	public partial class NewInfoPage : UserControl, IRequestCallback
	{
		public NewInfoPage()
		{
			InitializeComponent();
		}
		int m_nID;
		public void ShowInfo(int nID)
		{
			// The URL is stored before the request is sent, so the callbacks can compare against
			// it.
			m_strURL = "http://market-server.example/myapp/api_getnewinfo_20.php?id=" + nID.ToString();
			m_strURL += "&version=2.0";

			// Each new item starts scrolled to the top.
			viewer.ScrollToVerticalOffset(0);
			this.SetState(RequestEnum.RequestEnum_Loading);
			Helper.CommitRequest<NewData>(m_strURL, this );
			m_nID = nID;
		}
		RequestEnum m_enum = RequestEnum.RequestEnum_NoResult;
		string m_strURL = "";
		public void OnRequestError(string strURL, Exception e)
		{
			base.Dispatcher.BeginInvoke(() =>
			{
				if (strURL == m_strURL && m_enum == RequestEnum.RequestEnum_Loading)
				{
					SetState(RequestEnum.RequestEnum_Error);
				}
			});
		}

		public void OnRequestCompleted(string strURL, object obj)
		{
			base.Dispatcher.BeginInvoke(() =>
			{
				if (strURL == m_strURL && m_enum == RequestEnum.RequestEnum_Loading)
				{
					NewData NData = (NewData)obj;
					// A non-zero errcode is treated like a connection failure.
					if (NData.errcode == 0)
					{
						// Complete is set before the body is assigned. If the server's Xaml fails
						// to load, the state falls back to NoResult and its text.
						SetState(RequestEnum.RequestEnum_Complete);
						try
						{
							richTextBox1.Xaml = NData.newinfo;
						}
						catch (Exception)
						{
							SetState(RequestEnum.RequestEnum_NoResult);
						}
					}
					else
					{
						SetState(RequestEnum.RequestEnum_Error);
					}
				}
			});
		}

		/// <summary>
		/// Complete shows only the viewer. Loading shows only the spinning bar. Every other value
		/// hides both and shows textBlock1, using one text for NoResult and another for everything
		/// else.
		/// </summary>
		void SetState(RequestEnum state)
		{
			m_enum = state;
			if (state == RequestEnum.RequestEnum_Complete)
			{
				viewer.Visibility = System.Windows.Visibility.Visible;
				progressBar1.IsIndeterminate = false;
				progressBar1.Visibility = System.Windows.Visibility.Collapsed;
				textBlock1.Visibility = System.Windows.Visibility.Collapsed;
			}
			else if (state == RequestEnum.RequestEnum_Loading)
			{
				viewer.Visibility = System.Windows.Visibility.Collapsed;
				progressBar1.IsIndeterminate = true;
				progressBar1.Visibility = System.Windows.Visibility.Visible;
				textBlock1.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				viewer.Visibility = System.Windows.Visibility.Collapsed;
				progressBar1.IsIndeterminate = false;
				progressBar1.Visibility = System.Windows.Visibility.Collapsed;
				if (state == RequestEnum.RequestEnum_NoResult)
				{
					textBlock1.Text = "参数错误";
				}
				else
				{
					textBlock1.Text = "连接服务器错误";
				}
				textBlock1.Visibility = System.Windows.Visibility.Visible;
			}
		}

		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The viewer is pinned to the top-left corner and sized to fill the whole control.
			Canvas.SetLeft(viewer, 0);
			Canvas.SetTop(viewer, 0);
			viewer.Width = e.NewSize.Width;
			viewer.Height = e.NewSize.Height;
		}
	}
}
