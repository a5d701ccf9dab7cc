/*
 * Fetches one application's details from an online catalog and shows its screenshots. RequestData
 * asks for the en-us entry. If that response fails to arrive or parse, its handler asks for zh-tw,
 * whose handler in turn asks for zh-hk; the error text appears only when all three fail. The
 * locale that succeeds is stored in m_strLocale and reused to build the screenshot URLs. LoadData
 * deserializes the XML into AppDetail and hands it to OnRequestCompleted, which queues the control
 * updates on the dispatcher.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Microsoft.Phone.Controls;

using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;

namespace AppMarket
{
    public partial class AppDetailScreen : UserControl
    {
        private ResourceViewItemData m_resData;
        string m_strRequestTw = "";
        string m_strRequestHk = "";
        /// <summary>
        /// Locale of the response that parsed; the screenshot URLs are built with this same locale.
        /// </summary>
        private string m_strLocale;
        PhoneApplicationPage m_phone;


        public AppDetailScreen(PhoneApplicationPage phone, ResourceViewItemData data)
        {
            InitializeComponent();

            m_phone = phone;
            m_resData = data;
            RequestData();
        }
        /// <summary>
        /// Keeps the last part of an id with exactly two colons, e.g. "a:b:c" gives "c"; an id with
        /// any other number of colons is returned unchanged.
        /// </summary>
        string ClearId(string value)
        {
            string[] split = value.Split(new Char[] { ':' });
            if (split.Length == 3)
            {
                return split[2];
            }
            return value;
        }
        public void RequestData()
        {
            // Only the first locale is requested now; the other two URLs are kept for the fallback
            // chain.
            string strURL = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "en-us", m_resData.m_strAppID);
            WebClient web = new WebClient();
            web.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            web.DownloadStringAsync(new Uri(strURL));

            m_strRequestTw = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "zh-tw", m_resData.m_strAppID);
            m_strRequestHk = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "zh-hk", m_resData.m_strAppID);
        }
        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompleted;

            bool bSuccess = false;
            try
            {
                // Reading Result of a failed download throws, so a network error lands in the
                // catch and counts as a failure, just like a parse failure.
                if (e.Result != null)
                {
                    // Set before LoadData because OnRequestCompleted uses it to build the image
                    // URLs.
                    m_strLocale = "en-us";
                    bSuccess = LoadData(e.Result);
                }
            }
            catch (System.Exception)
            { }
            // A failure moves on to the zh-tw request; success ends the chain here.
            if (!bSuccess)
            {
                WebClient web = new WebClient();
                web.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompletedTw);
                web.DownloadStringAsync(new Uri(m_strRequestTw));
            }
        }
        void webClient_DownloadStringCompletedHk(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompletedHk;
            bool bSuccess = false;
            try
            {
                if (e.Result != null)
                {
                    m_strLocale = "zh-hk";
                    bSuccess = LoadData(e.Result);
                }
            }
            catch (System.Exception)
            { }
            // zh-hk is the last locale in the chain, so a failure here shows the error instead of
            // trying again.
            if (!bSuccess)
            {
                base.Dispatcher.BeginInvoke(() => { OnRequestError(); });
            }
        }
        void webClient_DownloadStringCompletedTw(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompletedTw;
            bool bSuccess = false;
            try
            {
                if (e.Result != null)
                {
                    m_strLocale = "zh-tw";
                    bSuccess = LoadData(e.Result);
                }
            }
            catch (System.Exception)
            { }
            // After zh-tw the chain continues with zh-hk.
            if (!bSuccess)
            {
                WebClient web = new WebClient();
                web.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompletedHk);
                web.DownloadStringAsync(new Uri(m_strRequestHk));
            }
        }

    
        /// <summary>
        /// Hides the progress bar and shows the error text, queued to the dispatcher before the
        /// controls are touched.
        /// </summary>
        private void OnRequestError()
        {
            base.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    progressBar1.IsIndeterminate = false;
                    progressBar1.Visibility = Visibility.Collapsed;
                    textBlock1.Visibility = Visibility.Visible;
                }));
        }

        private void OnRequestCompleted(AppDetail detail)
        {
            base.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   progressBar1.IsIndeterminate = false;
                   progressBar1.Visibility = Visibility.Collapsed;

                   // Only eight image controls exist, so the switch skips any screenshot past the
                   // eighth.
                   for (int nIndex = 0; nIndex < detail.screenshots.Count(); nIndex++)
                   {
                       // Each screenshot id is trimmed by ClearId and requested as an 800 by 800
                       // JPEG in the locale that answered.
                       string strImageURL = string.Format("http://catalog.zune.net/v3.2/{0}/image/{1}?width=800&height=800&resize=true&contenttype=image/jpeg", m_strLocale, ClearId(detail.screenshots[nIndex].id));
                       BitmapImage bitMap = new BitmapImage();
                       bitMap.UriSource = new System.Uri(strImageURL);
                       switch (nIndex)
                       {
                           case 0:
                               image1.Source = bitMap;
                               break ;
                           case 1:
                               image2.Source = bitMap;
                               break;
                           case 2:
                               image3.Source = bitMap;
                               break;
                           case 3:
                               image4.Source = bitMap;
                               break;
                           case 4:
                               image5.Source = bitMap;
                               break;
                           case 5:
                               image6.Source = bitMap;
                               break;
                           case 6:
                               image7.Source = bitMap;
                               break;
                           case 7:
                               image8.Source = bitMap;
                               break;

                       }
                   }
               }));
        }
        /// <summary>
        /// Returns true once the detail is deserialized and the UI update is queued. Any exception
        /// from parsing or deserializing returns false, so the caller falls through to the next
        /// locale.
        /// </summary>
        private bool LoadData(string strData)
        {
            bool bSuccess = false;
            try
            {
                XDocument xdoc = XDocument.Parse(strData);
                XmlReader xr = xdoc.CreateReader();
                XmlSerializer xs = new XmlSerializer(typeof(AppDetail));
                // A document whose root element doesn't match AppDetail makes Deserialize throw,
                // which the catch turns into false.
                AppDetail detail = xs.Deserialize(xr) as AppDetail;

                OnRequestCompleted(detail);
                bSuccess = true;
            }
            catch (System.Exception)
            { }
            return bSuccess;

        }
    }
}
