/*
 * Shows the details of one store app, chosen by the guid in the page's query string. On load the
 * page reads its query parameters, animates the title and then looks for the app in a static
 * per-guid cache of raw catalog XML. On a miss it asks the catalog in zh-cn first. An empty or
 * unparseable answer moves on to en-us, then zh-tw, then zh-hk, and a transport error at any step
 * shows the network error panel. LoadData caches the text, deserializes it into AppDetail and has
 * OnRequestCompleted fill the first two pivot items on the UI thread. The comment and
 * recommendation items are built only when first loaded, and the back key plays a collapse
 * animation before the page leaves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

using AppMarket.Views.UserControls;
using AppMarket.Helpers;
using System.Xml.Linq;
using System.Xml;

using System.Xml.Serialization;
using AppMarket.Views;
using System.Threading;

namespace AppMarket.Views
{
    public partial class ResourceDetailPage : PhoneApplicationPage, IDisposable
    {
        
        /// <summary>
        /// Back presses play the collapse animation only while this is true and the login panel is
        /// collapsed; HideLoginPanel sets it to true again when its storyboard completes.
        /// </summary>
        bool isInPage = true;
        /// <summary>
        /// App size from the "size" query key, passed as is to AppDetailMain; null when the key is
        /// absent.
        /// </summary>
        string m_strSize = null;
        /// <summary>
        /// Language from the "language" query key; stays empty, not null, when the key is absent.
        /// </summary>
        string m_strlanguage = String.Empty;
        /// <summary>
        /// Pairs a raw catalog response with the locale it was fetched under, so a cache hit
        /// restores both the text and m_strLocale.
        /// </summary>
        private class DetailInfo
        {
            public string strLocale;
            public string strInfo;
        };
        /// <summary>
        /// Static, so entries are shared by every instance of this page and outlive it; keyed by
        /// guid, written by LoadData before parsing and removed again when parsing fails.
        /// </summary>
        private static Dictionary<string, DetailInfo> sm_dictIDToInfo = new Dictionary<string, DetailInfo>();
        private string m_strTitle = null;
        /// <summary>
        /// Raw "level" query value; parsed into m_nLevel in the Loaded handler.
        /// </summary>
        private string strLevel = String.Empty;
        /// <summary>
        /// Empty until the Loaded handler reads "guid"; it is the cache key and goes into every
        /// catalog URL and every navigation to the login and comment pages.
        /// </summary>
        private string m_strGuid = "";
        /// <summary>
        /// The three fallback URLs are built in the Loaded handler and read only by the completion
        /// handlers that move on to the next locale.
        /// </summary>
        private string m_strRequestTw = "";
        private string m_strRequestHk = "";
        private string m_strRequestEn = "";
        /// <summary>
        /// The four child controls stay null until built; Dispose sets them back to null.
        /// </summary>
        private UserControls.AppDetailMain m_detail = null;
        private UserControls.AppDetailScreen m_screen = null;
        private UserControls.AppDetailComment m_comment = null;
        private UserControls.AppDetailRecommend m_recommend = null;
        /// <summary>
        /// Locale of the response being loaded; each completion handler sets it just before
        /// LoadData, so both the cache entry and the child controls receive it.
        /// </summary>
        private string m_strLocale = "";
        /// <summary>
        /// Stays 0 when "level" is missing or not an integer, because TryParse writes 0 on failure.
        /// </summary>
        private int m_nLevel = 0;
        /// <summary>
        /// Price, free and version come straight from the query string and go unchanged to
        /// AppDetailMain; each is null when its key is absent.
        /// </summary>
        private string m_strPrice = null;
        private string m_strFree = null;
        private string m_strVersion = null;
        
        Popup popTmp = new Popup();
        
        /// <summary>
        /// Cleared at the start of pivot_LoadedPivotItem.
        /// </summary>
        bool isFirst = true;
        /// <summary>
        /// Guards Dispose(bool) so its work runs at most once.
        /// </summary>
        private bool disposed = false;
        public ResourceDetailPage()
        {

            InitializeComponent();
            // The network-settings link takes the open-font colour before any error text is set on
            // it.
            setNet.Foreground = ColorDef.OpenFontColor;
            // Hands the embedded login panel a reference to this page.
            loginPanel1.SetDetailPage(this);
            // Cancels the default back navigation and plays the collapse animation first; the
            // actual GoBack happens in the callback handed to PageCollapsed.
            BackKeyPress += (object sender, CancelEventArgs args) =>
            {
                if (loginPanel1.Visibility == Visibility.Collapsed && isInPage)
                {
                    args.Cancel = true;
                    ItemFlyInAndOutAnimations.PageCollapsed(() =>
                    {
                        // With no back entry, nothing happens: the default back was already
                        // cancelled, so the page stays.
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                            // The frame events are hooked only after GoBack starts;
                            // NavigationService_Navigated removes all four again.
                            NavigationService.FragmentNavigation += new FragmentNavigationEventHandler(NavigationService_FragmentNavigation);
                            NavigationService.JournalEntryRemoved += new EventHandler<System.Windows.Navigation.JournalEntryRemovedEventArgs>(NavigationService_JournalEntryRemoved);
                            NavigationService.Navigating += new NavigatingCancelEventHandler(NavigationService_Navigating);
                            NavigationService.Navigated += new NavigatedEventHandler(NavigationService_Navigated);
                        }
                    }, this);
                }
            };
            ShowUserInfo();
            ThemeSettings.GetTheme(LayoutRoot, phone);
            ApplicationBar appBar = this.ApplicationBar as ApplicationBar;
            // App.Mode follows the stored theme; any value other than "Day" counts as night.
            if (ThemeSettings.IsDay() == "Day")
            {
                App.Mode = Mode.DAY;
            }
            else
            {
                App.Mode = Mode.NIGHT;
            }
            if (App.Mode == Mode.NIGHT)
            {
                appBar.ForegroundColor = ColorDef.CurBrushInNight.Color;
                appBar.BackgroundColor = ColorDef.AppBarBackColorInNight;
                titletb.Foreground = ColorDef.AppColorInNight;
                // The user-name line uses a darker grey in day mode and a lighter one in night
                // mode.
                usernametb.Foreground = new SolidColorBrush(Color.FromArgb(255, 0x66, 0x66, 0x66));
            }
            else
            {
                appBar.ForegroundColor = ColorDef.CurBrushInDay.Color;
                appBar.BackgroundColor = ColorDef.AppBarBackColorInDay;
                titletb.Foreground = ColorDef.AppColorInDay;
                usernametb.Foreground = new SolidColorBrush(Color.FromArgb(255, 0x33, 0x33, 0x33));
            }

        }
        /// <summary>
        /// The finalizer path passes false, so Dispose only sets the disposed flag and leaves the
        /// child references alone.
        /// </summary>
        ~ResourceDetailPage()
        {
            Dispose(false);
        }


        /// <summary>
        /// The three empty handlers exist only so they can be added and removed as matching
        /// delegates.
        /// </summary>
        private void NavigationService_FragmentNavigation(object sender, FragmentNavigationEventArgs e)
        {
        }

        private void NavigationService_JournalEntryRemoved(object sender, System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        // The back navigation this page started is done: it lets go of the frame's events.
        private void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            // A new delegate made from the same method and target compares equal to the one added,
            // so each -= removes the earlier subscription.
            NavigationService.FragmentNavigation -= new FragmentNavigationEventHandler(NavigationService_FragmentNavigation);
            NavigationService.JournalEntryRemoved -= new EventHandler<System.Windows.Navigation.JournalEntryRemovedEventArgs>(NavigationService_JournalEntryRemoved);
            NavigationService.Navigating -= new NavigatingCancelEventHandler(NavigationService_Navigating);
            NavigationService.Navigated -= new NavigatedEventHandler(NavigationService_Navigated);
        }
        /// <summary>
        /// Only back navigation, where the page leaves the journal, releases the login panel and
        /// disposes; forward trips to the login or comment pages keep the loaded content for the
        /// return.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                loginPanel1.Release();
                Dispose(true);
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

        }

        /// <summary>
        /// With stored credentials it shows a welcome line with the name; otherwise it clears the
        /// text but leaves the current visibility as it was.
        /// </summary>
        private void ShowUserInfo()
        {
            string userName, password;
            if (LoginController.Instance.GetUserInfo(out userName, out password))
            {
                usernametb.Visibility = Visibility.Visible;
                usernametb.Text = "欢迎您：" + userName;
            }
            else
            {
                usernametb.Text = "";
            }
        }
        /// <summary>
        /// Splits the title into one ListBoxItem per character so each can fly in on its own; the
        /// start value grows by 50 per item, so "Abc" gives 400, 450 and 500.
        /// </summary>
        private void PlayTitleAnimation(string strTitle)
        {
            char[] chars = strTitle.ToCharArray();
            titletb.Items.Clear();
            foreach (char ch in chars)
            {
                TextBlock tbTitle = new TextBlock()
                {
                    Foreground = titletb.Foreground,
                    Text = ch.ToString()
                };

                ListBoxItem item = new ListBoxItem();
                item.Content = tbTitle;
                titletb.Items.Add(item);
            }
            int frame = 400;
            for (int i = 0; i < titletb.Items.Count; i++)
            {
                ItemFlyInAndOutAnimations.TitleFlyIn(titletb.Items[i] as FrameworkElement, frame, null);
                frame += 50;
            }
        }
        /// <summary>
        /// Each query key is optional; a missing key keeps the field's default from its
        /// declaration.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (NavigationContext.QueryString.ContainsKey("appname"))
            {
                m_strTitle = NavigationContext.QueryString["appname"];
            }
            if (NavigationContext.QueryString.ContainsKey("guid"))
            {
                m_strGuid = NavigationContext.QueryString["guid"];
            }
            if (NavigationContext.QueryString.ContainsKey("level"))
            {
                strLevel = NavigationContext.QueryString["level"];
            }
            if (NavigationContext.QueryString.ContainsKey("price"))
            {
                m_strPrice = NavigationContext.QueryString["price"];
            }
            if (NavigationContext.QueryString.ContainsKey("free"))
            {
                m_strFree = NavigationContext.QueryString["free"];
            }
            if (NavigationContext.QueryString.ContainsKey("version"))
            {
                m_strVersion = NavigationContext.QueryString["version"];
            }
            if (NavigationContext.QueryString.ContainsKey("size"))
            {
                m_strSize = NavigationContext.QueryString["size"];

            }
            if (NavigationContext.QueryString.ContainsKey("language"))
            {
                m_strlanguage = NavigationContext.QueryString["language"];
            }
            PlayTitleAnimation(m_strTitle);
            int.TryParse(strLevel, out m_nLevel);


            DetailInfo info = null;
            // A cache hit restores the stored locale and parses the cached text with no network
            // call; LoadData writes the same entry back again.
            if (sm_dictIDToInfo != null && sm_dictIDToInfo.TryGetValue(m_strGuid, out info))
            {
                m_strLocale = info.strLocale;
                error.Visibility = System.Windows.Visibility.Collapsed;
                LoadData(info.strInfo);
                return;
            }
            // The error panel is hidden before the request so a retried visit does not show a
            // stale error.
            error.Visibility = System.Windows.Visibility.Collapsed;
            // The first request always asks for zh-cn; the other locales are tried only after this
            // one fails to load.
            string strRequest = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "zh-cn", m_strGuid);
            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            webClient.DownloadStringAsync(new Uri(strRequest));
            // The fallback URLs differ from the first request only in the locale segment.
            m_strRequestEn = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "en-us", m_strGuid);
            m_strRequestTw = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "zh-tw", m_strGuid);
            m_strRequestHk = string.Format("http://catalog.zune.net/v3.2/{0}/apps/{1}?clientType=WinMobile%207.1", "zh-hk", m_strGuid);
        }

        /// <summary>
        /// Any exception from Navigate is ignored, and the page stays where it is.
        /// </summary>
        private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
        {
            Uri uri = new Uri("/Views/SearchPage.xaml", UriKind.Relative);
            try
            {
                NavigationService.Navigate(uri);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// First link of the locale chain. The handler is detached so the WebClient holds no
        /// reference to the page. An empty body or a LoadData failure moves on to en-us, while a
        /// transport error ends the chain at the error panel.
        /// </summary>
        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompleted;
            bool bIsLoadSuccess = false;
            if (e.Error == null)
            {
                try
                {
                    if (!String.IsNullOrEmpty(e.Result))
                    {
                        // The locale is set before LoadData so that the cache entry and the
                        // controls are tagged with zh-cn.
                        m_strLocale = "zh-cn";
                        bIsLoadSuccess = LoadData(e.Result);
                    }
                }
                catch (System.Exception ex)
                {
                }
                if (!bIsLoadSuccess)
                {
                    WebClient newWeb = new WebClient();
                    newWeb.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompletedUs);
                    newWeb.DownloadStringAsync(new Uri(m_strRequestEn));
                }
            }
            else
            {
                // OnRequestError changes controls, so it is queued to the page's dispatcher
                // instead of being called directly.
                Action action = delegate
                {
                    OnRequestError();
                };
                Dispatcher.BeginInvoke(action);
            }
        }
        /// <summary>
        /// Second link: same steps as the zh-cn handler, tagging the data en-us and moving on to
        /// zh-tw.
        /// </summary>
        void webClient_DownloadStringCompletedUs(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompletedUs;
            bool bIsLoadSuccess = false;
            if (e.Error == null)
            {
                try
                {
                    if (!String.IsNullOrEmpty(e.Result))
                    {
                        m_strLocale = "en-us";
                        bIsLoadSuccess = LoadData(e.Result);
                    }
                }
                catch (System.Exception ex)
                {
                }
                if (!bIsLoadSuccess)
                {
                    WebClient newWeb = new WebClient();
                    newWeb.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompletedTw);
                    newWeb.DownloadStringAsync(new Uri(m_strRequestTw));

                }
            }
            else
            {
                Action action = delegate
                {
                    OnRequestError();
                };
                Dispatcher.BeginInvoke(action);
            }
        }
        /// <summary>
        /// Third link: tags the data zh-tw and moves on to zh-hk.
        /// </summary>
        void webClient_DownloadStringCompletedTw(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompletedTw;
            bool bIsLoadSuccess = false;
            if (e.Error == null)
            {
                try
                {
                    if (!String.IsNullOrEmpty(e.Result))
                    {
                        m_strLocale = "zh-tw";
                        bIsLoadSuccess = LoadData(e.Result);
                    }
                }
                catch (System.Exception ex)
                {
                }
                if (!bIsLoadSuccess)
                {
                    WebClient newWeb = new WebClient();
                    newWeb.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompletedHk);
                    newWeb.DownloadStringAsync(new Uri(m_strRequestHk));

                }
            }
            else
            {
                Action action = delegate
                {
                    OnRequestError();
                };
                Dispatcher.BeginInvoke(action);
            }
        }
        /// <summary>
        /// Last link: with no locale left, an empty body, a parse failure and a transport error all
        /// end at the error panel. For example, zh-cn and en-us both empty and zh-tw malformed lead
        /// here, and a failure here shows the error.
        /// </summary>
        void webClient_DownloadStringCompletedHk(object sender, DownloadStringCompletedEventArgs e)
        {
            ((WebClient)sender).DownloadStringCompleted -= webClient_DownloadStringCompletedHk;
            bool bIsLoadSuccess = false;
            if (e.Error == null)
            {
                try
                {
                    if (!String.IsNullOrEmpty(e.Result))
                    {
                        m_strLocale = "zh-hk";
                        bIsLoadSuccess = LoadData(e.Result);
                    }
                }
                catch (System.Exception ex)
                {
                }
                if (!bIsLoadSuccess)
                {
                    Action action = delegate
                    {
                        OnRequestError();
                    };
                    Dispatcher.BeginInvoke(action);
                }
            }
            else
            {
                Action action = delegate
                {
                    OnRequestError();
                };
                Dispatcher.BeginInvoke(action);
            }
        }
        /// <summary>
        /// Login is done on a separate page that receives the app id, not through the embedded
        /// loginPanel1.
        /// </summary>
        public void ShowLoginPanel()
        {
            string strUri = "/Views/LoginView.xaml?" + "aid=" + m_strGuid;
            NavigationService.Navigate(new Uri(strUri,UriKind.Relative));
        }
        /// <summary>
        /// The panel is collapsed at once, then faded out and slid up. When the storyboard
        /// completes, the pivot is enabled again, the user line is refreshed and, if login
        /// succeeded, the comment page opens.
        /// </summary>
        public void HideLoginPanel()
        {
            loginPanel1.Visibility = Visibility.Collapsed;
            ShowUserInfo();
            // A new transform starts at Y = 0 on every call, so the slide always runs from 0 to
            // -40 over 300 ms.
            TranslateTransform tf = new TranslateTransform();
            loginPanel1.RenderTransform = tf;

            Storyboard sb = new Storyboard();
            DoubleAnimation da = StoryBoardManager.CreateDoubleAnimation(1, 0, new SineEase(), loginPanel1, UserControl.OpacityProperty, TimeSpan.FromMilliseconds(300));
            sb.Children.Add(da);
            da = StoryBoardManager.CreateDoubleAnimation(tf.Y, tf.Y - 40, new SineEase(), tf, TranslateTransform.YProperty, TimeSpan.FromMilliseconds(300));
            sb.Children.Add(da);
            da = null;
            sb.Begin();

            sb.Completed += (sender, args) =>
            {
                pivot.IsEnabled = true;
                pivot.Opacity = 1d;
                ShowUserInfo(); 
                if (LoginController.Instance.IsLogin())
                {
                    
                    string strUri = "/UserCommentPage.xaml?" + "aid=" + m_strGuid;
                    try
                    {
                        NavigationService.Navigate(new Uri(strUri, UriKind.Relative));
                    }
                    catch (Exception ex)
                    {
                    }
                }
                isInPage = true;
            };
        }

        /// <summary>
        /// LoadData may run off the UI thread's direct path, so the control work is queued to the
        /// dispatcher. Each call replaces the controls in pivot items 0 and 1 and only then makes
        /// the pivot visible.
        /// </summary>
        private void OnRequestCompleted(AppDetail detail)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                progressBar1.IsIndeterminate = false;
                progressBar1.Visibility = System.Windows.Visibility.Collapsed;
                m_detail = new UserControls.AppDetailMain(this, m_strVersion, m_strFree, m_strPrice, m_strGuid, detail, m_strLocale, m_nLevel, m_strlanguage, m_strSize);
                m_detail.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
                m_screen = new UserControls.AppDetailScreen(this, detail, m_strLocale);

                m_screen.Foreground = phone.Foreground;
                ((PivotItem)pivot.Items[0]).Content = m_detail;
                ((PivotItem)pivot.Items[1]).Content = m_screen;
                pivot.Visibility = System.Windows.Visibility.Visible;
            });
        }

        /// <summary>
        /// False does nothing. True opens the comment page when logged in and the login page
        /// otherwise.
        /// </summary>
        public void ShowComment(bool bComment)
        {
            if (bComment)
            {
                if (LoginController.Instance.IsLogin())
                {
                    string strUri = "/UserCommentPage.xaml?" + "aid=" + m_strGuid;
                    try
                    {
                        NavigationService.Navigate(new Uri(strUri, UriKind.Relative));
                    }
                    catch (Exception ex)
                    {
                    }
                    
                }
                else
                {
                    ShowLoginPanel();
                }
            }
            
        }

        private void ApplicationBarMenuItem_Add(object sender, EventArgs e)
        {
            ShowComment(true);
        }

        /// <summary>
        /// An open login panel is closed first; only a second press actually goes back.
        /// </summary>
        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            if (loginPanel1.Visibility == Visibility.Visible)
            {
                HideLoginPanel();
                return;
            }
            NavigationService.GoBack();
            
        }
        /// <summary>
        /// When the login panel is open, the back press is used up closing it.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (loginPanel1.Visibility == Visibility.Visible)
            {
                HideLoginPanel();
                e.Cancel = true;
                // The panel is closed already: BackKeyPress would take the page back.
                return;
            }
            base.OnBackKeyPress(e);
            
        }

        /// <summary>
        /// The three checks run in order, and the last matching one wins. With Wi-Fi off but
        /// cellular on, it shows the Wi-Fi image and label. With both off, the third check
        /// overrides with the general network image. With both on, the image and label keep
        /// whatever they held before.
        /// </summary>
        private void OnRequestError()
        {
            progressBar1.Visibility = System.Windows.Visibility.Collapsed;
            if (!App.IsCellularDataRoamingEnabled)
            {
                errorImg.Source = new BitmapImage(new Uri("/Images/noMobile.png", UriKind.Relative));
                setNet.Content = "点击查看手机网络";
            }
            if (!App.IsWiFi)
            {
                errorImg.Source = new BitmapImage(new Uri("/Images/noWifi.png", UriKind.Relative));
                setNet.Content = "点击查看WiFi网络";
            }
            if (!App.IsCellularDataRoamingEnabled && !App.IsWiFi)
            {
                errorImg.Source = new BitmapImage(new Uri("/Images/noWeb.png", UriKind.Relative));
                setNet.Content = "点击查看网络";
            }
            error.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Opens the store's detail view for the application id passed as obj; any exception,
        /// including a failed cast, is ignored.
        /// </summary>
        private void ClickThread(object obj)
        {
            try
            {
                string aid = (string)obj;
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();

                marketplaceDetailTask.ContentIdentifier = aid;
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;

                marketplaceDetailTask.Show();
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Returns true only when the text parses and deserializes into AppDetail, and UI
        /// creation has been queued. Any exception, including a malformed document, gives false,
        /// and the caller treats false as a cue to try the next region.
        /// </summary>
        private bool LoadData(string strData)
        {
            bool bIsResult = false;
            try
            {
                DetailInfo info = new DetailInfo();
                info.strInfo = strData;
                info.strLocale = m_strLocale;
                // The raw text is cached before parsing; a response that fails to deserialize is
                // dropped from the cache below, so a later visit asks again.
                sm_dictIDToInfo[m_strGuid] = info;
                // Parsing into an XDocument first makes malformed text throw before the serializer
                // runs; either exception lands in the catch below.
                var xe = XDocument.Parse(strData);
                XmlReader xr = xe.CreateReader();

                XmlSerializer xws = new XmlSerializer(typeof(AppDetail));
                AppDetail ad = xws.Deserialize(xr) as AppDetail;
                OnRequestCompleted(ad);
                bIsResult = true;
            }
            catch (System.Exception ex)
            {
                sm_dictIDToInfo.Remove(m_strGuid);
            }
            
            return bIsResult;
        }

        

        /// <summary>
        /// Runs until the user first selects item 2 or 3. It then hooks the lazy loader and unhooks
        /// itself, so the loader is attached only once.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pivot.SelectedIndex == 2 || pivot.SelectedIndex == 3)
            {
                pivot.LoadedPivotItem += new EventHandler<PivotItemEventArgs>(pivot_LoadedPivotItem);
                (sender as Pivot).SelectionChanged -= pivot_SelectionChanged;
            }
        }

        /// <summary>
        /// A second call returns at once. With disposing true it drops the references to the four
        /// child controls.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            // Free managed objects.
            if (disposing)
            {
                m_detail = null;
                m_screen = null;
                m_comment = null;
                m_recommend = null;
            }

            disposed = true;
        }


        /// <summary>
        /// Suppressing finalization after a full Dispose keeps the finalizer from running
        /// Dispose(false) later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Set once the comment or recommendation control has been placed in its pivot item.
        /// </summary>
        bool isLoadComment = false;
        bool isLoadRecommend = false;
        /// <summary>
        /// Matches pivot items by Name. The thread-pool step posts straight back to the UI thread,
        /// so each control is built on a later dispatcher pass, after the progress bar has had a
        /// chance to show.
        /// </summary>
        void pivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            PivotItem item = e.Item;
            isFirst = false;

            if (!isFirst && this.isLoadComment == false && item.Name == "commentItem")
            {
                progressBar1.Visibility = Visibility.Visible;
                progressBar1.IsIndeterminate = true; 
                ThreadPool.QueueUserWorkItem(obj =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                // The flags change only inside the posted work, so a second load
                                // event before it runs would queue a second build; the null check
                                // lets only the first one through.
                                if (this.m_comment == null)
                                {
                                    m_comment = new UserControls.AppDetailComment(m_strGuid);
                                    m_comment.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
                                    ((PivotItem)pivot.Items[2]).Content = m_comment;
                                    isLoadComment = true;
                                    progressBar1.Visibility = Visibility.Collapsed;
                                    progressBar1.IsIndeterminate = false; 
                                }
                            });
                    });
            }
            if (!isFirst && this.isLoadRecommend == false && item.Name == "recommentItem")
            {
                progressBar1.Visibility = Visibility.Visible;
                progressBar1.IsIndeterminate = true;
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (this.m_recommend == null)
                        {
                            // Unlike the comment control, the recommendation control receives this
                            // page as well as the guid.
                            m_recommend = new UserControls.AppDetailRecommend(this, m_strGuid);
                            m_recommend.Foreground = phone.Foreground;
                            ((PivotItem)pivot.Items[3]).Content = m_recommend;
                            isLoadRecommend = true;
                            progressBar1.Visibility = Visibility.Collapsed;
                            progressBar1.IsIndeterminate = false;
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Opens the store's application detail view; any exception from Show is ignored.
        /// </summary>
        private void ApplicationBarMenuItem_CheckUpdate(object sender, EventArgs e)
        {
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();

            marketplaceDetailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;

            try
            {
                marketplaceDetailTask.Show();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reapplies the stored theme to the layout root and the phone element.
        /// </summary>
        private void ChangeThemeAction()
        {
            ThemeSettings.GetTheme(LayoutRoot, phone);
        }

        /// <summary>
        /// The clicked item's text decides the new theme, and the app bar colours follow.
        /// Afterwards the text is re-read from the stored theme, so the label matches the theme
        /// even if the text matched neither label.
        /// </summary>
        private void ApplicationBarMenuItem_SwitchMode(object sender, EventArgs e)
        {
            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem;
            ApplicationBar appBar = this.ApplicationBar as ApplicationBar;

            if (item.Text == "夜间模式")
            {
                ThemeSettings.SetTheme("Night");
                appBar.ForegroundColor = ColorDef.CurBrushInNight.Color;
                appBar.BackgroundColor = ColorDef.AppBarBackColorInNight;
                item.Text = "日间模式";
            }
            else if (item.Text == "日间模式")
            {
                ThemeSettings.SetTheme("Day");
                appBar.ForegroundColor = ColorDef.CurBrushInDay.Color;
                appBar.BackgroundColor = ColorDef.AppBarBackColorInDay;
                item.Text = "夜间模式";
            }

            ChangeThemeAction();
            if (ThemeSettings.IsDay() == "Day")
            {
                item.Text = "夜间模式";
            }
            else if (ThemeSettings.IsDay() == "Night")
            {
                item.Text = "日间模式";
            }
        }

        /// <summary>
        /// Navigates through the root frame, not this page's NavigationService.
        /// </summary>
        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Routes on the label OnRequestError set on the button: the Wi-Fi and cellular labels open
        /// those settings, and the general label opens the network-check page. Any other content
        /// does nothing.
        /// </summary>
        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton btn = sender as HyperlinkButton;
            if (btn.Content.ToString().Contains("点击查看WiFi网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.WiFi);
            }
            else if (btn.Content.ToString().Contains("点击查看手机网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.Cellular);
            }
            else if (btn.Content.ToString().Contains("点击查看网络"))
            {
                Uri uri = new Uri("/Views/CheckNetwork.xaml", UriKind.Relative);
                NavigationService.Navigate(uri);
            }
        }
    }
}
