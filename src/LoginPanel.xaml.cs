/*
 * A panel that signs a user in to the forum or registers a new account through the shared
 * LoginController. Input is checked locally, the request is handed to the controller, and the
 * panel locks itself while waiting. The controller's result events come back through the
 * dispatcher and end in SetState. SetState either unlocks with an error message or saves the
 * credentials and asks the owning detail page to hide the panel. The same fields serve both modes,
 * with button1 switching the layout to registration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;  
using System.Windows.Resources;
using System.IO.IsolatedStorage;

namespace AppMarket
{
    public partial class LoginPanel : UserControl
    {
        /// <summary>
        /// Owning page, set through SetDetailPage; it must be set before a successful result, since
        /// SetState(1) calls HideLoginPanel on it.
        /// </summary>
        ResourceDetailPage m_page = null;
        public LoginPanel()
        {
            InitializeComponent();

            // The controller is a shared instance, so each panel constructed subscribes to every
            // result it raises, and the subscriptions are not removed here.
            LoginController.Instance.OnRegister += new LoginController.RegisterHandler(Instance_OnRegister);
            LoginController.Instance.OnRegisterError += new EventHandler(Instance_OnRegisterError);
            LoginController.Instance.OnLogin += new LoginController.LoginEventHandler(Instance_OnLogin);
            LoginController.Instance.OnLoginError += new EventHandler(Instance_OnLoginError);
        }
   
        public void SetDetailPage( ResourceDetailPage page )
        {
            m_page = page;
        }

        void Instance_OnLoginError(object sender, EventArgs e)
        {
            // Result events may arrive off the UI thread; BeginInvoke moves the state change onto
            // the panel's dispatcher before any control is touched.
            this.Dispatcher.BeginInvoke(() =>
            {
                SetState(2, "访问服务器错误");

            });
        }

        void Instance_OnLogin(object sender, LoginArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                // Any positive uid counts as success; -1 and -2 are the two known failures, and
                // zero or any other negative reports an undefined error.
                if (e.m_login.uid > 0)
                {
                    SetState(1);
                }
                else if (e.m_login.uid == -1)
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
            });

        }
        
        void Instance_OnRegisterError(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                SetState(2, "访问服务器错误");

            });
        }

        void Instance_OnRegister(object sender, LoginArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                // Same scheme as login but with six failure codes, -1 through -6; 0 or values
                // below -6 fall to the last branch.
                if (e.m_login.uid > 0 )
                {
                    SetState(1);
                }
                else if (e.m_login.uid == -1)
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
            });
            
        }

        private void Register()
        {
            string strName = name.Text;
            // In registration mode the password comes from the visible text box, not the
            // PasswordBox that Login reads.
            string strPassword = textBox2.Text;
            string strEmail = textBox1.Text;

            // Fields are checked in the order name, password, email; the first empty one shows a
            // message and no request is sent.
            if(strName.Length == 0)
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
            // Locks the form after the request is issued; it stays locked until a result or error
            // event calls SetState again.
            SetState(0);
        }

        private void Login()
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

        //  0 准备提交  1  成功登陆   2   失败登陆
        private void SetState( int nState, string strMsg = "" )
        {
            // State 0 disables every input and shows progress. States 1 and 2 restore them, with 1
            // also saving credentials and hiding the panel and 2 showing the message.
            if( nState == 0)
            {
                progressBar1.Visibility = System.Windows.Visibility.Visible;
                button1.IsEnabled = false;
                button2.IsEnabled = false;
                name.IsEnabled = false;
                textBox2.IsEnabled = false;
                textBox1.IsEnabled = false;
                password.IsEnabled = false;
            }
            else if( nState == 1 )
            {
                progressBar1.Visibility = System.Windows.Visibility.Collapsed;
                button1.IsEnabled = true;
                button2.IsEnabled = true;
                name.IsEnabled = true;
                textBox2.IsEnabled = true;
                textBox1.IsEnabled = true;
                password.IsEnabled = true;

                IsolatedStorageSettings Setting = IsolatedStorageSettings.ApplicationSettings;
                string strUser;
                string strPass;
                // Credentials are stored only if the controller reports it has user info, and the
                // password goes through ProtectPassword before it is written.
                bool ret = LoginController.Instance.GetUserInfo(out strUser, out strPass);
                if (ret)
                {
                    Setting["bbs_username"] = strUser;
                    Setting["bbs_password"] = LoginController.ProtectPassword(strPass);
                    Setting.Save();
                }

                m_page.HideLoginPanel();
            }
            else if(nState == 2 )
            {
                progressBar1.Visibility = System.Windows.Visibility.Collapsed;
                button1.IsEnabled = true;
                button2.IsEnabled = true;
                name.IsEnabled = true;
                textBox2.IsEnabled = true;
                textBox1.IsEnabled = true;
                password.IsEnabled = true;

                MessageBox.Show(strMsg);
            }
         
         
        }
        public void Active()
        {
            name.Focus();
        }
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // The button's label tells the mode: button1_Click sets it to the confirmation text,
            // so a matching label means registration and anything else means login.
            if (this.button2.Content.ToString() == "确定")
            {
                Register();
            }
            else
            {
                this.Login();
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Grows by 60 from the current height to make room for the email row.
            this.Height = 60 + this.ActualHeight;
            this.LayoutRoot.Height = this.Height;

            button1.Margin = new  Thickness(168, 238, 0 ,0 );
            button2.Margin = new Thickness(305, 238, 0, 0);
            textBlock4.Visibility = System.Windows.Visibility.Visible;
            textBox1.Visibility = System.Windows.Visibility.Visible;
            textBlock1.Text = "论坛注册";
            button1.Visibility = System.Windows.Visibility.Collapsed;
            button2.Content = "确定";

            // Swaps the PasswordBox for the plain text box that Register reads.
            textBox2.Visibility = System.Windows.Visibility.Visible;
            password.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings Setting = IsolatedStorageSettings.ApplicationSettings;
            string strUser = "";
             // A missing key leaves the out value null, so it is reset to an empty string.
             if( !Setting.TryGetValue<string>("bbs_username", out strUser ) )
             {
                 strUser = "";
             }
            
             string strPass = "";
             if (!Setting.TryGetValue<string>("bbs_password", out strPass))
             {
                 strPass = "";
             }

             name.Text = strUser;
             // The stored password is reversed with UnprotectPassword, the counterpart of the
             // ProtectPassword call made when saving.
             password.Password = LoginController.UnprotectPassword(strPass);
         
        }

  
       
    }
}
