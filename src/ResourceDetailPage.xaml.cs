/*
 * Shows one application's details in four pivot items, built in the constructor from the data left
 * in sm_data. A login overlay disables and dims the pivot. Hiding it refreshes the greeting and,
 * if the user is now logged in, opens the comment page for this app ID. Back, whether from the key
 * or the menu, closes the overlay first instead of leaving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Runtime.Serialization.Json;

namespace AppMarket
{
	public partial class ResourceDetailPage : PhoneApplicationPage
	{
		private AppDetailMain m_detail;
		private AppDetailScreen m_screen;
		private AppDetailComment m_comment;
		private AppDetailRecommend m_recommend;
		private ResourceViewItemData m_resData;		//显示的App信息
		/// <summary>
		/// Must be set before the page is constructed, because the constructor reads it once.
		/// </summary>
		public static ResourceViewItemData sm_data;

		public ResourceDetailPage()
		{
			InitializeComponent();
			m_resData = sm_data;
			loginPanel1.SetDetailPage(this);
			ShowUserInfo();

			m_detail = new AppDetailMain(this, m_resData);
			m_screen = new AppDetailScreen(this, m_resData);
			m_comment = new AppDetailComment(m_resData);
			m_recommend = new AppDetailRecommend(this, m_resData);

            PivotItem item1 = new PivotItem();
            item1.Header = "详细信息";
            item1.Content = m_detail;
            pivot.Items.Add(item1);
			// Only the first two items get a height: with a pivot.Height of 800, each would be
			// 640.
			m_detail.Height = pivot.Height - 160;
            PivotItem item2 = new PivotItem();
            item2.Header = "屏幕截图";
            item2.Content = m_screen;
            pivot.Items.Add(item2);
			m_screen.Height = pivot.Height - 160;
            PivotItem item3 = new PivotItem();
            item3.Header = "相关推荐";
            item3.Content = m_recommend;
            pivot.Items.Add(item3);
            PivotItem item4 = new PivotItem();
            item4.Header = "用户评论";
            item4.Content = m_comment;
            pivot.Items.Add(item4);
		}

		private void ShowUserInfo()
		{
			string strName, strPassword;
			// Falls back to an empty greeting when no stored user info exists.
			if (LoginController.Instance.GetUserInfo(out strName, out strPassword))
				textBlock1.Text = "欢迎您：" + strName;
			else
				textBlock1.Text = "";
		}

		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
		}


		public void OnInstall()
		{
			ClickApplication.Begin();
		}

		private void ClickApplication_Completed(object sender, EventArgs e)
		{
			// Stopping returns the animated properties to their base values, so the next OnInstall
			// starts from the beginning.
			ClickApplication.Stop();
		}

		public void ShowLoginPanel()
		{
			loginPanel1.Visibility = Visibility.Visible;
			loginPanel1.Active();
			pivot.IsEnabled = false;
			pivot.Opacity = 0.5;
		}

		public void HideLoginPanel()
		{
			loginPanel1.Visibility = Visibility.Collapsed;
			pivot.IsEnabled = true;
			pivot.Opacity = 1;
			ShowUserInfo();
			if (LoginController.Instance.IsLogin())
			{
				string strURI = "/UserCommentPage.xaml?aid=" + m_resData.m_strAppID;
				NavigationService.Navigate(new Uri(strURI, UriKind.Relative));
			}
		}

		/// <summary>
		/// False does nothing. True opens the comment page when logged in; otherwise it shows the
		/// login overlay, and HideLoginPanel then retries the navigation.
		/// </summary>
		public void ShowComment(bool bComment)
		{
			if (bComment)
			{
				if (LoginController.Instance.IsLogin())
				{
					string strURI = "/UserCommentPage.xaml?aid=" + m_resData.m_strAppID;
					NavigationService.Navigate(new Uri(strURI, UriKind.Relative));
				}
				else
					ShowLoginPanel();
			}
		}

		private void ApplicationBarMenuItem_Add(object sender, EventArgs e)
		{
			ShowComment(true);
		}

		private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
		{
			if (loginPanel1.Visibility == Visibility.Visible)
				HideLoginPanel();
			else
				NavigationService.GoBack();
		}

		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			if (loginPanel1.Visibility == Visibility.Visible)
			{
				HideLoginPanel();
				// Cancelling keeps the page, so the press only closes the overlay.
				e.Cancel = true;
			}
			base.OnBackKeyPress(e);
		}
	}
}
