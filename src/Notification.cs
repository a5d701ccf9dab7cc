/*
 * Registers the app for push notifications. Init starts a background thread that waits 3 seconds
 * and closes any channel already open under the fixed name. The thread then opens a fresh channel
 * bound to the shell tile and waits for its URI. Each URI update is sent with the user ID to the
 * notification server, and replies and errors reach empty callbacks, so their outcome is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Notification;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace AppMarket
{
    //通知的
    [DataContract]
    class NotifyResponse
    {
        [DataMember]
        public int nError;
    }

    public class Notification : IRequestCallback
    {
        /// <summary>
        /// Fixed channel name that lets Find locate a channel this app opened before.
        /// </summary>
        private const string ChannelName = "{F7DA525E-6981-473C-BDF8-EA214695F096}";
        private const string m_URL = "http://notify.example/myapp/notification.php?uid=";

        private Notification()
        {

        }

        public void NotificationThread()
        {
            System.Threading.Thread.Sleep(3000);
            m_httpChannel = HttpNotificationChannel.Find(ChannelName);
            if (m_httpChannel != null)
            {
                // An existing channel is closed and disposed so the channel is recreated and its
                // URI delivered again through ChannelUriUpdated.
                m_httpChannel.Close();
                m_httpChannel.Dispose();
            }

            m_httpChannel = new HttpNotificationChannel(ChannelName, "NotificationService");
            m_httpChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(HttpChannel_ChannelUriUpdated);
            m_httpChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(HttpChannel_ErrorOccurred);
            m_httpChannel.Open();
            m_httpChannel.BindToShellTile();
        }

        void HttpChannel_ErrorOccurred(object sender, NotificationChannelErrorEventArgs e)
        {

        }

        void HttpChannel_ChannelUriUpdated(object sender, NotificationChannelUriEventArgs e)
        {
            string newChannelUri = e.ChannelUri.OriginalString;
            string strURL = m_URL +  Config.Instance().GetUserID(); 
            // The channel URI is escaped so its own slashes and query characters survive as a
            // single query value.
            strURL += "&uri=" + Uri.EscapeDataString(newChannelUri);

            Helper.CommitRequest<NotifyResponse>(strURL, this);
        }

        public void Init()
        {
            System.Threading.Thread thread = new System.Threading.Thread(NotificationThread);
            thread.Start();
        }

        /// <summary>
        /// Created once at type initialization; with the private constructor, Instance is the only
        /// source.
        /// </summary>
        static private Notification s_notify = new Notification();
        public static Notification Instance()
        {
            return s_notify;
        }
        public void OnRequestError(string strURL, Exception e)
        {
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
        }
        private HttpNotificationChannel m_httpChannel = null;
    }
}
