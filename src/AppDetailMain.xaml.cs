/*
 * Fills a detail panel for one resource from a ResourceViewItemData, setting the name, publisher,
 * icon and a rating image at once while the description is fetched asynchronously. The constructor
 * starts that request, and webClient_DownloadStringCompleted strips forum-style tags from the
 * reply through Parser before handing the text to the UI thread. The install button notifies the
 * owning ResourceDetailPage and then opens the package address in the browser. The comment link
 * asks the same page to show its comment view.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace AppMarket
{
    public partial class AppDetailMain : UserControl
    {
        /// <summary>
        /// The page reference is kept so the button and link handlers can call back into it. data
        /// must be non-null and carry an absolute icon address, because new Uri(string) throws on a
        /// null or relative one.
        /// </summary>
        public AppDetailMain(ResourceDetailPage page, ResourceViewItemData data)
        {
            InitializeComponent();
            m_resData = data;
            m_page = page;

            m_strAppID = data.m_strAppID;
            m_nLevel = data.m_nLevel;
            title.Text = data.m_applicationName;
            publisher.Text = "发行商：" + data.m_strPublisher;
            // The price label gets a fixed text whatever the data holds.
            price.Text = "免费";

            System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
            bi.UriSource = new Uri(data.m_strIcon);
            image.Source = bi;

            // Clamping keeps the level a valid index into the ten-entry sm_Source: a level of 12
            // shows the last image and a level of -3 the first.
            if (m_nLevel < 0) m_nLevel = 0;
            else if (m_nLevel > 9) m_nLevel = 9;
            imageLevel.Source = sm_Source[m_nLevel];
            textNum.Text = "";

            // The resource id is appended to the description query. The reply is handled in
            // webClient_DownloadStringCompleted, so the constructor returns before any text
            // arrives.
            String strURL = "http://resource-server.example/myapp/dft_api_getdesc.php?tid=" + m_resData.m_uResourceID.ToString(); 

            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            webClient.DownloadStringAsync(new Uri(strURL));
        }

        /// <summary>
        /// Shared by every instance; index n holds the image for level n, so the table must keep
        /// exactly ten entries to match the 0 to 9 clamp.
        /// </summary>
        static BitmapImage[] sm_Source = 
        {
            new BitmapImage(new Uri("/Images/1fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/2fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/3fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/4fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/5fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/6fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/7fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/8fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/9fen.png", UriKind.Relative)),
            new BitmapImage(new Uri("/Images/10fen.png",UriKind.Relative))
        };

        private ResourceViewItemData m_resData;
        private string   m_strAppID    = "";
        private string   m_strLocale;
        private int      m_nLevel      = 0;
        ResourceDetailPage m_page = null;

        /// <summary>
        /// Removes markup in fixed passes. For example, "a[image]x[/image]b[color=red]c[/color]"
        /// becomes "abc": the image block goes with its content, the color opening tag is cut up to
        /// its bracket, and the closing tag falls to the Replace calls at the end.
        /// </summary>
        private string Parser(string strText)
        {
            string strResult = strText;
            while (true)
            {
                int nPos = strResult.IndexOf("[image]");
                if (nPos == -1) break;
                // The end tag is the first one after the start tag; the 8 is the length of
                // "[/image]". A start tag without an end tag stays.
                int nPos1 = strResult.IndexOf("[/image]", nPos);
                if (nPos1 == -1) break;
                string strNew = strResult.Substring(0, nPos);
                strNew += strResult.Substring(nPos1 + 8);
                strResult = strNew;
            }
            while (true)
            {
                // Works like the image pass; 9 is the length of "[/attach]".
                int nPos = strResult.IndexOf("[attach]");
                if (nPos == -1) break;
                int nPos1 = strResult.IndexOf("[/attach]", nPos);
                if (nPos1 == -1) break;
                string strNew = strResult.Substring(0, nPos);
                strNew += strResult.Substring(nPos1 + 9);
                strResult = strNew;
            }
            while (true)
            {
                // Only the opening tag and its attributes are cut, up to the first "]", and the
                // text after it stays. A closing "[/color]" does not match "[color", so it is left
                // for the Replace below.
                int nPos = strResult.IndexOf("[color");
                if (nPos == -1) break;
                int nPos1 = strResult.IndexOf("]", nPos);
                if (nPos1 == -1) break;
                string strNew = strResult.Substring(0, nPos);
                strNew += strResult.Substring(nPos1 + 1);
                strResult = strNew;
            }
            while (true)
            {
                int nPos = strResult.IndexOf("[font");
                if (nPos == -1) break;
                int nPos1 = strResult.IndexOf("]", nPos);
                if (nPos1 == -1) break;
                string strNew = strResult.Substring(0, nPos);
                strNew += strResult.Substring(nPos1 + 1);
                strResult = strNew;
            }
            strResult = strResult.Replace("[/align]", "");
            // Each left-aligned block start becomes a line break, while the other tags listed here
            // are dropped.
            strResult = strResult.Replace("[align=left]", "\r\n");
            strResult = strResult.Replace("[b]", "");
            strResult = strResult.Replace("[/b]", "");
            strResult = strResult.Replace("[/font]", "");
            strResult = strResult.Replace("[/color]", "");
            return strResult;
        }

        /// <summary>
        /// If the download failed, e.Result throws and Parser is skipped. strValue then stays
        /// empty, so the description is set to empty text and the progress bar is still hidden.
        /// </summary>
        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                String strValue = "";
                try
                {
                    strValue = Parser(e.Result);
                }
                catch (Exception)
                {
                }

                // The controls are only touched inside the dispatcher callback, and errors there
                // are ignored.
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        progressBar1.Visibility = Visibility.Collapsed;
                        comment.Text = strValue;
                    }
                    catch (Exception)
                    {
                    }
                }
                );
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the third part of a value made of exactly three colon-separated parts, so "a:b:c"
        /// gives "c". Values such as "a:b" or "a:b:c:d" come back unchanged.
        /// </summary>
        private string ClearId(string value)
        {
            string[] strItems = value.Split(new string[] { ":" }, StringSplitOptions.None);
            if (strItems.Length == 3)
            {
                return strItems[2];
            }
            else
            {
                return value;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            m_page.OnInstall();

            // The package address is passed as the thread's start argument and cast back to string
            // in ClickThread, where any exception, including one from Show, is swallowed.
            System.Threading.Thread backThread = new System.Threading.Thread(ClickThread);
            backThread.Start(m_resData.m_strPackage);
        }

        private void ClickThread(Object obj)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = (string)obj;
                webBrowserTask.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the scroll viewer the same size as the control so the details scroll inside the
        /// control's bounds.
        /// </summary>
        private void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.scrollViewer1.Height = e.NewSize.Height;
            this.scrollViewer1.Width  = e.NewSize.Width;
        }

        private void hyperlinkButton2_Click(object sender, RoutedEventArgs e)
        {
            m_page.ShowComment(true);
        }
    }
}
