/*
 * Shows one app's details: a header with name, date and view count, an AppItemCtrl summary, and a
 * NewestExplainCtrl that interleaves description text with images from the server. Data come from
 * the query string, from shoufadata set by the caller, from the static item, or from
 * SubjectPage.sm_shoufaList, and isFromMain chooses between these sources. OnNavigatedFrom saves
 * the values into page State when leaving forward. OnNavigatedTo restores them from State when
 * App.IsApplicationInstancePreserved is false, and otherwise rereads the query string. The Loaded
 * handler then builds the UI once, guarded by isFirst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Net.NetworkInformation;
using AppMarket.Views.UserControls;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Net.NetworkInformation;
using AppMarket;
using Coding4Fun.Phone.Controls;
using AppMarket.Model;

namespace AppMarket.Views
{
    public partial class NewestAppPageView : PhoneApplicationPage
    {
        private static Dictionary<string, ResourceInfo> sm_IdToResInfo = new Dictionary<string, ResourceInfo>();
        public  static BitmapImage appTmpImage = null;
        /// <summary>
        /// Set in the constructor and cleared at the end of the Loaded handler, so a later Loaded
        /// on the same instance does not add the controls a second time.
        /// </summary>
        bool isFirst;
        string strName, strDate, strViewNum, strId, strDesc;
        string m_strAppID=null;
        /// <summary>
        /// True when the query string had biaoshi or State held HeaderData. The header and app data
        /// then come from shoufadata or item instead of the query-string fields.
        /// </summary>
        bool isFromMain;
        ObservableCollection<ShouFaItemData> listShouFaData;
        public ShouFaItemData shoufadata;//来自搜索页面的数据
        public static ShouFaItemData item=null;//来自首发专题的数据

        AppItemCtrl itemCtrl;//app介绍
        NewestExplainCtrl explainCtrl;
        public NewestAppPageView()
        {
            InitializeComponent();
            // Hands this page's ChangeThemeAction to the app bar manager, so it can reapply the
            // theme to LayoutRoot from outside.
            App.AppBarManager.ChangeThemeAction = ChangeThemeAction;

            Loaded += new RoutedEventHandler(ShouFaSubjectPageView_loaded);

            isFirst = true;

            Helpers.ThemeSettings.GetTheme(LayoutRoot, phone); 
            if (App.Mode == Mode.DAY)
            {
                textBlock1.Foreground = ColorDef.HeaderNameColorInDay;
            }
            else
            {
                textBlock1.Foreground = ColorDef.HeaderNameColorInNight;
            }
        }
        public void ChangeThemeAction()
        {
            Helpers.ThemeSettings.GetTheme(LayoutRoot, phone); 
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (e.NavigationMode == NavigationMode.Back)
            {
                // Leaving by Back discards whatever this page saved in State.
                if (State.Count > 0)
                {
                    State.Clear();
                }
                App.IsApplicationInstancePreserved = true;
            }
            else//导航到其他页面
            {
                // Only the header source is saved when isFromMain; otherwise the shared list and
                // the query-string fields are saved, matching what OnNavigatedTo restores.
                if (isFromMain)
                {
                    // The search page's data when it gave it, else the static item.
                    State["HeaderData"] = shoufadata ?? item;
                }
                else
                {
                    State["ListShouFaData"] = SubjectPage.sm_shoufaList;
                    State["m_nAppID"] = m_strAppID;
                    //添加参数
                    State["name"] = strName;
                    State["date"] = strDate;
                    State["viewnum"] = strViewNum;
                    State["id"] = strId;
                    State["desc"] = strDesc;
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Helpers.ItemFlyInAndOutAnimations.TitleFlyIn(textBlock1);
            // True means the query string is the source. False means the page is being rebuilt,
            // and the values come from the State written by OnNavigatedFrom.
            if (App.IsApplicationInstancePreserved)//是从当前程序实例的导航中转到此页面的
            {
                #region 接收参数
                // Only the presence of biaoshi matters, not its value; without it isFromMain keeps
                // its default of false.
                if (NavigationContext.QueryString.ContainsKey("biaoshi"))
                    isFromMain = true;
                if (NavigationContext.QueryString.ContainsKey("name"))
                {
                    strName = NavigationContext.QueryString["name"];
                }
                if (NavigationContext.QueryString.ContainsKey("date"))
                {
                    strDate = NavigationContext.QueryString["date"];
                }
                if (NavigationContext.QueryString.ContainsKey("viewnum"))
                {
                    strViewNum = NavigationContext.QueryString["viewnum"];
                }
                if (NavigationContext.QueryString.ContainsKey("id"))
                {
                    strId = NavigationContext.QueryString["id"];
                    m_strAppID = strId;
                }
                if (NavigationContext.QueryString.ContainsKey("desc"))
                {
                    strDesc = NavigationContext.QueryString["desc"];
                }
                #endregion
            }
            else
            {
                #region 恢复参数
                if(State.ContainsKey("HeaderData"))
                {
                    isFromMain = true;
                    // The restored header goes into the static item, not shoufadata, so the Loaded
                    // handler's fallback to item picks it up.
                    item = State["HeaderData"] as ShouFaItemData;
                }
                else
                {
                    isFromMain = false;
                // Each value is restored only when its key is present; a missing key leaves the
                // field null.
                if (State.ContainsKey("ListShouFaData"))
                    listShouFaData = State["ListShouFaData"] as ObservableCollection<ShouFaItemData>;
                    
                if (State.ContainsKey("m_nAppID"))
                    m_strAppID = State["m_nAppID"].ToString();
                if(State.ContainsKey("name"))
                {
                    strName =State["name"].ToString();
                }
                if(State.ContainsKey("date"))
                {
                    strDate =State["date"].ToString();
                }
                if(State.ContainsKey("viewnum"))
                {
                    strViewNum =State["viewnum"].ToString();
                }
                if(State.ContainsKey("id"))
                {
                    strId =State["id"].ToString();
                }
                if(State.ContainsKey("desc"))
                {
                    strDesc =State["desc"].ToString();
                }}
                #endregion
            }
        }  
        // 首发专题页面加载
        private void ShouFaSubjectPageView_loaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)//仅第一次加载时加载
            {
                // When not isFromMain, the header text comes from the query-string or State
                // fields. Otherwise it comes from shoufadata if set, else from item.
                if(!isFromMain)
                {
                    #region 不是首发专题页面进来的
                    headerCtrl.Name = strName;
                    headerCtrl.Date = strDate;
                    headerCtrl.ViewNum = strViewNum;
                    #endregion
                }
                else//从首发专题那里进来的
                {
                    if (shoufadata != null)//是否从搜索页面进来的
                    {
                        headerCtrl.Name = shoufadata.ShouFaName;
                        headerCtrl.ViewNum = shoufadata.ViewNum.ToString();
                        headerCtrl.Date = shoufadata.ShouFaDate;
                    }
                    else
                    {
                        headerCtrl.Name = item.ShouFaName;
                        headerCtrl.ViewNum = item.ViewNum.ToString();
                        headerCtrl.Date = item.ShouFaDate;
                    }
                }
                headerCtrl.user.Foreground = new SolidColorBrush(Helpers.ThemeSettings.GetForegroundColor());
                headerCtrl.Visibility = Visibility.Visible;
                // explainCtrl must exist before LoadData runs, because LoadData adds it to
                // ContentPanel after the AppItemCtrl. It starts collapsed and is shown once its
                // content is filled.
                explainCtrl = new NewestExplainCtrl() { Width = 480, Height = 520, Margin = new Thickness(-5, 0, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top };
                explainCtrl.SetVisi(Visibility.Collapsed);
                ResourceInfo res = new ResourceInfo();
                ShouFaItemData sf = null;
                #region 查找当前应用的数据
                // Looks up the app by m_strAppID in SubjectPage.sm_shoufaList. When the instance
                // was not preserved, listShouFaData, possibly restored from State, is searched
                // again and its result replaces the first.
                if (!isFromMain)
                {
                    if (SubjectPage.sm_shoufaList != null)
                    {
                        listShouFaData = SubjectPage.sm_shoufaList;
                        sf = listShouFaData.FirstOrDefault(s => s.AppId.Equals(m_strAppID));
                    }
                    if (!App.IsApplicationInstancePreserved)
                    {
                        if (listShouFaData != null)
                        {
                            sf = listShouFaData.FirstOrDefault(s => s.AppId.Equals(m_strAppID));
                        }
                    }
                }
                else
                {
                    // The search-page data when given, else the static item.
                    sf = shoufadata ?? item;
                }
                #endregion
                // With no match, the page shows only the header and no app content.
                if (sf != null)
                {
                    // Only these fields are copied; id, system, language and subdesc keep their
                    // ResourceInfo defaults, and LoadData passes those defaults on.
                    res.appid = sf.AppId;
                    res.free = sf.IsFree;
                    res.version = sf.AppVersion;
                    res.picurl = sf.AppImageAddress;
                    res.price = sf.Price;
                    res.name = sf.AppName;
                    res.level = sf.Level;
                    res.publisher = sf.Publisher;
                    res.size = sf.Size;
                    LoadData(res);
                    char[] separators = new char[]{'[', ']'};
                    // Brackets mark image names inside the description. Example:
                    // "Intro[a.png]More" splits into "Intro", "a.png" and "More", giving text,
                    // image, text. A leading or trailing bracket produces an empty piece, which is
                    // appended as empty text.
                    string[] pieces = sf.NewestDes.Split(separators);
                    foreach (var piece in pieces)
                    {
                        if (piece.Contains(".png"))
                        {
                            // Each image calls SetImgDisplay as a callback, which shows the
                            // content and hides the progress bar.
                            explainCtrl.AppendImage(new BitmapImage(new Uri("http://sj.quasalix.example/myapp/shoufasubjectimg/" + piece, UriKind.Absolute)), SetImgDisplay);
                        }
                        else
                        {
                            explainCtrl.AppendDes(piece);
                        }
                    }
                    explainCtrl.SetVisi(Visibility.Visible);
                    explainCtrl.Visibility = Visibility.Visible;
                }
                isFirst = false;
            }
        }
        /// <summary>
        /// Also hides the error canvas that Error shows.
        /// </summary>
        public void SetImgDisplay()
        {
            progressBar.Visibility = Visibility.Collapsed;
            ContentPanel.Visibility = Visibility.Visible;
            canvas.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The reverse of SetImgDisplay: shows the progress bar and hides the content, while the
        /// error canvas stays hidden.
        /// </summary>
        public void SetImgLoading()
        {
            progressBar.Visibility = Visibility.Visible;
            ContentPanel.Visibility = Visibility.Collapsed;
            canvas.Visibility = Visibility.Collapsed;
        }

        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            // A navigation failure is swallowed, and the user stays on this page.
            try
            {
                this.NavigationService.Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
            }
            catch (Exception exp)
            { }
        }
        private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
        {
            // A navigation failure is swallowed, and the user stays on this page.
            try
            {
                this.NavigationService.Navigate(new Uri("/Views/SearchPage.xaml", UriKind.Relative));//searchPage
            }
            catch (Exception exp)
            { }
        }

        /// <summary>
        /// Builds the summary control from res and adds it to ContentPanel, followed by
        /// explainCtrl, so they appear in that order.
        /// </summary>
        private void LoadData(ResourceInfo res)//填充App介绍
        {
            ResourceViewItemData rvItem = new ResourceViewItemData(true);
            rvItem.m_applicationName = res.name;
            rvItem.m_uResourceID = res.id;
            rvItem.m_strPublisher = res.publisher;
            rvItem.m_strVersion = res.version;
            rvItem.m_strFileSize = res.size;
            rvItem.m_strPrice = res.price;
            rvItem.System = res.system;
            rvItem.m_nLanguage = res.language;
            rvItem.m_strSubDesc = res.subdesc;
            // The free flag is remapped for ResourceViewItemData: 0 becomes 1, 2 becomes 0, and
            // any other value becomes 2. Example: res.free of 1 gives m_nFree of 2.
            if (res.free == 0)
            {
                rvItem.m_nFree = 1;
            }
            else if (res.free == 2)
            {
                rvItem.m_nFree = 0;
            }
            else
            {
                rvItem.m_nFree = 2;
            }
            rvItem.m_nLevel = res.level;
            rvItem.m_strIcon = res.picurl;
            rvItem.m_strAppID = res.appid;
            itemCtrl = new AppItemCtrl(rvItem) { Margin = new Thickness(-15, 5, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Width = 480, VerticalAlignment= System.Windows.VerticalAlignment.Top };
            ContentPanel.Children.Add(itemCtrl);
            ContentPanel.Children.Add(explainCtrl);
            explainCtrl.SetVisi(Visibility.Visible);
            // The content is in place at this point, so the loading indicator is hidden.
            progressBar.Visibility = Visibility.Collapsed;
        }
        private void Error()//错误处理
        {
            // Shows the error canvas and stops and hides the progress bar, leaving the content
            // panel as it is.
            canvas.Visibility = Visibility.Visible;
            progressBar.IsIndeterminate = false;
            progressBar.Visibility = Visibility.Collapsed;
        }
        private void SetUIState()
        {
            // Expects itemCtrl to have been created by LoadData. It stops the progress bar and
            // shows the content panel and the summary control.
            progressBar.IsIndeterminate = false;
            progressBar.Visibility = Visibility.Collapsed;
            ContentPanel.Visibility = Visibility.Visible;
            itemCtrl.Visibility = Visibility.Visible;
        }
    }
}
