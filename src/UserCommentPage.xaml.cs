/*
 * Lets a logged-in user send a message about one app, identified by the aid query value, and
 * records it locally once the server accepts it. Loading reads the app id and the user name. Send
 * trims and escapes the text, locks the input and send button, and starts CommitRequest with this
 * page as the IRequestCallback. Both callbacks run off the UI thread, so they go through the
 * Dispatcher to restore the controls, and success adds the comment through LoginController before
 * going back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using AppMarket.Helpers;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using AppMarket.Views;
using Microsoft.Phone.Info;

namespace AppMarket
{
    /// <summary>
    /// Reply body parsed from JSON: errcode 0 is treated as success, and date is stored with the
    /// new comment.
    /// </summary>
    [DataContract]
    public class CommentResponse
    {
        [DataMember]
        public int errcode;
        [DataMember]
        public string date;
    }

    public partial class UserCommentPage : PhoneApplicationPage,IRequestCallback
    {
        string m_strGuid;
        string m_strUName;
        string m_strMsg;

        public UserCommentPage()
        {
            InitializeComponent();
            ThemeSettings.GetTheme(LayoutRoot, phone);

            Microsoft.Phone.Shell.ApplicationBar appbar = this.ApplicationBar as Microsoft.Phone.Shell.ApplicationBar;
            // A white foreground is taken as the dark theme, which gets the night colours and a
            // lighter grey label (102) than the day theme's (51).
            if (ThemeSettings.GetForegroundColor() == Colors.White)
            {
                appbar.BackgroundColor = ColorDef.AppBarBackColorInNight;
                appbar.ForegroundColor = ColorDef.AppBarForeColorInNight;
                textBlock1.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
                this.PageTitle.Foreground = ColorDef.CurBrushInNight;
            }
            else
            {
                appbar.BackgroundColor = ColorDef.AppBarBackColorInDay;
                appbar.ForegroundColor = ColorDef.AppBarForeColorInDay;
                textBlock1.Foreground = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
                this.PageTitle.Foreground = ColorDef.CurBrushInDay;
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            //关闭去掉登录页面
            IEnumerable<JournalEntry> result = App.RootFrame.BackStack;
            // If any back-stack entry points to LoginView.xaml, one entry is removed;
            // RemoveBackEntry always drops the newest entry, which is the page directly behind
            // this one.
            IEnumerator<JournalEntry> enm = result.GetEnumerator();
            while (enm.MoveNext())
            {
                if (enm.Current.Source.OriginalString.Contains("LoginView.xaml"))
                {
                    App.RootFrame.RemoveBackEntry();
                    break;
                }
            }

            // The page goes back itself, so the key's own back navigation is cancelled.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

        public void OnRequestError(string strURL, Exception e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progressBar1.Visibility = Visibility.Collapsed;
                textBox1.IsEnabled = true;
                // Buttons[0] is taken to be the send button here, in OnRequestCompleted and in
                // Send, so the app bar must keep that button first.
                ApplicationBarIconButton appbar = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                appbar.IsEnabled = true;
                MessageBox.Show("连接服务器错误");
            }
            );
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            CommentResponse response = (CommentResponse)obj;
            Dispatcher.BeginInvoke(() =>
            {
                progressBar1.Visibility = Visibility.Collapsed;
                textBox1.IsEnabled = true;
                ApplicationBarIconButton appbar = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                appbar.IsEnabled = true;
                if (response.errcode == 0)
                {
                    // m_strMsg holds the escaped text, so AddComment stores the escaped form, not
                    // the typed one, along with the server's date.
                    LoginController.Instance.AddComment(m_strGuid, m_strUName, m_strMsg, response.date);

                    NavigationService.GoBack();
                }
                else
                {
                    MessageBox.Show("未知错误");
                }
            }
                );
        }

        private void ApplicationBarMenuItem_Send(object sender, EventArgs e)
        {
            // Trimming writes back into the box, so a message of only spaces is cleared and then
            // rejected.
            textBox1.Text = textBox1.Text.Trim();
            if (textBox1.Text.Length == 0)
            {
                MessageBox.Show("请输入要发送的信息");
                return;
            }

            textBox1.IsEnabled = false;
            ApplicationBarIconButton appbar = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            appbar.IsEnabled = false;

            Escape escape = new Escape();

            // The user name and the message are escaped for the query string; the app id goes in
            // as received from the navigation query.
            string strCmdUrl = "http://market.example/myapp/api_send_msg2.php?appid="
                + m_strGuid + "&uname=" + escape.escape(m_strUName) + "&msg=";
            m_strMsg = escape.escape(textBox1.Text);
            strCmdUrl += m_strMsg;

            progressBar1.Visibility = Visibility.Visible;

            Helper.CommitRequest<CommentResponse>(strCmdUrl, this);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            m_strGuid = NavigationContext.QueryString["aid"];

            string strUName, strPassword;
            // When GetUserInfo fails the greeting is left unchanged, but m_strUName still takes
            // whatever the out parameter holds.
            if (LoginController.Instance.GetUserInfo(out strUName, out strPassword))
            {
                textBlock1.Text = "欢迎您：" + strUName;
            }

            m_strUName = strUName;

            textBox1.Focus();
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the send button disabled while the trimmed text is empty; Send repeats the
            // same check before sending.
            if (textBox1.Text.Trim().Length == 0)
            {
                ApplicationBarIconButton appbar = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                appbar.IsEnabled = false;
            }
            else
            {
                ApplicationBarIconButton appbar = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                appbar.IsEnabled = true;
            }
        }
    }
}
