/*
 * Shows a list of apps downloaded as JSON into isolated storage, and shows a network-dependent
 * error image and text when nothing can be loaded. OnNavigatedTo records the type query value and
 * sets a flag, and the next LayoutUpdated clears the flag and either downloads the list or shows
 * preset Data. Helper.DownloadFile calls back OnDownloadComplete or OnDownloadFailed. A completed
 * file is parsed, shown through loadData on the dispatcher, then kept under a fixed name. Tapping
 * an item opens its detail page, and an item button opens the store detail view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using AppMarket.Helpers;



namespace AppMarket
{
    public partial class XianShiView : PhoneApplicationPage, IDownloadFileCallback
    {
        /// <summary>
        /// Temporary download target; after a successful parse it is renamed to XianShi.json,
        /// replacing any earlier copy.
        /// </summary>
        private const string XianShiFile = "XianShi.json_tmp";

        /// <summary>
        /// Set in OnNavigatedTo and cleared by the first LayoutUpdated after it, so each navigation
        /// loads at most once.
        /// </summary>
        private bool isnavto = false;
        /// <summary>
        /// Stays 0 when the query has no type or the value fails to parse; only 1 forces a fresh
        /// download.
        /// </summary>
        private int type;

        /// <summary>
        /// Checked once in the constructor and not refreshed later.
        /// </summary>
        bool IsNetworkAvailable = false;
        private AppCollects data = null;
        public AppCollects Data
        {
            get { return data; }
            set
            {
                if (data != value)
                {
                    data = value;
                }
            }
        }


        public Views.MainPage MainPage { get; set; }

        public void ChangeThemeAction()
        {
            ThemeSettings.GetTheme(LayoutRoot, phone);
        }
        public XianShiView()
        {
            InitializeComponent();
            setNet.Foreground = ColorDef.OpenFontColor;
            // The three checks run in order and later ones override earlier ones.
            // IsCellularDataRoamingEnabled false with IsWiFi true keeps the first pair, IsWiFi
            // false alone leaves the second, and both false end with the third;
            // HyperlinkButton_Tap later matches these texts.
            if (App.IsCellularDataRoamingEnabled == false)
            {
                errorImg.Source = new BitmapImage(new Uri("/Images/noMobile.png", UriKind.Relative));
                setNet.Content = "点击查看手机网络";
            }

            if (App.IsWiFi == false)
            {
                errorImg.Source = new BitmapImage(new Uri("/Images/noWifi.png", UriKind.Relative));
                setNet.Content = "点击查看WiFi网络";
            }
            if (App.IsCellularDataRoamingEnabled == false && App.IsWiFi == false)
            {
                errorImg.Source = new BitmapImage(new Uri("/Images/noWeb.png", UriKind.Relative));
                setNet.Content = "点击查看网络";
            }
            // Registers the theme callback so the app bar manager can re-apply the theme to this
            // page later.
            App.AppBarManager.ChangeThemeAction = ChangeThemeAction;
            ThemeSettings.GetTheme(LayoutRoot, phone);
            // The title color follows the brush the theme gave phone: a black foreground selects
            // the day color, and anything else the night one.
            if ((phone.Foreground as SolidColorBrush).Color == Colors.Black)
            {
                textTitle.Foreground = ColorDef.AppNameColorInDay;
            }
            else
            {
                textTitle.Foreground = ColorDef.AppNameColorInNight;
            }
            if (PhoneHelper.IsNetworkAvailable())
            {
                IsNetworkAvailable = true;
            }
            else
            {
                IsNetworkAvailable = false;
            }
            this.LayoutUpdated += new EventHandler(
                    delegate(object sender, EventArgs args)
                    {
                        if (isnavto)
                        {
                            isnavto = false;
                            // Type 1 always downloads; otherwise preset Data is shown when
                            // present, and a download is made only without it.
                            if (type == 1)
                            {
                                RequestXianShiApps();
                            }
                            else
                            {
                                if (data != null)
                                {
                                    loadData(data);
                                }
                                else
                                { RequestXianShiApps(); }
                            }
                        }
                    }
                );
        }

        private void RequestXianShiApps()
        {


            // Without a network the error block replaces the loading bar and no download starts.
            if (IsNetworkAvailable)
            {
                Helper.DownloadFile("http://data.market.example/myapp/config/xianshi.xml", XianShiFile, this);
            }
            else
            {
                this.ErrorBlock.Visibility = Visibility.Visible;
                LoadingBar.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (NavigationContext.QueryString.ContainsKey("type"))
            {
                int.TryParse(NavigationContext.QueryString["type"], out this.type);
            }
            isnavto = true;
        }
        public void loadData(AppCollects data)
        {
            // Null data or an empty infos array shows the error block instead of the list.
            if (data == null || data.infos.Count() == 0)
            {
                LoadingBar.Visibility = Visibility.Collapsed;
                ErrorBlock.Visibility = Visibility.Visible;
                return;
            }
            LoadingBar.Visibility = Visibility.Visible;
            List<ResourceViewItemData> list = new List<ResourceViewItemData>();
            list.Clear();


            foreach (ResourceInfo info in data.infos)
            {
                if (info != null)
                {
                                                                                                
                    // Each non-null ResourceInfo is copied field by field into a new item; null
                    // entries are skipped.
                    ResourceViewItemData item = new ResourceViewItemData(false);

                    item.m_applicationName = info.name;
                    item.m_uResourceID = info.id;
                    item.m_strPublisher = info.publisher;
                    item.m_strVersion = info.version;
                    item.m_strFileSize = info.size;
                    item.m_strPrice = info.price;
                    item.System = info.system;
                    item.m_nLanguage = info.language;
                    item.m_strSubDesc = info.subdesc;



                    // The free flag is remapped: 0 becomes 1, 2 becomes 0 and any other value
                    // becomes 2, so info.free 5 gives m_nFree 2.
                    if (info.free == 0)
                    {
                        item.m_nFree = 1;
                    }
                    else if (info.free == 2)
                    {
                        item.m_nFree = 0;
                    }
                    else
                    {
                        item.m_nFree = 2;
                    }
                    
                    
                    item.m_nLevel = info.level;
                    item.m_strIcon = info.picurl;
                    item.m_strAppID = info.appid;


                    list.Add(item);
                }
            }
            // A new list is assigned on each load, replacing whatever the list box showed before.
            listBox.ItemsSource = list;
            listBox.Visibility = Visibility.Visible;
            LoadingBar.Visibility = Visibility.Collapsed;
            ErrorBlock.Visibility = Visibility.Collapsed;
        }
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // ButtonId becomes the content identifier and also part of the statistic name; ID abc
            // gives xscladdabc.
            string param = (sender as ImageButton).ButtonId;
            try
            {
                MarketplaceDetailTask task = new MarketplaceDetailTask();
                task.ContentIdentifier = param;
                task.ContentType = MarketplaceContentType.Applications;
                task.Show();
                {
                    string name = string.Format("xscladd{0}", param);
                    // The click is reported only after Show returns; any exception skips the
                    // report and is ignored.
                    StatReport.Instance().StatClick(name);
                }
            }
            catch (Exception)
            { }
        }
        private void SelectedChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex at the end raises this handler again with -1, and that call
            // returns here.
            if (listBox.SelectedIndex == -1)
                return;

            try
            {
                ResourceViewItemData model = listBox.SelectedItem as ResourceViewItemData;

                // Price, version and app name are escaped for the query string; the ID, level and
                // free flag are appended as they are.
                string strTarget = "/Views/ResourceDetailPage.xaml?guid=" + model.m_strAppID + "&level=" + model.m_nLevel + "&price=" + Uri.EscapeDataString(model.m_strPrice) + "&free=" + model.m_nFree.ToString();

                strTarget += "&version=" + Uri.EscapeDataString(model.m_strVersion);
                strTarget += "&appname=" + Uri.EscapeDataString(model.m_strApplicationNameValue);


                NavigationService.Navigate(new Uri(strTarget, UriKind.Relative));
            }
            catch (Exception)
            { }
            // Clearing the selection lets the same item be tapped again.
            this.listBox.SelectedIndex = -1;
        }
        public void OnDownloadComplete(string strURL, string strFileName)
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            this.XianShiInfos = GetXianShiInfos(storage, strFileName);
            // An unreadable or unparsable file is handled as a failed download.
            if (this.XianShiInfos == null)
            {
                OnDownloadFailed("http://data.market.example/myapp/config/xianshi.xml", strFileName);
                return;
            }

 
            AppCollects data = new AppCollects();
            data.infos = XianShiInfos.ToArray();
            data.type = 1; // 限时免费

            // The list is needed only to build the array, so the property is cleared right away.
            XianShiInfos = null;

            // loadData changes UI elements, so it is queued on the page's dispatcher instead of
            // running inside this callback.
            Dispatcher.BeginInvoke(
                new Action(
                    delegate()
                    {
                        this.loadData(data);
                    }
                )
            );

            try
            {
                // The old file is deleted first because MoveFile does not overwrite.
                // GetXianShiInfos has already closed the temp file, and any failure here is
                // ignored while the list stays on screen.
                if (storage.FileExists("XianShi.json"))
                {
                    storage.DeleteFile("XianShi.json");
                }
                storage.MoveFile(XianShiFile, "XianShi.json");
            }
            catch (Exception)
            { }

        }
        private List<ResourceInfo> GetXianShiInfos(IsolatedStorageFile storage, string strFileName)
        {
            // Returns null on any error, such as a missing file or bad JSON; the stream is closed
            // before returning so the file can be moved afterwards.
            List<ResourceInfo> infos = null;
            try
            {
                using (var reader = storage.OpenFile(strFileName, FileMode.Open))
                {
                    infos = Helper.FromJsonTo<List<ResourceInfo>>(reader);
                    reader.Close();
                }
            }
            catch (Exception)
            {
            }

            return infos;
        }
        public void OnDownloadFailed(string strURL, string strFileName)
        {
            // As on the success path, the UI changes go through the dispatcher.
            Dispatcher.BeginInvoke(
                new Action(
                    delegate()
                    {
                        this.ErrorBlock.Visibility = Visibility.Visible;
                        this.LoadingBar.Visibility = Visibility.Collapsed;
                    }
                )
            );



        }
        public List<ResourceInfo> XianShiInfos
        {
            get;
            set;
        }
        

        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton btn = sender as HyperlinkButton;
            // Matches the label text set in the constructor: the WiFi label first, then the mobile
            // label, then the general one, which opens the CheckNetwork page through the root
            // frame.
            if (btn.Content.ToString().Contains("点击查看WiFi网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.WiFi);
            }
            else
            {
                if (btn.Content.ToString().Contains("点击查看手机网络"))
                {
                    PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.Cellular);
                }
                else
                {
                    if (btn.Content.ToString().Contains("点击查看网络"))
                    {
                        (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Views/CheckNetwork.xaml", UriKind.Relative));
                    }
                }
            }
        }
    }
}
