/*
 * Lists resources for a search key taken from the query string, keeping one Canvas and
 * ResourceView per key in static maps so that later visits reuse them instead of rebuilding. On
 * arrival the page attaches the cached or new canvas to ContentPanel, hooks the view's click event
 * and plays an entrance animation. On leaving it detaches both. Outgoing navigation is cancelled
 * once so an exit animation can run, and is replayed when the animation finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Xml.Linq;

namespace AppMarket
{
	public partial class ApplicationDisplayPage : PhoneApplicationPage
	{
		/// <summary>
		/// Static, so entries outlive each page instance, and nothing here removes them.
		/// </summary>
		static private Dictionary<string, Canvas> s_mapKeyToCanvas = new Dictionary<string, Canvas>();
		static private Dictionary<Canvas, ResourceView> s_mapCanvasToView = new Dictionary<Canvas, ResourceView>();
		private Canvas m_canvas;
		private string m_strSearchKey;
		private ResourceView m_resView;
		/// <summary>
		/// The cancelled navigation, which MyTransitionOut_Completed replays.
		/// </summary>
		private NavigatingCancelEventArgs m_eArgs;
		/// <summary>
		/// True only while replaying, so OnNavigatingFrom lets the second attempt through;
		/// OnNavigatedTo clears it.
		/// </summary>
		private bool m_bNavFrom;

		public ApplicationDisplayPage()
		{
			InitializeComponent();
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			// The cached view outlives this page, so the page removes its click handler as well as
			// the canvas.
			ContentPanel.Children.Remove(m_canvas);
			// The cached view outlives this page, so the page lets go of its click event.
			if (m_resView != null)
				m_resView.OnClickApplication -= new ResourceView.ClickApplicationHandler(ResView_OnClickApplication);
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			// Both SearchKey and Title must be present, because the QueryString indexer throws on
			// a missing key.
			m_strSearchKey = base.NavigationContext.QueryString["SearchKey"];
			textTitle.Text = base.NavigationContext.QueryString["Title"];

			ShowResourceInfo();

			m_bNavFrom = false;
			MyTransitionIn.Begin();
		}

		protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
			// Refresh and URIs starting with "app:" pass straight through without the exit
			// animation.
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
			try
			{
				// Set before navigating so the re-entered OnNavigatingFrom does not cancel again.
				// Any exception from the replay is swallowed and the page stays; modes other than
				// Back, Forward and New are not replayed.
				m_bNavFrom = true;
				if (m_eArgs.NavigationMode == NavigationMode.Back)
					NavigationService.GoBack();
				else if (m_eArgs.NavigationMode == NavigationMode.Forward)
					NavigationService.GoForward();
				else if (m_eArgs.NavigationMode == NavigationMode.New)
					NavigationService.Navigate(m_eArgs.Uri);
			}
			catch (Exception)
			{
			}
		}

		private void ShowResourceInfo()
		{
			if (m_canvas != null)
			{
				ContentPanel.Children.Remove(m_canvas);
			}

			Canvas canvas;
			// First visit for a key: the canvas takes ContentPanel's current actual size, and both
			// maps are filled before Initialize, which runs once per key.
			if (!s_mapKeyToCanvas.TryGetValue(m_strSearchKey, out canvas))
			{
				canvas = new Canvas();
				Canvas.SetTop(canvas, 0);
				Canvas.SetLeft(canvas, 0);
				canvas.Width = ContentPanel.ActualWidth;
				canvas.Height = ContentPanel.ActualHeight;
				ContentPanel.Children.Add(canvas);

				ResourceView resView = new ResourceView(true, null, this, canvas, true, 9, m_strSearchKey, true, true, "ad");
				resView.OnClickApplication += new ResourceView.ClickApplicationHandler(ResView_OnClickApplication);
				s_mapCanvasToView[canvas] = resView;
				s_mapKeyToCanvas[m_strSearchKey] = canvas;
				
				resView.Initialize();
			}
			else
			{
				ContentPanel.Children.Add(canvas);
				// Re-subscribe because OnNavigatedFrom removed this page's handler from the cached
				// view.
				s_mapCanvasToView[canvas].OnClickApplication += new ResourceView.ClickApplicationHandler(ResView_OnClickApplication);
			}

			s_mapCanvasToView[canvas].Display();
			m_resView = s_mapCanvasToView[canvas];
			m_canvas = canvas;
		}

		void ResView_OnClickApplication(object sender, EventArgs e)
		{
			ClickApplication.Begin();
		}

		private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/SettingPage.xaml", UriKind.Relative));
		}

		private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
		{
			NavigationService.Navigate(new Uri("/SearchPage.xaml", UriKind.Relative));
		}

		private void ApplicationBarMenuItem_Update(object sender, EventArgs e)
		{
			if (!Update.Instance().HasUpdate())
			{
				MessageBox.Show("无可用更新!");
				return;
			}
			NavigationService.Navigate(new Uri("/UpdatePage.xaml", UriKind.Relative));
		}

		private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
		{
			NavigationService.GoBack();
		}

		private void ApplicationBarMenuItem_About(object sender, EventArgs e)
		{
			String strURI = "/AboutPage.xaml?";
			// EscapeDataString keeps characters such as & or ? in the URL from splitting the query
			// string.
			strURI += "bbs=" + Uri.EscapeDataString(Config.Instance().GetBbsURL());
			NavigationService.Navigate(new Uri(strURI, UriKind.Relative));
		}

		/// <summary>
		/// Keeps the canvas pinned at 0,0 and the same size as ContentPanel. If the panel grows to
		/// 480 by 696, the canvas becomes 480 by 696 and UpdateLayout gets the same pair.
		/// </summary>
		private void ContentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			Canvas.SetLeft(m_canvas, 0);
			Canvas.SetTop(m_canvas, 0);
			m_canvas.Width = e.NewSize.Width;
			m_canvas.Height = e.NewSize.Height;

			m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
		}
	}
}
