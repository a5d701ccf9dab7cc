/*
 * Shows a ResourceView drawn straight into ContentPanel, built once per page instance from the
 * user ID in Config and redisplayed on each visit. Navigation away follows the same pattern as the
 * other pages: cancel, play MyTransitionOut, then replay the stored navigation with m_bNavFrom
 * set. Menu items open the settings, search, downloads, update and about pages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Resources;

namespace AppMarket
{
	public partial class GuessLikePage : PhoneApplicationPage
	{
		private ResourceView m_resView;
		private NavigatingCancelEventArgs m_eArgs;
		private bool m_bNavFrom;

		public GuessLikePage()
		{
			InitializeComponent();
		}

		private void ApplicationBarMenuItem_About(object sender, EventArgs e)
		{
			String strURI = "/AboutPage.xaml?";
			strURI += "bbs=" + Uri.EscapeDataString(Config.Instance().GetBbsURL());
			NavigationService.Navigate(new Uri(strURI, UriKind.Relative));
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);
			
			ShowResourceInfo();

			m_bNavFrom = false;
			MyTransitionIn.Begin();
		}

		protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
			// Refresh and "app:" URIs are not intercepted; every other navigation is cancelled
			// once and replayed after the exit animation.
			if (!m_bNavFrom && e.NavigationMode != NavigationMode.Refresh && e.Uri.OriginalString.Substring(0, 4) != "app:")
			{
				m_eArgs = e;
				e.Cancel = true;
				MyTransitionOut.Begin();
			}
			base.OnNavigatingFrom(e);
		}

		private void MyTransitionOut_Completed(object sender, EventArgs e)
		{
			// Set first so the replayed navigation is not cancelled again. Back, Forward and New
			// are the only modes replayed.
			m_bNavFrom = true;
			if (m_eArgs.NavigationMode == NavigationMode.Back)
				NavigationService.GoBack();
			else if (m_eArgs.NavigationMode == NavigationMode.Forward)
				NavigationService.GoForward();
			else if (m_eArgs.NavigationMode == NavigationMode.New)
				NavigationService.Navigate(m_eArgs.Uri);
		}

		private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/SettingPage.xaml", UriKind.Relative));
		}

		private void MyTransitionIn_Completed(object sender, EventArgs e)
		{
		}

		private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
		{
			NavigationService.GoBack();
		}

		private void ApplicationBarMenuItem_DownloadMgr(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/DownloadPage.xaml", UriKind.Relative));
		}

		private void ApplicationBarMenuItem_Update(object sender, EventArgs e)
		{
			if (!Update.Instance().HasUpdate())
			{
				// With no update, show a message and stay on the page.
				MessageBox.Show("无可用更新!");
				return;
			}
			NavigationService.Navigate(new Uri("/UpdatePage.xaml", UriKind.Relative));
		}

		private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/SearchPage.xaml", UriKind.Relative));
		}

		private void ShowResourceInfo()
		{
			// The view is created and initialized only on the first visit to this instance; later
			// visits just call Display.
			if (m_resView == null)
			{
				m_resView = new ResourceView(true, null, this, ContentPanel, false, 10, Config.Instance().GetUserID(), true, true, "gl");
				m_resView.OnClickApplication += new ResourceView.ClickApplicationHandler(ResView_OnClickApplication);
				m_resView.Initialize();
			}
			m_resView.Display();
		}

		void ResView_OnClickApplication(object sender, EventArgs e)
		{
			ClickApplication.Begin();
		}

		private void ContentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// SizeChanged may arrive before the first ShowResourceInfo, so the view is resized
			// only once it exists.
			if (m_resView != null)
			{
				m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
			}
		}
	}
}
