/*
 * Login and registration page with two pivot items: index 0 takes a name and password for login,
 * index 1 a name, password and email for registration, and the first application bar button acts
 * on whichever item is shown. The constructor subscribes to the LoginController singleton's four
 * result events and prefills the login fields from Config. Login or Register validate the input,
 * start the request and call SetState or SetRegistState with 0 to lock the form. The controller
 * callbacks then run on the Dispatcher and call the same state method with 1 on success, or with 2
 * and a message on failure. The subscriptions are removed when the page is left by Back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Coding4Fun.Phone.Controls;
using System.IO.IsolatedStorage;

namespace AppMarket.Views
{
    /// <summary>
    /// Object assigned to pivot.Title by the constructor, carrying the header text together with
    /// the brush picked for the current theme.
    /// </summary>
    public class PivotTitle
    {
        public string TitleText
        {
            get;
            set;
        }
        public SolidColorBrush TitleColor
        {
            get;
            set;
        }
    }

    public partial class LoginView : PhoneApplicationPage
    {
        /// <summary>
        /// Focus handlers go only to the registration name and email boxes, so the login name box
        /// gets no placeholder swapping even though the handlers also accept the name "name".
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
            pivot.SelectionChanged += pivot_SelectionChanged;
            registname.GotFocus += PhoneTextBox_GotFocus;
            email.GotFocus += PhoneTextBox_GotFocus;
            registname.LostFocus += PhoneTextBox_LostFocus;
            email.LostFocus += PhoneTextBox_LostFocus;

            // Subscriptions to the singleton keep reaching this page until OnNavigatedFrom removes
            // them on a Back navigation, and every new instance of the page adds its own set.
            LoginController.Instance.OnRegister += new LoginController.RegisterHandler(Instance_OnRegister);
            LoginController.Instance.OnRegisterError += new EventHandler(Instance_OnRegisterError);
            LoginController.Instance.OnLogin += new LoginController.LoginEventHandler(Instance_OnLogin);
            LoginController.Instance.OnLoginError += new EventHandler(Instance_OnLoginError);
            // One button serves both actions: its Text decides what loginIconBtn_Click does, and
            // pivot_SelectionChanged keeps that Text in step with the shown pivot item.
            loginIconBtn = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            loginIconBtn.Click += new EventHandler(loginIconBtn_Click);
            PivotTitle title = new PivotTitle() { TitleText = ("ixvarix" + "应用") };
            // The theme check compares against the exact string "Day", and any other result takes
            // the night branch; both branches color the title, the application bar and the login
            // and registration fields.
            if (Helpers.ThemeSettings.IsDay() == "Day")
            {
                title.TitleColor = ColorDef.CurBrushInDay;
                this.pivot.Title = title;
                base.ApplicationBar.BackgroundColor = ColorDef.AppBarBackColorInDay;
                base.ApplicationBar.ForegroundColor = ColorDef.AppBarForeColorInDay;
                this.registpassword.BackgroundBrush = this.password.BackgroundBrush = ColorDef.BackColorBrushInDay;
                this.registpassword.BorderColorBrush = this.password.BorderColorBrush = ColorDef.BorderColorBrushInDay;
                this.registpassword.ForeBrush = this.password.ForeBrush = new SolidColorBrush(Colors.Black);
                name.Background = ColorDef.BackColorBrushInDay;
                name.BorderBrush = ColorDef.BorderColorBrushInDay;
                name.Foreground = new SolidColorBrush(Colors.Black);
            }
            else
            {
                title.TitleColor = ColorDef.CurBrushInNight;
                this.pivot.Title = title;
                base.ApplicationBar.BackgroundColor = ColorDef.AppBarBackColorInNight;
                base.ApplicationBar.ForegroundColor = ColorDef.AppBarForeColorInNight;
                registpassword.Background = this.password.BackgroundBrush = new SolidColorBrush(Colors.White);
                this.registpassword.BorderColorBrush = this.password.BorderColorBrush = ColorDef.BorderColorBrushInNight;
                this.registpassword.ForeBrush = this.password.ForeBrush = ColorDef.ForeColorBrushInNight;
                name.Background = new SolidColorBrush(Colors.White);
                name.BorderBrush = ColorDef.BorderColorBrushInNight;
                name.Foreground = ColorDef.ForeColorBrushInDay;
            }
            // Both login fields are filled only when both loaded values come back non-null;
            // otherwise the boxes keep the text declared in XAML.
            string strName = null;
            string strPassword = null;
            LoadNameAndPassword(ref strName, ref strPassword);
            if (strName != null && strPassword != null)
            {
                name.Text = strName;
                password.PasswordText = strPassword;
            }
        }

        /// <summary>
        /// Indices other than 0 and 1 leave the text unchanged. The texts set here ("注册" register,
        /// "登陆" login) are the strings loginIconBtn_Click compares against, so changing one means
        /// changing both.
        /// </summary>
        void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pivot.SelectedIndex == 1)
            {
                loginIconBtn.Text = "注册";
            }
            if(pivot.SelectedIndex == 0)
            {
                loginIconBtn.Text = "登陆";
            }
        }

        /// <summary>
        /// Puts the placeholder back ("账号" for the name boxes, "邮箱" for email) when a box is left
        /// empty. Boxes are matched by their XAML Name, so a renamed control falls through to the
        /// default branch and gets no placeholder.
        /// </summary>
        void PhoneTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PhoneTextBox tb = sender as PhoneTextBox;
            string strTempName = tb.Name;
            switch (strTempName)
            {
                case "name":
                case "registname":
                    if (tb.Text == "")
                    {
                        tb.Text = "账号";
                    }
                    break;
                case "email":
                    if (tb.Text == "")
                    {
                        tb.Text = "邮箱";
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the placeholder on focus so typing starts in an empty box; any other text,
        /// including the user's input, is left alone.
        /// </summary>
        void PhoneTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PhoneTextBox tb = sender as PhoneTextBox;
            string strTempName = tb.Name;
            switch (strTempName)
            {
                case "name":
                case "registname":
                    if (tb.Text == "账号")
                    {
                        tb.Text = string.Empty;
                        tb.Focus();
                    }
                    break;
                case "email":
                    if (tb.Text == "邮箱")
                    {
                        tb.Text = string.Empty;
                        tb.Focus();
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 登陆页面回调
        /// </summary>
        #region
        void Instance_OnLoginError(object sender, EventArgs e)
        {
            // Every controller callback queues its UI work through the page Dispatcher, so the
            // controls are only touched on the UI thread whichever thread raises the event.
            base.Dispatcher.BeginInvoke(() =>
            {
                SetState(2, "访问服务器错误");
            });
        }

        /// <summary>
        /// A positive uid means success. On failure, -1 maps to an unknown user, -2 to a wrong
        /// password, and every other non-positive value to a generic error message.
        /// </summary>
        void Instance_OnLogin(object sender, LoginArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (e.m_login.uid > 0)
                {
                    // SetState(0) disabled these boxes while the request ran, so their text still
                    // matches what Login sent.
                    string strName = name.Text;
                    string strPassword = password.PasswordText;

                    // Runs before SetState(1), which also copies the controller's user info into
                    // IsolatedStorageSettings under separate keys.
                    SaveNameAndPassword(strName, strPassword);

                    SetState(1);
                }
                else
                {
                    if (e.m_login.uid == -1)
                    {
                        SetState(2, "用户不存在");
                    }
                    else if (e.m_login.uid == -2)
                    {
                        SetState(2, "密码错误");
                    }
                    else
                    {
                        SetState(2, "未定义错误");
                    }
                }
            });
        }


        /// <summary>
        /// Register failures go through SetRegistState, which re-enables only the registration
        /// fields.
        /// </summary>
        void Instance_OnRegisterError(object sender, EventArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                SetRegistState(2, "访问服务器错误");
            });
        }

        /// <summary>
        /// Writes the keys that LoadNameAndPassword reads in the constructor. The password goes
        /// through ProtectPassword here and UnprotectPassword on load, so the two calls must stay
        /// paired.
        /// </summary>
        void SaveNameAndPassword(string strName, string strPassword)
        {
            Config.Instance().WriteString("login_name", strName);
            Config.Instance().WriteString("login_password", LoginController.ProtectPassword(strPassword));
        }

        /// <summary>
        /// The results come back through the ref parameters, and both are assigned on every call.
        /// </summary>
        void LoadNameAndPassword(ref string strName, ref string strPassword)
        {
            strName = Config.Instance().ReadString("login_name");
            strPassword = LoginController.UnprotectPassword(Config.Instance().ReadString("login_password"));
        }

        /// <summary>
        /// Codes -1 to -6 each map to one rejection message: invalid name, illegal characters, name
        /// taken, bad email format, email not allowed, or email already registered. Any other
        /// non-positive code gets a generic message. On success, the registration credentials
        /// overwrite the saved login ones and the page navigates back.
        /// </summary>
        void Instance_OnRegister(object sender, LoginArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (e.m_login.uid > 0)
                {
                    string strName = registname.Text;
                    string strPassword = registpassword.PasswordText;

                    SaveNameAndPassword(strName, strPassword);

                    SetRegistState(1);
                    // Leaving by Back runs OnNavigatedFrom, which removes this page's controller
                    // subscriptions.
                    this.NavigationService.GoBack();
                }
                else
                {
                    if (e.m_login.uid == -1)
                    {
                        SetRegistState(2, "用户名不合法");
                    }
                    else if (e.m_login.uid == -2)
                    {
                        SetRegistState(2, "包含非法字符");
                    }
                    else if (e.m_login.uid == -3)
                    {
                        SetRegistState(2, "用户名已经存在");
                    }
                    else if (e.m_login.uid == -4)
                    {
                        SetRegistState(2, "Email 格式有误");
                    }
                    else if (e.m_login.uid == -5)
                    {
                        SetRegistState(2, "Email 不允许注册");
                    }
                    else if (e.m_login.uid == -6)
                    {
                        SetRegistState(2, "该 Email 已经被注册");
                    }
                    else
                    {
                        SetRegistState(2, "未定义错误");
                    }
                }
            });
        }
        #endregion


        /// <summary>
        /// Any text other than "登陆" runs Register.
        /// </summary>
        void loginIconBtn_Click(object sender, EventArgs e)
        {
            if (loginIconBtn.Text == "登陆")
            {
                Login();
            }
            else
            {
                Register();
            }
        }

        /// <summary>
        /// The name is not compared with a placeholder here because the constructor attaches no
        /// placeholder handlers to the login name box. The result arrives later through
        /// Instance_OnLogin or Instance_OnLoginError.
        /// </summary>
        void Login()
        {
            string strName = name.Text;
            string strPassword = password.PasswordText;

            if (strName.Length == 0)
            {
                MessageBox.Show("用户名不能为空");
                return;
            }
            if (strPassword.Length == 0)
            {
                MessageBox.Show("密码不能为空");
                return;
            }
            LoginController.Instance.Login(strName, strPassword);
            SetState(0);

        }


        /// <summary>
        /// The name and email are checked against their placeholder strings as well as for
        /// emptiness, because the placeholder handlers fill empty boxes with those words.
        /// </summary>
        void Register()
        {
            string strName = registname.Text;
            string strPassword = registpassword.PasswordText;
            string strEmail = email.Text;

            // "账号" and "邮箱" are the boxes' placeholders, not input.
            if (strName.Length == 0 || strName == "账号")
            {
                MessageBox.Show("用户名不能为空");
                return;
            }
            if (strPassword.Length == 0)
            {
                MessageBox.Show("密码不能为空");
                return;
            }
            if (strEmail.Length == 0 || strEmail == "邮箱")
            {
                MessageBox.Show("Email不能为空");
                return;
            }
            LoginController.Instance.Register(strName, strPassword, strEmail);

            SetRegistState(0);
        }

        /// <summary>
        /// State 0 disables the registration fields, dims the page to half opacity and shows an
        /// indeterminate progress indicator in the system tray. States 1 and 2 hide the tray and
        /// re-enable the fields; 1 also stores the controller's user info and 2 shows strMsg in a
        /// toast. Any other value does nothing.
        /// </summary>
        void SetRegistState(int nState, string strMsg = "")
        {
            if (nState == 0)
            {
                ProgressIndicator progress = new ProgressIndicator()
                {
                    IsIndeterminate = true,
                    IsVisible = true
                };
                // At tray opacity 0.1 the tray stays nearly transparent while it carries the
                // progress indicator.
                SystemTray.SetOpacity(this, 0.1);
                SystemTray.SetProgressIndicator(this, progress);
                SystemTray.SetIsVisible(this, true);

                this.registname.IsEnabled = false;
                this.registpassword.IsEnabled = false;
                this.email.IsEnabled = false;

                this.Opacity = 0.5;
            }
            else if (nState == 1)
            {
                SystemTray.SetIsVisible(this, false);

                this.registname.IsEnabled = true;
                this.registpassword.IsEnabled = true;
                this.email.IsEnabled = true;

                this.Opacity = 1;
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                string strName, strPassword;
                // Storage happens only when GetUserInfo returns true. LoginPanel's
                // UserControl_Loaded reads these same "bbs_username" and "bbs_password" keys to
                // prefill its fields.
                if (LoginController.Instance.GetUserInfo(out strName, out strPassword))
                {
                    settings["bbs_username"] = strName;
                    settings["bbs_password"] = LoginController.ProtectPassword(strPassword);

                    settings.Save();
                }
            }
            else if (nState == 2)
            {
                SystemTray.SetIsVisible(this, false);

                this.registname.IsEnabled = true;
                this.registpassword.IsEnabled = true;
                this.email.IsEnabled = true;

                Coding4Fun.Phone.Controls.ToastPrompt toast = new Coding4Fun.Phone.Controls.ToastPrompt()
                {
                    Title = "提示:",
                    Message = strMsg

                };
                toast.Show();
                // Restores the full opacity that state 0 halved.
                this.Opacity = 1;
            }
        }

        /// <summary>
        /// Same busy, success and error handling as SetRegistState, applied to the login fields
        /// name and password.
        /// </summary>
        void SetState(int nState, string strMsg="")
        {
            if (nState == 0)
            {
                ProgressIndicator progress = new ProgressIndicator()
                {
                    IsIndeterminate = true,
                    IsVisible = true
                };
                SystemTray.SetOpacity(this, 0.1);
                SystemTray.SetProgressIndicator(this, progress);
                SystemTray.SetIsVisible(this, true);

                this.name.IsEnabled = false;
                this.password.IsEnabled = false;

                this.Opacity = 0.5;
            }
            else if (nState == 1)
            {
                SystemTray.SetIsVisible(this, false);

                this.name.IsEnabled = true;
                this.password.IsEnabled = true;

                this.Opacity = 1;
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                string strName, strPassword;
                if (LoginController.Instance.GetUserInfo(out strName, out strPassword))
                {
                    settings["bbs_username"] = strName;
                    settings["bbs_password"] = LoginController.ProtectPassword(strPassword);

                    settings.Save();
                }
            }
            else if (nState == 2)
            {
                SystemTray.SetIsVisible(this, false);

                this.name.IsEnabled = true;
                this.password.IsEnabled = true;

                Coding4Fun.Phone.Controls.ToastPrompt toast = new Coding4Fun.Phone.Controls.ToastPrompt()
                {
                    Title = "提示:",
                    Message = strMsg

                };
                toast.Show();
                this.Opacity = 1;
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // A page left by Back is done with: it stops listening to the shared login controller.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                // Removing a freshly built delegate works because delegate equality compares
                // target and method, so this drops the handlers the constructor added.
                LoginController.Instance.OnRegister -= new LoginController.RegisterHandler(Instance_OnRegister);
                LoginController.Instance.OnRegisterError -= new EventHandler(Instance_OnRegisterError);
                LoginController.Instance.OnLogin -= new LoginController.LoginEventHandler(Instance_OnLogin);
                LoginController.Instance.OnLoginError -= new EventHandler(Instance_OnLoginError);
            }
        }

        /// <summary>
        /// When this page is reached again by Back it immediately navigates back once more, so it
        /// is never shown a second time from the back stack.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                base.NavigationService.GoBack();
            }
        }
    }
}
