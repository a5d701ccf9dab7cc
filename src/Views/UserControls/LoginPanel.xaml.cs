/*
 * Embedded login and registration panel that a host page shows and hides, and that shares the
 * LoginController singleton with LoginView. The constructor subscribes to the controller's four
 * result events and Release removes them. SetDetailPage records the host, so that a successful
 * result can call its HideLoginPanel. button1 switches the panel into registration mode, after
 * which button2 runs Register instead of Login; both actions lock the controls with SetState(0),
 * and the dispatched callbacks call SetState with 1 or 2. When the control loads, credentials
 * stored under the "bbs_" keys fill its fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;

namespace AppMarket.Views.UserControls
{
    public partial class LoginPanel : UserControl
    {
        /// <summary>
        /// Either host may be set. On success each non-null host gets HideLoginPanel, so setting
        /// both hides both.
        /// </summary>
        ResourceDetailPage m_page;
        EvaluateView evaluateView;

        /// <summary>
        /// A change applies Visibility at once and then starts a 300 ms sine-eased animation:
        /// showing fades opacity from 0 to 1 while sliding down from 40 units above, and hiding
        /// fades from 1 to 0 while sliding 40 units up.
        /// </summary>
        public Visibility PanelVisibility
        {
            get
            {
                return this.Visibility;
            }
            set
            {
                // Setting the current value again returns without animating, so a repeated show
                // does not restart the animation.
                if (this.Visibility != value)
                {
                    this.Visibility = value;
                    if (this.Visibility == Visibility.Visible)
                    {
                        // A fresh TranslateTransform starts at Y 0, so the offsets are relative to
                        // the resting position: Y goes from -40 to 0 when showing, and from 0 to
                        // -40 in the hide branch.
                        TranslateTransform trans = new TranslateTransform();
                        this.RenderTransform = trans;
                        Storyboard storyBoardShow = new Storyboard();
                        DoubleAnimation daShow = Helpers.StoryBoardManager.CreateDoubleAnimation(0.0f, 1f, new SineEase(), this, LoginPanel.OpacityProperty, TimeSpan.FromMilliseconds(300f));
                        storyBoardShow.Children.Add(daShow);
                        daShow = Helpers.StoryBoardManager.CreateDoubleAnimation((trans.Y - 40f), trans.Y, new SineEase(), trans, TranslateTransform.YProperty, TimeSpan.FromMilliseconds(300f));
                        storyBoardShow.Children.Add(daShow);
                        daShow = null;
                        storyBoardShow.Begin();
                    }
                    else
                    {
                        TranslateTransform trans = new TranslateTransform();
                        this.RenderTransform = trans;
                        Storyboard storyBoardHide = new Storyboard();
                        DoubleAnimation da = Helpers.StoryBoardManager.CreateDoubleAnimation(1.0, 0.0, new SineEase(), this, LoginPanel.OpacityProperty, TimeSpan.FromMilliseconds(300f));
                        storyBoardHide.Children.Add(da);
                        da = Helpers.StoryBoardManager.CreateDoubleAnimation((trans.Y), (trans.Y - 40f), new SineEase(), trans, TranslateTransform.YProperty, TimeSpan.FromMilliseconds(300f));
                        storyBoardHide.Children.Add(da);
                        da = null;
                        storyBoardHide.Begin();
                    }
                }
            }
        }
        
        /// <summary>
        /// Each instance subscribes here, and the singleton keeps calling into the panel until
        /// Release runs.
        /// </summary>
        public LoginPanel()
        {
            InitializeComponent();

            LoginController.Instance.OnRegister += new LoginController.RegisterHandler(Instance_OnRegister);
            LoginController.Instance.OnRegisterError += new EventHandler(Instance_OnRegisterError);
            LoginController.Instance.OnLogin +=new LoginController.LoginEventHandler(Instance_OnLogin);
            LoginController.Instance.OnLoginError += new EventHandler(Instance_OnLoginError);
        }

        // Its page calls this when it is left by Back: the panel stops listening to the shared
        // login controller.
        public void Release()
        {
            // Works with new delegates because delegate equality compares target and method, so
            // this removes the handlers added in the constructor.
            LoginController.Instance.OnRegister -= new LoginController.RegisterHandler(Instance_OnRegister);
            LoginController.Instance.OnRegisterError -= new EventHandler(Instance_OnRegisterError);
            LoginController.Instance.OnLogin -= new LoginController.LoginEventHandler(Instance_OnLogin);
            LoginController.Instance.OnLoginError -= new EventHandler(Instance_OnLoginError);
        }

        /// <summary>
        /// The two overloads fill separate fields, so one panel can hold both hosts at once.
        /// </summary>
        public void SetDetailPage(ResourceDetailPage page)
        {
            m_page = page;
        }

        public void SetDetailPage(EvaluateView page)
        {
            evaluateView = page;
        }

        /// <summary>
        /// Errors here are shown in a modal MessageBox through SetState(2), not in a toast as
        /// LoginView does.
        /// </summary>
        void Instance_OnLoginError(object sender, EventArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                SetState(2, "访问服务器错误");
            });
        }

        /// <summary>
        /// Uses the same uid codes as LoginView's login callback. Nothing is written to Config
        /// here; SetState(1) stores only the controller's user info.
        /// </summary>
        void Instance_OnLogin(object sender, LoginArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (e.m_login.uid > 0)
                {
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
        /// Register errors use the same SetState as login, since one set of controls serves both
        /// modes.
        /// </summary>
        void Instance_OnRegisterError(object sender, EventArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                SetState(2, "访问服务器错误");
            });
        }

        /// <summary>
        /// The negative codes -1 to -6 map to the same rejection messages as LoginView's register
        /// callback, and on success SetState(1) hides the host panels.
        /// </summary>
        void Instance_OnRegister(object sender, LoginArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (e.m_login.uid > 0)
                {
                    SetState(1);
                }
                else
                {
                    if (e.m_login.uid == -1)
                    {
                        SetState(2, "用户名不合法");
                    }
                    else if (e.m_login.uid == -2)
                    {
                        SetState(2, "包含非法字符");
                    }
                    else if (e.m_login.uid == -3)
                    {
                        SetState(2, "用户名已经存在");
                    }
                    else if (e.m_login.uid == -4)
                    {
                        SetState(2, "Email 格式有误");
                    }
                    else if (e.m_login.uid == -5)
                    {
                        SetState(2, "Email 不允许注册");
                    }
                    else if (e.m_login.uid == -6)
                    {
                        SetState(2, "该 Email 已经被注册");
                    }
                    else
                    {
                        SetState(2, "未定义错误");
                    }
                }
            });
        }

        /// <summary>
        /// In registration mode textBox2 holds the password and textBox1 the email, as made visible
        /// by button1_Click. Only empty values are rejected here; no placeholder strings are
        /// checked.
        /// </summary>
        void Register()
        {
            string strName = name.Text;
            string strPassword = textBox2.Text;
            string strEmail = textBox1.Text;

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
            if (strEmail.Length == 0)
            {
                MessageBox.Show("Email不能为空");
                return;
            }
            LoginController.Instance.Register(strName, strPassword, strEmail);
            SetState(0);
        }

        /// <summary>
        /// Reads the password from the PasswordBox, which button1_Click hides when it switches to
        /// registration mode.
        /// </summary>
        void Login()
        {
            string strName = name.Text;
            string strPassword = password.Password;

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
        /// State 0 shows the progress bar and disables both buttons and the four input controls;
        /// states 1 and 2 reverse that. State 1 also stores the controller's user info and hides
        /// the host panels, and state 2 shows strMsg modally. Any other value does nothing.
        /// </summary>
        void SetState(int nState, string strMsg="")
        {
            if (nState == 0)
            {
                this.progressBar1.Visibility = Visibility.Visible;
                button1.IsEnabled = false;
                button2.IsEnabled = false;
                name.IsEnabled = false;
                textBox2.IsEnabled = false;
                textBox1.IsEnabled = false;
                password.IsEnabled = false;
            }
            else if (nState == 1)
            {
                this.progressBar1.Visibility = Visibility.Collapsed;
                button1.IsEnabled = true;
                button2.IsEnabled = true;
                name.IsEnabled = true;
                textBox2.IsEnabled = true;
                textBox1.IsEnabled = true;
                password.IsEnabled = true;
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                string strName, strPassword;
                // UserControl_Loaded reads these keys back on the next load and passes the
                // password through UnprotectPassword.
                if (LoginController.Instance.GetUserInfo(out strName, out strPassword))
                {
                    settings["bbs_username"] = strName;
                    settings["bbs_password"] = LoginController.ProtectPassword(strPassword);

                    settings.Save();
                }

                if (m_page != null)
                {
                    m_page.HideLoginPanel();
                }
                if (evaluateView != null)
                {
                    evaluateView.HideLoginPanel();
                }
            }
            else if (nState == 2)
            {
                this.progressBar1.Visibility = Visibility.Collapsed;
                button1.IsEnabled = true;
                button2.IsEnabled = true;
                name.IsEnabled = true;
                textBox2.IsEnabled = true;
                textBox1.IsEnabled = true;
                password.IsEnabled = true;

                MessageBox.Show(strMsg);
            }
        }

        /// <summary>
        /// Moves keyboard focus to the name box.
        /// </summary>
        public void Active()
        {
            name.Focus();
        }

        /// <summary>
        /// The mode is picked from button2's Content, which is set to "确定" only by button1_Click;
        /// any other content runs Login.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (button2.Content as string == "确定")
            {
                Register();
            }
            else
            {
                Login();
            }
        }

        /// <summary>
        /// Switches the panel into registration mode in one direction only. It grows the panel to
        /// make room for the email row, moves both buttons to a top margin of 238, shows the email
        /// box and the plain password box textBox2, hides the PasswordBox and button1, and relabels
        /// button2. Nothing here switches the panel back.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The growth is relative to the rendered height: an ActualHeight of 300 becomes a
            // Height of 360, and LayoutRoot is given the same value.
            this.Height = this.ActualHeight + 60;
            this.LayoutRoot.Height = this.Height;
            this.button1.Margin = new Thickness(168, 238, 0, 0);
            this.button2.Margin = new Thickness(305, 238, 0, 0);
            this.textBlock4.Visibility = Visibility.Visible;
            this.textBox1.Visibility = Visibility.Visible;

            this.textBlock1.Text = "微机网注册";
            this.button1.Visibility = Visibility.Collapsed;
            this.button2.Content = "确定";
            this.textBox2.Visibility = Visibility.Visible;
            this.password.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Prefills the fields from the keys written by SetState(1). Any exception while reading or
        /// unprotecting is swallowed, and whatever was assigned before it stays in place.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                string strName = "";
                // TryGetValue leaves the out value at null when the key is missing, so the empty
                // string is assigned again.
                if (!settings.TryGetValue<string>("bbs_username", out strName))
                {
                    strName = "";
                }

                string strPassword = "";
                if (!settings.TryGetValue<string>("bbs_password", out strPassword))
                {
                    strPassword = "";
                }

                name.Text = strName;
                // An empty stored value still goes through UnprotectPassword before it reaches the
                // PasswordBox.
                password.Password = LoginController.UnprotectPassword(strPassword);
            }
            catch (Exception)
            {
            }
        }
    }
}
