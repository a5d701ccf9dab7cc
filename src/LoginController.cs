/*
 * Shared singleton that sends login and register requests through Helper.CommitRequest and
 * receives their outcome as the IRequestCallback. Each call first records its URL, user name and
 * password under one lock and sets the busy flag. The callback clears busy and compares the
 * returned URL with the last login URL to choose between the login and register events. A Login
 * result with uid above zero marks the user as logged in. AddComment relays comment data to
 * subscribers, and the static password helpers stand apart from the request flow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using System.Text;


namespace AppMarket
{
    public class LoginController : IRequestCallback
    {
        public delegate void LoginEventHandler(object sender, LoginArgs e);
        public event LoginEventHandler OnLogin;

        public event EventHandler OnLoginError;
        public event EventHandler OnRegisterError;

        public delegate void RegisterHandler(object sender, LoginArgs e);
        public event RegisterHandler OnRegister;

        public delegate void CommentEventHandler(object sender, CommentArgs e);
        public event CommentEventHandler OnComment;

        /// <summary>
        /// Set when a request starts and cleared by either callback.
        /// </summary>
        private bool m_bBusy = false;
        /// <summary>
        /// Set only when a completed result has uid above zero; nothing in this class resets it.
        /// </summary>
        private bool m_bLogin = false;
        private int  m_uid = 0;
        /// <summary>
        /// The last login URL; callbacks treat any other URL as a register result.
        /// </summary>
        private string m_strLoginURL = "";
        private string m_strRegisterURL = "";
        private string m_strUserName = "";
        private string m_strPassword = "";

        // add lock
        private object m_objLock = new object();

        /// <summary>
        /// Reads the flag, name and password under the lock so the three match one another; returns
        /// the login flag.
        /// </summary>
        public bool GetUserInfo(out string strUName, out string strPassword)
        {
            strUName = "";
            strPassword = "";

            bool bLoginTemp = false;
            lock (m_objLock)
            {
                bLoginTemp = m_bLogin;
                strUName = m_strUserName;
                strPassword = m_strPassword;
            }

            return bLoginTemp;
        }

        // A remembered password is kept sealed by the phone's data protection, never as plain text.
        public static string ProtectPassword(string strPassword)
        {
            // A null password is treated as empty; no extra entropy is passed, so unprotecting
            // needs none either.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(strPassword ?? ""), null));
        }

        // "" when nothing was kept or the phone cannot open what was.
        public static string UnprotectPassword(string strSaved)
        {
            try
            {
                // A null or malformed Base64 string also throws here and ends in the catch.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(strSaved), null));
            }
            catch (Exception)
            {
                return "";
            }
        }

        public void AddComment(string strGuid, string strUName, string strMsg, string strDate)
        {
            // Raised synchronously, and only when there are subscribers.
            if (OnComment != null)
            {
                OnComment(this, new CommentArgs(strGuid, strUName, strMsg, strDate));
            }
        }

        public bool IsLogin()
        {
            return m_bLogin;
        }

        public bool IsBusy()
        {
            return m_bBusy;
        }

        public void Register(string strName, string strPassword, string strEmail)
        {
            // Each value is escaped with nulls mapped to empty, so a name "a&b" is sent as
            // "a%26b".
            string url = "http://api.example/myapp/api_user_register.php?user=" + Uri.EscapeDataString(strName ?? "")
                    + "&password=" + Uri.EscapeDataString(strPassword ?? "") + "&email=" + Uri.EscapeDataString(strEmail ?? "");

            lock (m_objLock)
            {
                m_strRegisterURL = url;
                m_bBusy = true;
                m_strUserName = strName;
                m_strPassword = strPassword;
            }

            Helper.CommitRequest<Login>(url, this);
        }

        public void Login(string strName, string strPassword)
        {
            // There is no null guard here, so both arguments must be non-null or EscapeDataString
            // throws.
            string url = "http://api.example/myapp/api_user_login.php?user="
                    + Uri.EscapeDataString(strName)
                    + "&password=" + Uri.EscapeDataString(strPassword);

            // The URL is stored before the request is committed so the callback can match it even
            // if it fires at once.
            lock (m_objLock)
            {
                m_strLoginURL = url;
                m_bBusy = true;
                m_strUserName = strName;
                m_strPassword = strPassword;
            }

            Helper.CommitRequest<Login>(url, this);
        }
         
        public void OnRequestError(string strURL, Exception e)
        {
            bool bLogin = false;
            lock (m_objLock)
            {
                m_bBusy = false;
                // Only the login URL is compared, so an error for any other URL raises the
                // register error event.
                if (strURL == m_strLoginURL)
                    bLogin = true;
            }

            // Events are raised after the lock is released.
            if (bLogin)
            {
                OnLoginError(this, null);
            }
            else
            {
                OnRegisterError(this, null);
            }
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            bool bLogin = false;
            lock (m_objLock)
            {
                m_bBusy = false;
                if (strURL == m_strLoginURL)
                    bLogin = true;
            }

            try
            {
                // A null or non-Login result throws here and is reported as the matching error
                // event; exceptions thrown by the success handlers land in the same catch.
                Login login = (Login)obj;
                // A uid of zero or less still raises the success event with that result but leaves
                // the user logged out.
                if (login.uid > 0)
                {
                    lock (m_objLock)
                    {
                        m_bLogin = true;
                        m_uid = login.uid;
                    }
                }

                if (bLogin)
                {
                    OnLogin(this, new LoginArgs(login));
                }
                else
                {
                    OnRegister(this, new LoginArgs(login));
                }
            }
            catch (Exception)
            {
                if (bLogin)
                {
                    OnLoginError(this, null);
                }
                else
                {
                    OnRegisterError(this, null);
                }
            }
        }

        /// <summary>
        /// Created once when the type is initialised and shared through Instance.
        /// </summary>
        private static LoginController sm_login = new LoginController();
        public static LoginController Instance
        {
            get { return sm_login; }
        }
    }
}
