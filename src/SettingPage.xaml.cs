/*
 * Edits four Config flags through pairs of radio buttons. Loaded checks one button in each pair
 * from the current values, and each click writes its flag at once. The pairs do not follow number
 * order, so radioButton4 means ShowAll true and radioButton6 means ShowOriginal true. Navigation
 * away uses the same cancel, animate and replay pattern as the other pages, with m_bNavFrom
 * letting the replay through.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Runtime.Serialization.Json;

namespace AppMarket
{
	public partial class SettingPage : PhoneApplicationPage
	{
		private NavigatingCancelEventArgs m_eArgs;
		private bool m_bNavFrom;

		public SettingPage()
		{
			InitializeComponent();
		}

		private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
		{
			NavigationService.GoBack();
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);
			m_bNavFrom = false;
			MyTransitionIn.Begin();
		}

		protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
			// Refresh and "app:" URIs skip the exit animation; other navigations are cancelled
			// here and replayed from MyTransitionOut_Completed.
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
			// Set before replaying so the cancel branch is skipped the second time. Modes other
			// than Back, Forward and New are dropped.
			m_bNavFrom = true;
			if (m_eArgs.NavigationMode == NavigationMode.Back)
				NavigationService.GoBack();
			else if (m_eArgs.NavigationMode == NavigationMode.Forward)
				NavigationService.GoForward();
			else if (m_eArgs.NavigationMode == NavigationMode.New)
				NavigationService.Navigate(m_eArgs.Uri);
		}


		/// <summary>
		/// Enabled gives a green foreground and one label; disabled gives a red foreground and the
		/// other.
		/// </summary>
		private void SetButtonState(Button btn, bool bEnable)
		{
			if (bEnable)
			{
				btn.Foreground = new SolidColorBrush(Color.FromArgb(255, 147, 222, 34));
				btn.Content = "启用";
			}
			else
			{
				btn.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 34, 34));
				btn.Content = "关闭";
			}
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
		}

		private void button2_Click(object sender, RoutedEventArgs e)
		{
		}

		private void button3_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Button to flag: 1 and 2 set PriorityChinese true and false, 4 and 3 set ShowAll true and
		/// false, 7 and 8 set OnlyEnabled true and false, and 6 and 5 set ShowOriginal true and
		/// false.
		/// </summary>
		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
			if (Config.Instance().PriorityChinese)
				radioButton1.IsChecked = true;
			else
				radioButton2.IsChecked = true;

			if (Config.Instance().ShowAll)
				radioButton4.IsChecked = true;
			else
				radioButton3.IsChecked = true;

			if (Config.Instance().OnlyEnabled)
				radioButton7.IsChecked = true;
			else
				radioButton8.IsChecked = true;

			if (Config.Instance().ShowOriginal)
				radioButton6.IsChecked = true;
			else
				radioButton5.IsChecked = true;
		}

		/// <summary>
		/// Each handler writes straight to the Config singleton; nothing on this page saves or
		/// reverts the change.
		/// </summary>
		private void radioButton1_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().PriorityChinese = true;
		}

		private void radioButton2_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().PriorityChinese = false;
		}

		private void radioButton3_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().ShowAll = false;
		}

		private void radioButton4_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().ShowAll = true;
		}

		private void radioButton5_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().ShowOriginal = false;
		}

		private void radioButton6_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().ShowOriginal = true;
		}

		private void radioButton7_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().OnlyEnabled = true;
		}

		private void radioButton8_Click(object sender, RoutedEventArgs e)
		{
			Config.Instance().OnlyEnabled = false;
		}
	}
}
