/*
 * Phone page that lists news items 20 at a time. Tapping an item swaps the list for an embedded
 * NewInfoPage that shows the item's body. Arriving on the page calls ShowResourceInfo, which loads
 * only from the Unkown or Error state, so returning to the page keeps the list. Each reply
 * advances m_nCurIndex and decides whether the list offers more, and the list's OnUpdate event
 * fetches the next page. Leaving the page is first cancelled so an exit animation can play, then
 * repeated once it finishes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Runtime.Serialization.Json;

namespace AppMarket
{
	public partial class WP7NewsPage : PhoneApplicationPage, IRequestCallback
	{
		NewsList m_newsList;
		int m_nCurIndex;
		bool m_bShowFirst = true;
		/// <summary>
		/// Placeholder total used until the first reply sets the real maxcount.
		/// </summary>
		int m_nMaxCount = 0x7fff;
		/// <summary>
		/// Starting in Unkown makes the first OnNavigatedTo start a load.
		/// </summary>
		RequestEnum m_enum = RequestEnum.RequestEnum_Unkown;
		string m_strTitle = "";
		public WP7NewsPage()
		{
			InitializeComponent();
			m_newsList = new NewsList();
			ContentPanel.Children.Add(m_newsList);
			m_newsList.OnUpdate += ResView_OnUpdate;
			m_newsList.OnClickEvent += ResView_OnClickApplication;
			m_text.FontSize = 30;
			m_text.Foreground = new SolidColorBrush(Colors.Gray);
			SetState(RequestEnum.RequestEnum_Unkown);
			SelectPage(true);
		}
		/// <summary>
		/// The progress bar shows only during Loading, and the list shows only in Complete. Unkown,
		/// NoResult and every other state each show their own message in m_text.
		/// </summary>
		void SetState(RequestEnum value)
		{
			m_enum = value;
			if (value == RequestEnum.RequestEnum_Loading)
			{
				m_progBar.IsIndeterminate = true;
				m_progBar.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				m_progBar.IsIndeterminate = false;
				m_progBar.Visibility = System.Windows.Visibility.Collapsed;
			}
			m_text.Visibility = System.Windows.Visibility.Collapsed;
			if (value == RequestEnum.RequestEnum_Loading)
			{
				m_newsList.Visibility = System.Windows.Visibility.Collapsed;
				m_text.Visibility = System.Windows.Visibility.Collapsed;
			}
			else if (value == RequestEnum.RequestEnum_Complete)
			{
				m_text.Visibility = System.Windows.Visibility.Collapsed;
				m_newsList.Visibility = System.Windows.Visibility.Visible;
			}
			else if (value == RequestEnum.RequestEnum_Unkown)
			{
				m_newsList.Visibility = System.Windows.Visibility.Collapsed;
				m_text.Text = "未知错误";
				m_text.Visibility = System.Windows.Visibility.Visible;
			}
			else if (value == RequestEnum.RequestEnum_NoResult)
			{
				m_newsList.Visibility = System.Windows.Visibility.Collapsed;
				m_text.Text = "没有结果";
				m_text.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				m_newsList.Visibility = System.Windows.Visibility.Collapsed;
				m_text.Text = "连接服务器错误";
				m_text.Visibility = System.Windows.Visibility.Visible;
			}
		}
		private void ApplicationBarMenuItem_About(object sender, EventArgs e)
		{
			// The forum address is escaped so it can travel as one query value.
			string url = "/AboutPage.xaml" + "?bbs=" + Uri.EscapeDataString(Config.Instance().GetBbsURL());
			this.NavigationService.Navigate(new Uri(url, UriKind.Relative));
		}
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);
			// Cleared on arrival, so the next departure plays the exit animation again.
			m_bNavFrom = false;
			this.ShowResourceInfo();
			MyTransitionIn.Begin();
		}

		protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
		{
			if (!m_bNavFrom)
			{
				if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Reset)
				{
					// Resets and URIs starting with "app:" pass through at once. Every other
					// departure is cancelled and kept in m_eArgs until MyTransitionOut finishes.
					if (e.Uri.OriginalString.Substring(0, 4) != "app:")
					{
						m_eArgs = e;
						e.Cancel = true;
						MyTransitionOut.Begin();
					}
				}
			}
			base.OnNavigatingFrom(e);
		}
		System.Windows.Navigation.NavigatingCancelEventArgs m_eArgs;
		bool m_bNavFrom = false;
		private void MyTransitionOut_Completed(object sender, EventArgs e)
		{
			// Set before the navigation is repeated, so OnNavigatingFrom lets it through. Only
			// Back, Forward and New modes are repeated.
			m_bNavFrom = true;
			if (m_eArgs.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
			{
				NavigationService.GoBack();
			}
			else if (m_eArgs.NavigationMode == System.Windows.Navigation.NavigationMode.Forward)
			{
				NavigationService.GoForward();
			}
			else if(m_eArgs.NavigationMode == System.Windows.Navigation.NavigationMode.New)
			{
				NavigationService.Navigate(m_eArgs.Uri);
			}
		}
		private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
		{
			this.NavigationService.Navigate(new Uri("/SettingPage.xaml", UriKind.Relative));
		}

		private void MyTransitionIn_Completed(object sender, EventArgs e)
		{
		}
		private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
		{
			// In the detail view, Back returns to the list. Only from the list does it leave the
			// page.
			if (m_bShowFirst == false)
			{
				SelectPage(true);
			}
			else
				this.NavigationService.GoBack();
		}

		private void ApplicationBarMenuItem_Update(object sender, EventArgs e)
		{
			if (Update.Instance().HasUpdate() == false)
			{
				MessageBox.Show("无可用更新!");
				return;
			}
			this.NavigationService.Navigate(new Uri("/UpdatePage.xaml", UriKind.Relative));
		}

		private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
		{
			this.NavigationService.Navigate(new Uri("/SearchPage.xaml", UriKind.Relative));
		}

		void ShowResourceInfo()
		{
			// Loading, Complete and NoResult keep what is shown. A fresh load starts from index 0.
			if (m_enum == RequestEnum.RequestEnum_Unkown || m_enum == RequestEnum.RequestEnum_Error)
			{
				SetState(RequestEnum.RequestEnum_Loading);
				m_nCurIndex = 0;
				RequestData();
			}
		}
		void RequestData()
		{
			string strURL = "http://market-server.example/myapp/api_getnews_20.php";
			strURL = strURL + "?version=2.0&optype=4&index=" + m_nCurIndex.ToString();
			strURL += "&count=20";
			Helper.CommitRequest<NewsResponse>(strURL, this );
		}
		public void OnRequestError(string strURL, Exception e)
		{
			this.Dispatcher.BeginInvoke(() =>
			{
				// An error during the first load replaces the page with error text. An error while
				// loading more only hides the list's more control.
				if (m_enum == RequestEnum.RequestEnum_Loading)
				{
					SetState(RequestEnum.RequestEnum_Error);
				}
				else
				{
					m_newsList.ShowMore(false);
					m_newsList.SetMoreState(false);
				}
			});
		}
		void ResView_OnUpdate(object sender, EventArgs e)
		{
			// The page state stays Complete here, so a failure takes the ShowMore(false) branch of
			// OnRequestError.
			m_newsList.SetMoreState(true);
			RequestData();
		}
		public void OnRequestCompleted(string strURL, object obj)
		{
			NewsResponse newsRes = (NewsResponse)obj;
			this.Dispatcher.BeginInvoke(() =>
			{
				if (newsRes.errcode == 0)
				{
					m_nMaxCount = newsRes.maxcount;
					if (m_nMaxCount != 0)
					{

						SetState(RequestEnum.RequestEnum_Complete);
						// Example: with maxcount 45, pages of 20, 20 and 5 move the index to 20,
						// 40 and 45. The more control shows after the first two pages and hides
						// after the third.
						m_nCurIndex += newsRes.news.Count();
						m_newsList.ShowMore(false);
						for (int i = 0; i < newsRes.news.Count(); i++)
						{
							News data = newsRes.news[i];
							m_newsList.AppendItem(data);
						}
						if (m_nCurIndex < m_nMaxCount)
						{
							m_newsList.ShowMore(true);
							m_newsList.SetMoreState(false);
						}
						else
						{
							m_newsList.ShowMore(false);
							m_newsList.SetMoreState(false);
						}
					}
					else
					{
						SetState(RequestEnum.RequestEnum_NoResult);
					}
				}
				else
				{
					// A non-zero errcode goes through the same path as a transport error. The
					// exception is passed as null.
					OnRequestError(strURL, null);
				}
			});
		}
		void SelectPage(bool bFirst)
		{
			if (bFirst)
			{
				ContentPanel.Visibility = System.Windows.Visibility.Visible;
				NewInfoPage.Visibility = System.Windows.Visibility.Collapsed;
				textTitle.Text = "WP7资讯";
				textTitle.Foreground = new SolidColorBrush(Colors.White);
			}
			else
			{
				ContentPanel.Visibility = System.Windows.Visibility.Collapsed;
				NewInfoPage.Visibility = System.Windows.Visibility.Visible;
				textTitle.Text = m_strTitle;
				// The detail view shows the tapped item's title in a fixed opaque colour. The list
				// view uses white.
				Color cl = new Color();
				cl.A = 255;
				cl.R = 44;
				cl.G = 154;
				cl.B = 213;
				textTitle.Foreground = new SolidColorBrush(cl);
			}
			m_bShowFirst = bFirst;
		}
		void ResView_OnClickApplication(object sender, EventArgs e)
		{
			// The list raises its click with ClickNewsEvents, which carries the title and id read
			// below.
			ClickNewsEvents evt = (ClickNewsEvents)e;
			m_strTitle = evt.m_strTitle;
			// The detail request starts before the view switches, so the loading bar is already
			// showing when the view changes.
			NewInfoPage.ShowInfo(evt.m_nID);
			SelectPage(false);
		}

		void ContentPanel_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			try
			{
				Canvas.SetLeft(m_newsList, 0);
				Canvas.SetTop(m_newsList, 0);
				// Width comes from ContentPanel.Width rather than the new size, and height is 20
				// below the new height. Any exception while sizing is ignored.
				m_newsList.Width = ContentPanel.Width;
				m_newsList.Height = e.NewSize.Height - 20;
			}
			catch (Exception)
			{
			}
		}
	}
}
