// MainPage.xaml.cs
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using AppMarket.Helpers;
using AppMarket.Views.UserControls;
using BindableApplicationBar;
using System.Windows.Threading;
using AppMarket.Model;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using AppMarket.Views.Behaviors;
using Coding4Fun.Phone.Controls;
using System.Threading;
using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace AppMarket.Views
{
    public partial class MainPage : PhoneApplicationPage, IDownloadFileCallback, INotifyPropertyChanged, IRequestCallback
    {
        //是否日间模式
        private bool IsInDayMode = true;
        //主界面的加载事件状态
        private bool mainload = true;
        //panorama项的加载事件状态
        private bool itemload = true;
        //回调函数的状态
        private bool callcompleted = true;
        /// <summary>
        /// Read once from Config when the page is built and not refreshed afterwards.
        /// GetRequestParam reads Config.Instance().ShowAll directly, so data requests follow the
        /// current setting rather than this copy.
        /// </summary>
        public bool ShowAll = Config.Instance().ShowAll;
        private bool isFirstInstance = true;
        /// <summary>
        /// Lets SetParanomaItemContent run its evaluation-visibility step on the first content
        /// build only, then it is cleared.
        /// </summary>
        private bool isFirstTo = true;
        private bool isShowAll = true;
        /// <summary>
        /// Gates SetItemContentInThreadPool so the More and Start items are built on the first
        /// SetParanomaItemContent pass only, not on every reload.
        /// </summary>
        private bool IsCalled = true;
        /// <summary>
        /// Set by Switch_Click. While it is true, panorama_LayoutUpdated hides the system tray on
        /// every layout pass of the panorama.
        /// </summary>
        private bool isSwitch;
        /// <summary>
        /// Loaded from the "IsPlayToast" setting in the constructor. While it is false, selecting
        /// StartItem calls PlayToast. While it is true, selecting EvaluationItem unhooks the
        /// panorama selection handler.
        /// </summary>
        private bool isPlayedToast;
        /// <summary>
        /// When set, AdjustSwitchBtn makes the application bar visible again and clears this flag.
        /// </summary>
        private bool IsChangeSet = false;
        private bool isCache;
        private bool appbarloaded = false;
        /// <summary>
        /// Raised by OnNavigatedTo and cleared by the next MainPage_LayoutUpdated call.
        /// </summary>
        private bool onNavigatedToCalled = false;

        /// <summary>
        /// Base of the per-evaluation comment-count request. LoadingCommentNums appends an
        /// evaluation ID, and OnRequestCompleted recovers that ID as the text after the last '?' or
        /// '='.
        /// </summary>
        private string requestComments = "http://appserver.example/myapp/api_query_msg.php?appid=";
        /// <summary>
        /// Counts completed toast runs for this page instance. PlayToast only starts when this is 0
        /// or 1, so it gives at most two toasts per instance even though isPlayedToast is not
        /// updated in memory.
        /// </summary>
        private int index = 0;

        #region 是否需要重新加载
        /// <summary>
        /// Chooses which page builds the evaluation list. When false, SetParanomaItemContent calls
        /// LoadEvaluateInfos itself and marks the main data as complete. When true,
        /// LoadEvaluateInfos collapses the new list until SetParanomaItemContent first shows it.
        /// </summary>
        private bool IsNetworkAvailable;
        #endregion

        #region set
        /// <summary>
        /// Taken from Data.SubjectList in InitAllData. When that is null, SetParanomaItemContent
        /// builds it from the first four recommendSubject entries.
        /// </summary>
        public SubjectList Subjects { get; set; }
        #endregion

        #region property
        /// <summary>
        /// Tells LoadEvaluateInfos whether to show its freshly built list at once or leave it
        /// collapsed.
        /// </summary>
        public bool MainDataLoadingComplete { get; set; }
        private List<Subject> recommendSubject;
        /// <summary>
        /// Static, so it is shared by every MainPage instance. LoadEvaluateInfos replaces it on
        /// each build, LoadingCommentNums sends one request per model in it, and OnRequestCompleted
        /// updates the model whose ID matches a reply.
        /// </summary>
        private static ObservableCollection<EvaluationModel> EvaluateCollection = null;
        private ObservableCollection<EvaluationItem> EvaluationInfos;
        /// <summary>
        /// Newest-release entry, read from the download or from its cache. RefreshNewest puts it at
        /// the head of the recommend lists, and OnNavigatedFrom hands it to NewestAppPageView.
        /// </summary>
        private ShouFaItemData newestShouFa;
        private AppCollects newApp, newGame, freeResource;

        /// <summary>
        /// Per-category lists chosen by InitAllData from the app flag and type. Each keeps its last
        /// value when a later Data lacks that category.
        /// </summary>
        private AppCollects hotApp;
        private AppCollects hotGame;
        private AppCollects recommendApp;
        private AppCollects recommendGame;
        #endregion

        private BindableApplicationBar.BindableApplicationBar bar;
        private ImageListControl m_categoryContainer;
        private ProgressIndicator indicator;
        private Popup setPopup;
        private ToggleSwitch switch1;
        private ToggleSwitch switch2;
        /// <summary>
        /// Position, relative to this page, of the title TextBlock of the last evaluation button
        /// tapped. It is captured in Button_Click and kept static together with exitEvaluateTB.
        /// </summary>
        public static Point exitPoint;
        private bool startUpdated;
        /// <summary>
        /// Set when the remind popup is closed on reaching EvaluationItem. Once set, selecting
        /// StartItem unhooks panorama_SelectionChanged.
        /// </summary>
        private bool iscompleted;
        /// <summary>
        /// Number of comment-count replies handled. OnRequestCompleted hides the system tray when
        /// it equals evaluatecount.
        /// </summary>
        private int completecount;
        private int evaluatecount;

        //request data param.
        private struct RequestDataParam
        {
            /// <summary>
            /// GetRequestParam pairs the resource URL with the temp file name. OnDownloadComplete
            /// later branches on that file name.
            /// </summary>
            public string strUrl;
            public string strFileName;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached.
        /// </summary>
        public void PropertyChangedNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //datas
        private bool m_bLoadData = false;
        /// <summary>
        /// The all-resources and free-resources lists are kept apart. LoadData decides which one a
        /// download fills by comparing the URL prefix.
        /// </summary>
        private Data m_resourceListAll;
        private Data m_resourceListFree;
        /// <summary>
        /// Latest resource Data, from a download or from the cache fallback in OnDownloadFailed.
        /// After a failure it is shown only once newestShouFa is known too.
        /// </summary>
        private Data data;
        #region 構造函數
        /// <summary>
        /// InitializeComponent must run before Initialize, because Initialize subscribes to named
        /// elements such as panorama. The theme is read before any colours are set. If the
        /// first-run guide has never been shown, startPopup opens and the data load waits until
        /// GoToMainPage opens loadingPopup. Otherwise StartItem_Loaded starts the load.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            Initialize();
            // GetTheme returns true for day mode, and this value decides every day/night brush and
            // image choice below.
            IsInDayMode = ThemeSettings.GetTheme(panorama, phone);
            if (IsInDayMode)
            {
                appname.Foreground = ColorDef.CurBrushInDay;
            }
            else
            {
                appname.Foreground = ColorDef.CurBrushInNight;
            }
            // With isInit set, the recommend header gets the "current" brush and every later
            // panorama item gets the "right" brush.
            SetPanoramaTitleColor(IsInDayMode, true);
            ChangedSwitchBtnTheme();
            // The behavior supplies HomePanoramaBehavior.CurrentPanoramaItem, which
            // SetPanoramaTitleColor uses when the theme changes.
            HomePanoramaBehavior behavior = new HomePanoramaBehavior();
            Interaction.GetBehaviors(panorama).Add(behavior);
            // "IsPlayToast" is written by PlayToast after a toast run. "IsDisplayGuide" is written
            // by startPopup_Opened, so the guide opens on one launch only.
            IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<bool>("IsPlayToast", out isPlayedToast);
            IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<bool>("IsDisplayGuide", out isDisplayGuide);
            if (!isDisplayGuide)
            {
                startPopup.IsOpen = true;

            }
        }

        #region 加载语评信息
        /// <summary>
        /// Builds the evaluation list for EvaluationItem. It is reached from the download callback,
        /// the cache fallback and SetParanomaItemContent. The guard returns for a null or empty
        /// list and after the first build, so only the first non-empty collection is shown. The
        /// build itself runs later on the UI thread, and isloadCompleted is set there.
        /// </summary>
        private void LoadEvaluateInfos(ObservableCollection<EvaluationItem> EvaluationInfos)
        {
            if (EvaluationInfos == null || EvaluationInfos.Count == 0 || isloadCompleted)
            {
                return;
            }
            // OnRequestCompleted compares its reply count against this number before hiding the
            // system tray.
            evaluatecount = EvaluationInfos.Count;
            Dispatcher.BeginInvoke(() =>
            {
                // The first entry's name is passed to SecondTileHelper.UpdateMainTile before the
                // list is built.
                EvaluationItem eitem = EvaluationInfos[0];
                if (eitem != null)
                {
                    string evaluateName = eitem.EvaluationName;
                    SecondTileHelper.UpdateMainTile(evaluateName);
                }
                // The list is created in code and replaces whatever EvaluationItem held. Its rows
                // come from the "EvaluationItemStyle" template in the page resources.
                ListBox listBox = new ListBox
                 {
                     Name = "listbox",
                     HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                     Width = 400,
                     Margin = new Thickness(12, 0, 0, 30)
                 };
                TiltEffect.SetIsTiltEnabled(listBox, true);
                listBox.ItemTemplate = Resources["EvaluationItemStyle"] as DataTemplate;
                listBox.SelectionChanged += new SelectionChangedEventHandler(listbox_SelectionChanged);
                // A fresh static collection is built on each call, so LoadingCommentNums and
                // OnRequestCompleted work on whichever collection was built last.
                EvaluateCollection = new ObservableCollection<EvaluationModel>();
                for (int i = 0; i < EvaluationInfos.Count; i++)
                {
                    EvaluationItem item = EvaluationInfos[i];
                    if (item != null)
                    {
                        EvaluationModel model = new EvaluationModel()
                        {
                            EvaluateName = item.EvaluationName,
                            SubjectImg = new BitmapImage(new Uri("http://appserver.example/myapp/config-evaluation/" + item.SubjectImgStr, UriKind.Absolute)),
                            Date = item.Date,
                            Des = item.Des,
                            EvaluateID = item.EvaluateID,
                            ReadNumbers = item.ReadNumbers,
                            ResourceInfos = item.ResourceInfos,
                            Description = item.Intro
                        };
                        //判断是否为奇数项，设置不同背景色
                        if (i % 2 != 0)
                        {
                            // Odd source positions get the first brush and even positions the
                            // second. The index is the position in EvaluationInfos, so a null
                            // entry leaves a gap but does not shift the colours of later rows.
                            model.BackColor = new SolidColorBrush(Color.FromArgb(255, 32, 93, 140));
                        }
                        else
                        {
                            model.BackColor = new SolidColorBrush(Color.FromArgb(255, 152, 147, 24));
                        }
                        // Counts are capped for display. For example, 120 shows as "99+" and 42
                        // shows as "42". Replies handled by OnRequestCompleted later overwrite
                        // this with the raw count.
                        if (item.CommentNumbers >= 99)
                        {
                            model.CommentNumbers = "99+";
                        }
                        else
                        {
                            model.CommentNumbers = item.CommentNumbers.ToString();
                        }
                        EvaluateCollection.Add(model);
                    }

                }
                listBox.ItemsSource = EvaluateCollection;
                EvaluationItem.Content = listBox;
                isloadCompleted = true;
                // If the main data has already been shown, the list is made visible. Otherwise,
                // with a network, it stays collapsed until SetParanomaItemContent's first pass
                // makes it visible.
                if (MainDataLoadingComplete)
                {
                    if (EvaluationItem.Content is ListBox)
                        (EvaluationItem.Content as ListBox).Visibility = Visibility.Visible;
                }
                else if (IsNetworkAvailable)
                {
                    (EvaluationItem.Content as ListBox).Visibility = Visibility.Collapsed;
                }
            });

        }
        #endregion


        #region 语评点击跳转
        /// <summary>
        /// Builds the EvaluateView query from the model's fields, appended as they are. It stores
        /// the model's first resource in application state under "Resource" for the target page. It
        /// then bumps the local read count after the navigation is requested.
        /// </summary>
        private void GoToEvaluation(object datacontext)
        {
            if (datacontext != null)
            {
                EvaluationModel evaluation = datacontext as EvaluationModel;
                string strUrl = "/AppMarket;component/Views/EvaluateView.xaml?";
                strUrl += "EvaluateName=" + evaluation.EvaluateName + "&";
                strUrl += "ReadNumbers=" + evaluation.ReadNumbers + "&";
                strUrl += "EvaluateId=" + evaluation.EvaluateID + "&";
                strUrl += "Date=" + evaluation.Date + "&";
                strUrl += "CommentNumbers=0" + evaluation.CommentNumbers + "&";
                strUrl += "Des=" + evaluation.Des;
                PhoneApplicationService.Current.State["Resource"] = evaluation.ResourceInfos[0];
                NavigationService.Navigate(new Uri(strUrl, UriKind.Relative));
                ++evaluation.ReadNumbers;
            }

        }

        /// <summary>
        /// Navigates first and then records the exit position. The lookup assumes the item
        /// template's shape: the button content is a StackPanel whose second child is a Grid, and
        /// that Grid's first child is the title TextBlock. The position and the TextBlock are
        /// stored statically.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            GoToEvaluation(btn.DataContext);
            StackPanel panel = btn.Content as StackPanel;
            Grid grid = VisualTreeHelper.GetChild(panel, 1) as Grid;
            TextBlock tb = VisualTreeHelper.GetChild(grid, 0) as TextBlock;
            exitPoint = tb.GetRelativePosition(this);
            exitEvaluateTB = tb;
        }

        /// <summary>
        /// Clearing SelectedIndex lets the same row be tapped again. The clear raises
        /// SelectionChanged once more, and the -1 check returns from that second call.
        /// </summary>
        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox.SelectedIndex == -1)
            {
                return;
            }
            GoToEvaluation(e.AddedItems[0] as EvaluationModel);
            listBox.SelectedIndex = -1;
        }
        #endregion
        #endregion

        #region 加载新好推荐

        /// <summary>
        /// Prepends a ResourceInfo built from the newest-release entry to recommendApp and
        /// recommendGame. Nothing happens when the entry is null, hidden (Visiable 0) or both lists
        /// are null. The same ResourceInfo instance goes into both lists, and each list needs at
        /// least one entry for the head check.
        /// </summary>
        private void RefreshNewest(ShouFaItemData newestShouFa)
        {
            if (newestShouFa == null || newestShouFa.Visiable == 0)
            {
                return;
            }
            if (newestShouFa != null && (recommendApp != null || recommendGame != null))
            {
                ResourceInfo info = new ResourceInfo();
                info.appid = newestShouFa.AppId;
                info.free = newestShouFa.IsFree;
                info.name = newestShouFa.AppName;
                info.picurl = newestShouFa.AppImageAddress;
                info.price = newestShouFa.Price;
                info.publisher = newestShouFa.Publisher;
                info.size = newestShouFa.Size;
                info.version = newestShouFa.AppVersion;
                info.level = newestShouFa.Level;
                info.IsShouFa = Visibility.Visible;
                if (recommendApp != null)
                {
                    ResourceInfo[] newSrc = new ResourceInfo[recommendApp.infos.Count() + 1];
                    // A repeat insert is prevented by comparing names with the current head only.
                    // For example, [A, B] with release N becomes [N, A, B], and a second call sees
                    // N at the head and leaves the list unchanged.
                    if(recommendApp.infos[0].name!=info.name)
                    {
                        newSrc[0] = info;
                        for (int i = 1; i < recommendApp.infos.Count() + 1; i++)
                        {
                            newSrc[i] = recommendApp.infos[i - 1];
                            // Existing entries are marked as not being the release item, so only
                            // the inserted head shows the marker.
                            newSrc[i].IsShouFa = Visibility.Collapsed;
                        }
                        recommendApp.infos = newSrc;
                    }
                   
                }
                if (recommendGame != null)
                {
                    ResourceInfo[] newSrc = new ResourceInfo[recommendGame.infos.Count() + 1];
                    if(recommendGame.infos[0].name!=info.name)
                    {
                        newSrc[0] = info;
                        for (int i = 1; i < recommendGame.infos.Count() + 1; i++)
                        {
                            newSrc[i] = recommendGame.infos[i - 1];
                            newSrc[i].IsShouFa = Visibility.Collapsed;
                        }
                        recommendGame.infos = newSrc;
                    }
                   
      
                }
            }
        }

        /// <summary>
        /// Fades the page from 0.5 to full opacity over 500 ms, then sets the application bar to
        /// 0.9 opacity. ChangeTheme sets the bar to 0 beforehand, so the bar stays hidden during
        /// the fade. Completed is attached after Begin, which still works because completion is
        /// raised later.
        /// </summary>
        private void AnimationAction()
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation opacityanimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(500),
                From = 0.5,
                To = 1
            };
            Storyboard.SetTarget(opacityanimation, this);
            Storyboard.SetTargetProperty(opacityanimation, new PropertyPath("Opacity"));
            sb.Children.Add(opacityanimation);
            sb.Begin();
            sb.Completed += (object sender, EventArgs args) =>
                {
                    bar = Bindable.GetApplicationBar(this);
                    if (bar != null)
                    {
                        bar.Opacity = 0.9;
                    }
                    sb.Stop();
                };
        }
        /// <summary>
        /// First stage of the theme fade: it takes the page from 0 to 0.5 over 500 ms and leaves
        /// the bar at 0.45. Both stages are handed to ThemeSettings.GetTheme as callbacks.
        /// </summary>
        private void FirstAnimationAction()
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation opacityanimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(500),
                From = 0,
                To = 0.5
            };
            Storyboard.SetTarget(opacityanimation, this);
            Storyboard.SetTargetProperty(opacityanimation, new PropertyPath("Opacity"));
            sb.Children.Add(opacityanimation);
            sb.Begin();
            sb.Completed += (object sender, EventArgs args) =>
                {
                    bar = Bindable.GetApplicationBar(this);
                    if (bar != null)
                    {
                        bar.Opacity = 0.45;
                    }
                    sb.Stop();
                };
        }

        /// <summary>
        /// Toggles the theme by the menu item's current text. The night label switches to night and
        /// relabels the item for day, and the day label does the reverse. Any other text leaves the
        /// theme alone but still reapplies App.Mode, list colours and the bar style.
        /// </summary>
        private void ChangeTheme(BindableApplicationBarMenuItem element)
        {

            bar = Bindable.GetApplicationBar(this);
            if (bar != null)
            {
                bar.Opacity = 0;
            }
            //更改主题
            if (element.Text == "夜间模式")
            {
                ThemeSettings.SetTheme("Night");
                IsInDayMode = ThemeSettings.GetTheme(panorama, phone, AnimationAction, FirstAnimationAction);
                //是否是不是第一次事件
                ChangeMorePageTheme(false);
                //改变Panorama标题颜色
                SetPanoramaTitleColor(false);
                //改变切换按钮主题
                ChangedSwitchBtnTheme();
                bar.ForegroundColor = ColorDef.AppBarForeColorInNight;
                bar.BackgroundColor = ColorDef.AppBarBackColorInNight;
                element.Text = "日间模式";
                App.RootFrame.Background = new ImageBrush
                {
                    ImageSource = new BitmapImage
                    {
                        UriSource = new Uri("Images/Theme/night.png", UriKind.Relative)
                    }
                };
            }
            else if (element.Text == "日间模式")
            {
                ThemeSettings.SetTheme("Day");
                IsInDayMode = ThemeSettings.GetTheme(panorama, phone, AnimationAction, FirstAnimationAction);

                ChangeMorePageTheme(true);
                SetPanoramaTitleColor(true);
                ChangedSwitchBtnTheme();
                bar.ForegroundColor = ColorDef.AppBarForeColorInDay;
                bar.BackgroundColor = ColorDef.AppBarBackColorInDay;
                element.Text = "夜间模式";
                App.RootFrame.Background = new ImageBrush
                {
                    ImageSource = new BitmapImage
                    {
                        UriSource = new Uri("Images/Theme/day.png", UriKind.Relative)
                    }
                };
            }
            // App.Mode follows the value GetTheme returned, not the menu label.
            if (IsInDayMode)
            {
                App.Mode = Mode.DAY;
            }
            else
            {
                App.Mode = Mode.NIGHT;
            }
            //改变AppList样式

            SwitchAppListTheme();
            App.AppBarManager.SetAppBarStyle();

        }


        /// <summary>
        /// Applies text colour and icon paths to the More page, if it has been built. Day is the
        /// default. The night set differs from the day set in the two social icons only.
        /// </summary>
        private void ChangeMorePageTheme(bool isDay = true)
        {
            if (isDay)
            {
                if (MoreItem.Content != null)
                {
                    (MoreItem.Content as MorePage).TextForeColor = ColorDef.CurBrushInDay;
                    (MoreItem.Content as MorePage).Info = new AboutInfo
                     {
                         GradeImg = "/Images/Day/gradebtn.png",
                         MailImg = "/Images/Day/mailbtn.png",
                         TencentImg = "/Images/Day/TencentWeiBo.png",
                         SinaImg = "/Images/Day/SinaWeiBo.png",
                         BbsImg = "/Images/Day/bbsbtn.png",
                         AboutImg = "/Images/Day/aboutbtn.png"
                     };
                }
            }
            else
            {
                if (MoreItem.Content != null)
                {
                    (MoreItem.Content as MorePage).TextForeColor = ColorDef.CurBrushInNight;
                    (MoreItem.Content as MorePage).Info = new AboutInfo
                     {
                         GradeImg = "/Images/Day/gradebtn.png",
                         MailImg = "/Images/Day/mailbtn.png",
                         TencentImg = "/Images/Night/TencentWeiBo.png",
                         SinaImg = "/Images/Night/SinaWeiBo.png",
                         BbsImg = "/Images/Day/bbsbtn.png",
                         AboutImg = "/Images/Day/aboutbtn.png"
                     };
                }
            }
        }

        /// <summary>
        /// The switch image is a shared application resource, so the change shows in every place
        /// bound to it. It picks the app image when Config.ShowApp is false and the game image when
        /// it is true, in the current theme.
        /// </summary>
        private void ChangedSwitchBtnTheme()
        {
            SwitchImage switchImage = Application.Current.Resources["SwitchButton"] as SwitchImage;
            if (IsInDayMode)
            {
                if (!Config.Instance().ShowApp)
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Day/appbtn.png", UriKind.Relative);
                }
                else
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Day/gamebtn.png", UriKind.Relative);
                }
            }
            else
            {
                if (!Config.Instance().ShowApp)
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Night/appbtn.png", UriKind.Relative);
                }
                else
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Night/gamebtn.png", UriKind.Relative);
                }
            }

        }

        /// <summary>
        /// Pushes the mode name and text colour into both the all and free lists of the recommend,
        /// hot and newest pages. Recommend is skipped while it still holds a Grid. Hot and newest
        /// are cast once they hold anything.
        /// </summary>
        private void SwitchAppListTheme()
        {
            string modeName = "Day";
            SolidColorBrush foreground = new SolidColorBrush(Colors.Black);
            if (IsInDayMode)
            {
                foreground = new SolidColorBrush(Colors.Black);
                modeName = "Day";
            }
            else
            {
                foreground = new SolidColorBrush(Colors.White);
                modeName = "Night";
            }
            phone.Foreground = foreground;
            //转换推荐项
            if (RecommendItem.Content != null && RecommendItem.Content.GetType() != typeof(Grid)) //RecommendItem.Content insteadof recommendPage
            {
                (RecommendItem.Content as RecommendPage).m_SwitchControl.m_resViewAll.m_appList.ModeName = modeName;
                (RecommendItem.Content as RecommendPage).m_SwitchControl.m_resViewFree.m_appList.ModeName = modeName;
                (RecommendItem.Content as RecommendPage).m_SwitchControl.m_resViewAll.m_appList.TextForeColor = foreground;
                (RecommendItem.Content as RecommendPage).m_SwitchControl.m_resViewFree.m_appList.TextForeColor = foreground;
            }
            //转换最热项
            if (HotItem.Content != null)
            {
                (HotItem.Content as HotPage).m_SwitchControl.m_resViewAll.m_appList.ModeName = modeName;
                (HotItem.Content as HotPage).m_SwitchControl.m_resViewFree.m_appList.ModeName = modeName;
                (HotItem.Content as HotPage).m_SwitchControl.m_resViewAll.m_appList.TextForeColor = foreground;
                (HotItem.Content as HotPage).m_SwitchControl.m_resViewFree.m_appList.TextForeColor = foreground;
            }
            //转换最新项
            if (NewestItem.Content != null)
            {
                (NewestItem.Content as NewPage).m_SwitchControl.m_resViewAll.m_appList.ModeName = modeName;
                (NewestItem.Content as NewPage).m_SwitchControl.m_resViewFree.m_appList.ModeName = modeName;
                (NewestItem.Content as NewPage).m_SwitchControl.m_resViewAll.m_appList.TextForeColor = foreground;
                (NewestItem.Content as NewPage).m_SwitchControl.m_resViewFree.m_appList.TextForeColor = foreground;
            }
            if (IsInDayMode)
            {
                ChangeAddImg("/Images/Day/add.png");
            }
            else
            {
                ChangeAddImg("/Images/Night/add.png");
            }

        }

        /// <summary>
        /// Stores the add-button image path in the Tag of each list's user element, using the same
        /// page checks as SwitchAppListTheme.
        /// </summary>
        private void ChangeAddImg(string imgUrl)
        {
            if (RecommendItem.Content != null && RecommendItem.Content.GetType() != typeof(Grid))
            {
                (RecommendItem.Content as RecommendPage).m_SwitchControl.m_resViewAll.m_appList.user.Tag = imgUrl;
                (RecommendItem.Content as RecommendPage).m_SwitchControl.m_resViewFree.m_appList.user.Tag = imgUrl;
            }
            //转换最热项
            if (HotItem.Content != null)
            {
                (HotItem.Content as HotPage).m_SwitchControl.m_resViewAll.m_appList.user.Tag = imgUrl;
                (HotItem.Content as HotPage).m_SwitchControl.m_resViewFree.m_appList.user.Tag = imgUrl;
            }
            //转换最新项
            if (NewestItem.Content != null)
            {
                (NewestItem.Content as NewPage).m_SwitchControl.m_resViewAll.m_appList.user.Tag = imgUrl;
                (NewestItem.Content as NewPage).m_SwitchControl.m_resViewFree.m_appList.user.Tag = imgUrl;
            }
        }
        #endregion

        #region MainPage Methods

        /// <summary>
        /// A change of the all/free setting in Config triggers a full reload. GetRequestParam then
        /// picks the file that matches the new setting.
        /// </summary>
        private void MainPage_OnShowAllChanged(object sender, EventArgs e)
        {
            RequestData();
        }

        /// <summary>
        /// Raised when Switch_Click flips Config.ShowApp.
        /// </summary>
        private void MainPage_OnShowAppChanged(object sender, EventArgs e)
        {
            AdjustSwitchBtn();
        }

        /// <summary>
        /// Flips the switch image between app and game within the current theme by comparing URIs.
        /// Any other current image, such as one from the other theme, ends up as the game image.
        /// </summary>
        private void SwitchAppAndGameImg()
        {
            SwitchImage switchImage = Application.Current.Resources["SwitchButton"] as SwitchImage;
            if (IsInDayMode)
            {
                if (switchImage.SwitchImgUrl == new Uri("/Images/Day/gamebtn.png", UriKind.Relative))
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Day/appbtn.png", UriKind.Relative);
                }
                else
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Day/gamebtn.png", UriKind.Relative);
                }
            }
            else
            {
                if (switchImage.SwitchImgUrl == new Uri("/Images/Night/gamebtn.png", UriKind.Relative))
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Night/appbtn.png", UriKind.Relative);
                }
                else
                {
                    switchImage.SwitchImgUrl = new Uri("/Images/Night/gamebtn.png", UriKind.Relative);
                }
            }

        }
        /// <summary>
        /// Toggles the switch image and reapplies the More page and list themes. A black phone
        /// foreground is read as day mode. Exceptions from the cast or page lookups are swallowed
        /// so the app bar can still be restored.
        /// </summary>
        private void AdjustSwitchBtn()
        {
            try
            {
                SwitchAppAndGameImg();
                if ((phone.Foreground as SolidColorBrush).Color == Colors.Black)
                {
                    ChangeMorePageTheme();
                }
                else
                {
                    ChangeMorePageTheme(false);
                }
                SwitchAppListTheme();
            }
            catch (Exception e)
            {

            }
            //还原指示器
            if (IsChangeSet && ApplicationBar != null)
            {
                ApplicationBar.IsVisible = true;
                IsChangeSet = false;
            }
        }

        /// <summary>
        /// Shows an indeterminate progress bar in a transparent system tray and then flips
        /// Config.ShowApp. The flip raises OnShowAppChanged, which reaches AdjustSwitchBtn.
        /// </summary>
        private void Switch_Click(object sender, RoutedEventArgs e)
        {
            ProgressIndicator indicator = new ProgressIndicator
             {
                 IsIndeterminate = true,
                 IsVisible = true
             };
            SystemTray.SetOpacity(this, 0);
            SystemTray.SetProgressIndicator(this, indicator);
            SystemTray.SetIsVisible(this, true);
            isSwitch = true;
            Config.Instance().ShowApp = !Config.Instance().ShowApp;
        }

        /// <summary>
        /// Runs only on a WiFi or mobile connection and while index is 0 or 1. The worker only
        /// posts the toast to the UI thread. Its completion stores "IsPlayToast" and increments
        /// index when the worker reports no error.
        /// </summary>
        private void PlayToast()
        {
            if (App.NetType == AppMarket.Helpers.NetType.WIFI || App.NetType == AppMarket.Helpers.NetType.MOBILE)
            {
                if (index == 0 || index == 1)
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += delegate(object s1, DoWorkEventArgs e1)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                         {
                             ToastPrompt toast = new ToastPrompt
                              {
                                  Title = "提示:",
                                  Message = "您可以把'开始'专栏下的瓷片固定到开始屏幕!"
                              };
                             toast.Show();
                         });
                    };
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object s2, RunWorkerCompletedEventArgs e2)
                      {
                          if (e2.Error == null)
                          {

                              IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet<bool>("IsPlayToast", true);
                              index++;

                          }
                      });
                    bw.RunWorkerAsync();
                }

            }
        }
        /// <summary>
        /// Hides the application bar if the page has one.
        /// </summary>
        public void SetAppBarColl()
        {
            if (ApplicationBar != null)
            {
                ApplicationBar.IsVisible = false;
            }
        }
        #region 创建按钮
        /// <summary>
        /// The AppBarManager receives ChangeThemeAction for the theme menu item and RequestData as
        /// a refresh callback. The resulting bar is kept in the bar field.
        /// </summary>
        private void CreateAppBar()
        {
            AppBarManager appBarManager = new AppBarManager();
            bar = appBarManager.CreateAppBar(ChangeThemeAction, this, RequestData);
            appBarManager = null;
        }

        private void ChangeThemeAction(BindableApplicationBarMenuItem item)
        {
            ChangeTheme(item);
            App.AppBarManager.SetAppBarStyle();
        }
        #endregion
        //从网络获取数据
        private void RequestData()
        {
            // Clearing the flag lets the next resource download reach LoadData, and lets
            // SetParanomaItemContent rebuild the pages. Three downloads start, and each reports
            // back through OnDownloadComplete or OnDownloadFailed keyed by its temp file name.
            m_bLoadData = false;
            RequestDataParam param = GetRequestParam();

            // A fresh GUID makes every request URL distinct. The newest-release and evaluation
            // files are requested before the resource list.
            Helper.DownloadFile("http://appserver.example/myapp/config/newestshoufa.xml?" + Guid.NewGuid(), "newestshoufa.json_tmp", this);

            Helper.DownloadFile("http://appserver.example/myapp/config-evaluation/evaluationinfo.xml?" + Guid.NewGuid(), "evaluateInfos.json_tmp", this);

            Helper.DownloadFile(param.strUrl, param.strFileName, this);
        }


        //获取请求参数
        private RequestDataParam GetRequestParam()
        {
            // The tick count makes each URL distinct. ShowAll selects the full list and the
            // "resource.json_tmp" temp name; otherwise the free list is used.
            string strUrl;
            string strFileName;
            if (Config.Instance().ShowAll)
            {
                strUrl = "http://appserver.example/myapp/config/resource.xml?tick=" + DateTime.Now.Ticks.ToString();
                strFileName = "resource.json_tmp";
            }
            else
            {
                strUrl = "http://appserver.example/myapp/config/resource_free.xml?tick=" + DateTime.Now.Ticks.ToString();
                strFileName = "resource_free.json_tmp";
            }
            return new RequestDataParam { strUrl = strUrl, strFileName = strFileName };

        }
        //加载数据
        private void LoadData(string strURL, Data data)
        {
            // Runs on the UI thread. A URL that starts with the full-list address fills
            // m_resourceListAll, and any other URL fills m_resourceListFree. strURL must be at
            // least as long as that prefix for Substring.
            Dispatcher.BeginInvoke(() =>
            {
                if (strURL.Substring(0, "http://appserver.example/myapp/config/resource.xml".Count()) == "http://appserver.example/myapp/config/resource.xml")
                {
                    m_resourceListAll = data;
                    ShowData(m_resourceListAll);
                }
                else
                {
                    m_resourceListFree = data;
                    ShowData(m_resourceListFree);
                }
            });

        }

        //显示数据

        private void ShowData(Data data)
        {
            // The order matters here. InitAllData assigns the lists and clears their markers
            // before RefreshNewest inserts the release item. SetParanomaItemContent must run
            // before m_bLoadData is set, because it returns early once the flag is true.
            // DataRequestComplete closes loadingPopup, which triggers loadingPopup_Closed.
            DataRequesting();
            InitAllData(data);
            RefreshNewest(newestShouFa);
            SetParanomaItemContent();
            DataRequestComplete();
            m_bLoadData = true;
            SwitchAppListTheme();
            HomePanoramaBehavior behavior = new HomePanoramaBehavior();
            Interaction.GetBehaviors(panorama).Add(behavior);
            //关闭状态栏指示器
            SystemTray.SetIsVisible(this, false);
        }
        /// <summary>
        /// Sorts each AppCollects by its app flag and type: 1 is recommend, 2 is hot, 3 is new.
        /// Every entry's IsShouFa is reset to Collapsed, so only the item inserted by RefreshNewest
        /// shows the release marker. A type outside 1 to 3 is ignored.
        /// </summary>
        private void InitAllData(Data data)
        {
            // Nothing is reassigned when resInfo is null, so the pages are rebuilt from the
            // previous lists in that case.
            List<AppCollects> Infos = data.resInfo;
            recommendSubject = data.subInfo;
            Subjects = data.SubjectList;
            if (Infos != null)
            {
                for (int i = 0; i < Infos.Count(); i++)
                {
                    AppCollects info = Infos[i];
                    if (info.app == true)
                    {
                        if (info.type == 1)
                        {
                            recommendApp = info;
                            for (int j = 0; j < recommendApp.infos.Count(); j++)
                            {
                                recommendApp.infos[j].IsShouFa = Visibility.Collapsed;
                            }
                        }
                        else if (info.type == 2)
                        {
                            hotApp = info;
                            for (int j = 0; j < hotApp.infos.Count(); j++)
                            {
                                hotApp.infos[j].IsShouFa = Visibility.Collapsed;
                            }
                        }
                        else if (info.type == 3)
                        {
                            newApp = info;
                            for (int j = 0; j < newApp.infos.Count(); j++)
                            {
                                newApp.infos[j].IsShouFa = Visibility.Collapsed;
                            }
                        }

                    }
                    else
                    {
                        if (info.type == 1)
                        {
                            recommendGame = info;
                            for (int j = 0; j < recommendGame.infos.Count(); j++)
                            {
                                recommendGame.infos[j].IsShouFa = Visibility.Collapsed;
                            }
                        }
                        else if (info.type == 2)
                        {
                            hotGame = info;
                            for (int j = 0; j < hotGame.infos.Count(); j++)
                            {
                                hotGame.infos[j].IsShouFa = Visibility.Collapsed;
                            }
                        }
                        else if (info.type == 3)
                        {
                            newGame = info;
                            for (int j = 0; j < newGame.infos.Count(); j++)
                            {
                                newGame.infos[j].IsShouFa = Visibility.Collapsed;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The pool thread only posts back to the dispatcher, so all UI work runs on the UI thread.
        /// It builds the More page and a new ImageListControl for StartItem. It then fills the
        /// control's images from isolated storage by the numeric Tag of each item.
        /// </summary>
        private void SetItemContentInThreadPool()
        {
            //独立线程初始化
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object objState)
           {

               Deployment.Current.Dispatcher.BeginInvoke(() =>
               {
                   MorePage morePage = new MorePage(this);
                   MoreItem.Content = morePage;
                   if (ThemeSettings.IsDay() == "Day")
                   {
                       ChangeMorePageTheme();
                   }
                   else
                   {
                       ChangeMorePageTheme(false);
                   }
                   PanoramaItem pi = StartItem;
                   if (m_categoryContainer != null)
                   {
                       pi.Content = null;
                       m_categoryContainer = null;
                   }
                   m_categoryContainer = new ImageListControl(this);
                   pi.Content = m_categoryContainer;
                   foreach (var item in ImageListControl.m_items)
                   {
                       // Every item's Tag must parse as an int, or int.Parse throws.
                       int id = int.Parse(item.Tag.ToString());
                       BitmapImage image = IsolatedStorageExtention.Instance().ReadImage(id);
                       if (image != null)
                       {
                           item.Source = image;
                           item.IsFrozen = false;
                       }
                   }
                   // A white theme foreground means night mode, which selects the night panorama
                   // background and white StartItem text.
                   if (ThemeSettings.GetForegroundColor() == Colors.White)
                   {
                       this.panorama.Background = new ImageBrush
                        {
                            ImageSource = new BitmapImage(new Uri("/Images/Theme/back_night.png", UriKind.Relative))
                        };
                       pi.Foreground = new SolidColorBrush(Colors.White);
                   }
                   else
                   {
                       this.panorama.Background = new ImageBrush
                       {
                           ImageSource = new BitmapImage(new Uri("/Images/Theme/back_day.png", UriKind.Relative))
                       };
                       pi.Foreground = new SolidColorBrush(Colors.Black);
                   }
               });
           }), null);
        }


        /// <summary>
        /// Rebuilds the recommend, newest and hot pages from the current lists. It returns early
        /// once m_bLoadData is set, so ShowData must call it before setting that flag.
        /// </summary>
        private void SetParanomaItemContent()
        {
            HotPage hotpage = null;
            NewPage newpage = null;
            RecommendPage recommendpage = null;
            if (m_bLoadData)
                return;
            if (IsCalled)
            {
                SetItemContentInThreadPool();
                IsCalled = false;
            }
            //--------------------------RecommendItem------------------------------
            PanoramaItem panoramaItem = RecommendItem;
            if (recommendpage != null)
            {
                panoramaItem.Content = null;
                recommendpage = null;
            }
            if (Subjects != null) //recommendSubject
            {
                recommendpage = new RecommendPage(this, Subjects, recommendApp, recommendGame);
            }
            else
            {
                // Fallback subject list: the first four recommendSubject entries go into both the
                // app and game lists, so at least four are needed.
                Subjects = new SubjectList();
                ObservableCollection<Subject> apSubject = new ObservableCollection<Subject>();
                ObservableCollection<Subject> gaSubject = new ObservableCollection<Subject>();
                for (int i = 0; i < 4; i++)
                {
                    apSubject.Add(recommendSubject[i]);
                    gaSubject.Add(recommendSubject[i]);
                }
                Subjects.app = apSubject;
                Subjects.game = gaSubject;
                recommendpage = new RecommendPage(this, Subjects, recommendApp, recommendGame);
            }
            panoramaItem.Content = recommendpage;

            //------------------NewestItem-------------------
            panoramaItem = NewestItem;
            if (newpage != null)
            {
                panoramaItem.Content = null;
                newpage = null;
            }
            newpage = new NewPage(this, newApp, newGame);
            panoramaItem.Content = newpage;
            // Without a network, this pass also builds the evaluation list from whatever
            // EvaluationInfos holds.
            if (!IsNetworkAvailable)
            {
                if (EvaluationInfos != null)
                {
                    LoadEvaluateInfos(EvaluationInfos);
                }
            }

            //------------------HotItem-------------------
            if (hotpage != null)
            {
                HotItem.Content = null;
                hotpage = null;
            }
            hotpage = new HotPage(this, hotApp, hotGame);
            HotItem.Content = hotpage;
            //---------------------------------------动态设置代码------------------
            IsInDayMode = ThemeSettings.GetTheme(panorama, phone);
            // On the first pass the evaluation list is made visible when there is a network.
            // Otherwise the main data is marked complete so a later LoadEvaluateInfos shows its
            // list at once.
            if (isFirstTo)
            {
                if (IsNetworkAvailable)
                {
                    if (EvaluationItem.Content is ListBox)
                        (EvaluationItem.Content as ListBox).Visibility = Visibility.Visible;
                }
                else
                    MainDataLoadingComplete = true;
                isFirstTo = false;
            }


        }
        //设置Panorama每个Item项的标题颜色
        private void SetPanoramaTitleColor(bool isDay, bool isInit = false)
        {
            //初始化时颜色的状态
            if (isInit)
            {
                // At start-up RecommendItem is treated as the current item and items from index 1
                // on get the side brush. This assumes RecommendItem is first in the panorama.
                if (isDay)
                {
                    appname.Foreground = RecommendItem.Foreground = ColorDef.CurBrushInDay;
                    for (int j = 1; j < panorama.Items.Count; j++)
                    {
                        (panorama.Items[j] as PanoramaItem).Foreground = ColorDef.RightBrushInDay;
                    }
                }
                else
                {
                    appname.Foreground = RecommendItem.Foreground = ColorDef.CurBrushInNight;
                    for (int j = 1; j < panorama.Items.Count; j++)
                    {
                        (panorama.Items[j] as PanoramaItem).Foreground = ColorDef.RightBrushInNight;
                    }
                }
            }
            else
            {
                // On a theme change the item reported by HomePanoramaBehavior gets the current
                // brush and every other item the side brush. CurrentPanoramaItem must be set by
                // then.
                if (isDay)
                {
                    //首先修改标题颜色
                    appname.Foreground = ColorDef.CurBrushInDay;
                    HomePanoramaBehavior.CurrentPanoramaItem.Foreground = ColorDef.CurBrushInDay;
                    for (int j = 0; j < panorama.Items.Count; j++)
                    {
                        if (panorama.Items[j] != HomePanoramaBehavior.CurrentPanoramaItem)
                        {
                            (panorama.Items[j] as PanoramaItem).Foreground = ColorDef.RightBrushInDay;
                        }
                    }
                }
                else
                {
                    appname.Foreground = ColorDef.CurBrushInNight;
                    HomePanoramaBehavior.CurrentPanoramaItem.Foreground = ColorDef.CurBrushInNight;
                    for (int j = 0; j < panorama.Items.Count; j++)
                    {
                        if (panorama.Items[j] != HomePanoramaBehavior.CurrentPanoramaItem)
                        {
                            (panorama.Items[j] as PanoramaItem).Foreground = ColorDef.RightBrushInNight;
                        }
                    }
                }

            }


        }
        #endregion

        #region 数据显示管理
        //展示数据， 更新界面
        private void DataRequesting()
        {
            // Opens the loading popup and blocks input on the page, the layout root and the
            // panorama until DataRequestComplete or DataRequestError undoes it.
            loadingPopup.IsOpen = true;
            progressBar.Opacity = 1.0;
            this.IsEnabled = false;
            this.IsHitTestVisible = false;
            LayoutRoot.IsHitTestVisible = false;
            panorama.IsEnabled = false;
        }

        private void DataRequestComplete()
        {
            loadingPopup.IsOpen = false;
            progressBar.Opacity = 0.0;
            this.IsEnabled = true;
            this.IsHitTestVisible = true;
            LayoutRoot.IsHitTestVisible = true;
            panorama.IsEnabled = true;
        }
        /// <summary>
        /// Re-enables input and shows the error grid with an image and link text. The checks run in
        /// order and later ones override earlier ones. With roaming off and WiFi on, the cellular
        /// text is shown. With WiFi off, the WiFi text is shown. With both off, the general network
        /// text is shown. HyperlinkButton_Tap matches these texts.
        /// </summary>
        private void DataRequestError()
        {
            ThemeSettings.GetTheme(panorama, this);
            loadingPopup.IsOpen = false;
            progressBar.Opacity = 0.0;
            this.IsEnabled = true;
            this.IsHitTestVisible = true;
            this.LayoutRoot.IsHitTestVisible = true;
            panorama.IsEnabled = true;
            setNet.Foreground = ColorDef.OpenFontColor;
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
            errorGrid.Visibility = Visibility.Visible;
        }


        #endregion

        #region 界面加载处理

        #region Initialize
        /// <summary>
        /// The Config subscriptions are on a shared instance, so they stay attached after
        /// phone_Unloaded runs. IconStore receives this page's dispatcher.
        /// </summary>
        private void Initialize()
        {
            Loaded += new RoutedEventHandler(MainPage_Loaded);
            LayoutUpdated += new EventHandler(MainPage_LayoutUpdated);
            panorama.SelectionChanged += new EventHandler<SelectionChangedEventArgs>(panorama_SelectionChanged);
            Config.Instance().OnShowAllChanged += new EventHandler(MainPage_OnShowAllChanged);
            Config.Instance().OnShowAppChanged += new EventHandler(MainPage_OnShowAppChanged);
            IconStore.GetInstance().SetDispatcher(Dispatcher);
        }
        #endregion

        #region NavigatedTo
        /// <summary>
        /// The flag is consumed by the next MainPage_LayoutUpdated call.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            onNavigatedToCalled = true;
        }

        #endregion

        #region 界面更新
        /// <summary>
        /// Clears the navigation flag and returns, and has no other effect.
        /// </summary>
        private void MainPage_LayoutUpdated(object sender, EventArgs e)
        {
            //如果是NavigateToCalled引起的LayouUpdated则返回
            if (onNavigatedToCalled)
            {
                onNavigatedToCalled = false;
            }
            return;

        }

        int count = 0;
        bool isDisplayRemind = false;
        /// <summary>
        /// Unhooks itself on the fourth layout pass. Calls one to three see count 0, 1 and 2; the
        /// fourth sees 3, sets isDisplayRemind and detaches.
        /// </summary>
        private void RecommendItem_LayoutUpdated(object sender, EventArgs e)
        {
            if (count >= 3 && !isDisplayRemind)
            {
                isDisplayRemind = true;
                this.RecommendItem.LayoutUpdated -= RecommendItem_LayoutUpdated;
            }
            count++;
        }
        #endregion

        #region panel加载
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Page加载
        /// <summary>
        /// 加载首页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Caches the current all/free setting and makes the application bar visible whenever
            // the page loads.
            isShowAll = Config.Instance().ShowAll;
            if (ApplicationBar != null)
            {
                ApplicationBar.IsVisible = true;
            }


        }
        #endregion

        /// <summary>
        /// Loaded from settings in the constructor. False means the guide shows on this launch and
        /// loadingPopup_Opened starts the data request. True means StartItem_Loaded starts it.
        /// </summary>
        private bool isDisplayGuide = false;
        /// <summary>
        /// Set by LoadEvaluateInfos after its first build, and blocks any later rebuild.
        /// </summary>
        private bool isloadCompleted = false;
        #region StartItem加载
        /// <summary>
        /// Starts the first data request on launches where the guide has been seen before. The
        /// popup is opened on the UI thread while RequestData runs on the worker thread. The
        /// handler always unhooks itself, so it runs once per page instance.
        /// </summary>
        private void StartItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (isDisplayGuide)
            {
                startUpdated = true;
                if (startUpdated)
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += delegate(object s1, DoWorkEventArgs e1)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                loadingPopup.IsOpen = true;
                            });
                            RequestData();
                        };
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object s2, RunWorkerCompletedEventArgs e2)
                        {

                        });
                    bw.RunWorkerAsync();
                }
            }
            StartItem.Loaded -= StartItem_Loaded;
        }
        #endregion

        private void phone_LayoutUpdated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// ThreadState of the comment-count thread, sampled straight after Start in
        /// loadingPopup_Closed.
        /// </summary>
        private System.Threading.ThreadState state;
        private Thread thread;
        /// <summary>
        /// While isSwitch is set, every panorama layout pass hides the system tray, which also
        /// hides the progress bar Switch_Click showed.
        /// </summary>
        private void panorama_LayoutUpdated(object sender, EventArgs e)
        {
            if (isSwitch)
            {
                SystemTray.SetIsVisible(this, false);
            }
        }


        /// <summary>
        /// Runs on its own thread but immediately posts to the dispatcher. It shows an
        /// indeterminate tray progress bar and sends one comment-count request per evaluation
        /// model. OnRequestCompleted hides the bar once every reply has been counted.
        /// </summary>
        private void LoadingCommentNums()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var indicator = new ProgressIndicator
                {
                    IsIndeterminate = true,
                    IsVisible = true
                };
                SystemTray.SetOpacity(this, 0);
                SystemTray.SetProgressIndicator(this, indicator);
                SystemTray.SetIsVisible(this, true);
                if (EvaluateCollection != null)
                {
                    foreach (AppMarket.Model.EvaluationModel model in EvaluateCollection)
                    {
                        Helper.CommitRequest<MsgResponse>(requestComments + model.EvaluateID, this);
                    }
                }
            });
        }

        /// <summary>
        /// Closes the remind popup when EvaluationItem or StartItem is selected. StartItem also
        /// plays the toast until one has been recorded. The handler removes itself through a new
        /// delegate over the same method, which matches the attached one. EvaluationItem removes it
        /// when a toast was already played, and StartItem removes it once iscompleted is set.
        /// </summary>
        private void panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                for (int i = 0; i < e.AddedItems.Count; i++)
                {
                    PanoramaItem item = (PanoramaItem)e.AddedItems[i];
                    if (item.Name == "EvaluationItem" && !iscompleted)
                    {
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += delegate(object s1, DoWorkEventArgs e1)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (remindPopup != null && remindPopup.IsOpen)
                                {
                                    remindPopup.IsOpen = false;
                                    // iscompleted is set only when the popup was actually open at
                                    // that moment.
                                    this.iscompleted = true;
                                }
                                if (isPlayedToast)
                                {
                                    (sender as Panorama).SelectionChanged -= new EventHandler<SelectionChangedEventArgs>(panorama_SelectionChanged);
                                }
                            });

                        };
                        bw.RunWorkerAsync();
                    }
                    if (item.Name == "StartItem")
                    {
                        //思路：在启动海报界面选择栏目时关闭提示框
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (remindPopup != null && remindPopup.IsOpen)
                            {
                                remindPopup.IsOpen = false;
                            }

                        });
                        if (!isPlayedToast)
                        {
                            PlayToast();
                        }
                        if (this.iscompleted)
                        {
                            (sender as Panorama).SelectionChanged -= new EventHandler<SelectionChangedEventArgs>(panorama_SelectionChanged);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Hands the newest-release entry to NewestAppPageView, and tells SubjectPage it was opened
        /// from here.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            NewestAppPageView view = e.Content as NewestAppPageView;
            if (view != null)
            {
                view.shoufadata = this.newestShouFa;
            }
            SubjectPage spage = e.Content as SubjectPage;
            if (spage != null)
            {
                spage.isFromMainPage = true;
            }
        }

        #region 退出事件处理
        /// <summary>
        /// Only after a completed load does it drop the data lists and the category control and
        /// detach MainPage_LayoutUpdated.
        /// </summary>
        private void phone_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_bLoadData)
            {
                recommendSubject = null;
                EvaluationInfos = null;
                newApp = null;
                newGame = null;
                freeResource = null;
                hotApp = null;
                hotGame = null;
                recommendApp = null;
                recommendGame = null;
                m_resourceListAll = null;
                m_resourceListFree = null;
                data = null;
                m_categoryContainer = null;
                this.LayoutUpdated -= MainPage_LayoutUpdated;
            }

        }
        #endregion

        #region 搜索和设置
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            NavigateSearchPage();
        }
        #endregion

        /// <summary>
        /// Navigation errors are swallowed, so a failed navigation leaves the page unchanged.
        /// </summary>
        private void NavigateSearchPage()
        {
            try
            {
                NavigationService.Navigate(new Uri("/Views/SearchPage.xaml", UriKind.Relative));
            }
            catch (Exception e)
            {

            }
        }

        #region 接口函数实现

        #region 下载文件数据回调
        /// <summary>
        /// Each case reads the downloaded temp file into its type. A null result is routed to
        /// OnDownloadFailed, which falls back to the cache. On success the cache is renamed to the
        /// name without "_tmp", the same name OnDownloadFailed reads back.
        /// </summary>
        public void OnDownloadComplete(string strURL, string strFileName)
        {
            //防止軟件切換過快造成的Bug
            if (callcompleted)
            {
                callcompleted = false;
            }

            switch (strFileName)
            {
                case "resource.json_tmp":
                case "resource_free.json_tmp":
                    data = IsolatedStorageExtention.Instance().GetDataFromIso<Data>(strFileName);

                    if (data == null)
                    {
                        OnDownloadFailed(strURL, strFileName);
                        return;
                    }
                    // The resource list is shown only while nothing has been loaded yet. If it
                    // arrives before the newest-release file, ShowData runs with newestShouFa
                    // still null and RefreshNewest inserts nothing.
                    if (!m_bLoadData)
                        LoadData(strURL, data);
                    var cacheType = string.Empty;
                    if (strURL.Substring(0, "http://appserver.example/myapp/config/resource.xml".Count()) == "http://appserver.example/myapp/config/resource.xml")
                    {
                        cacheType = "resource.json";
                    }
                    else
                    {
                        cacheType = "resource_free.json";
                    }
                    IsolatedStorageExtention.Instance().CreateNewCache(cacheType);
                    break;
                case "newestshoufa.json_tmp":
                    this.newestShouFa = IsolatedStorageExtention.Instance().GetDataFromIso<ShouFaItemData>(strFileName);
                    if (this.newestShouFa == null)
                    {
                        OnDownloadFailed(strURL, strFileName);
                        return;
                    }
                    IsolatedStorageExtention.Instance().CreateNewCache("newestshoufa.json");
                    break;
                case "evaluateInfos.json_tmp":
                    EvaluationInfos = IsolatedStorageExtention.Instance().GetDataFromIso<ObservableCollection<EvaluationItem>>(strFileName);
                    if (EvaluationInfos == null)
                    {
                        // Only strFileName decides which cache is read back, so the fixed URL here
                        // does not change the fallback.
                        OnDownloadFailed(@"http://appserver.example/myapp/config-evaluation/evaluationinfo.xml", strFileName);
                        return;
                    }
                    // LoadEvaluateInfos posts its own work to the dispatcher, so the list is built
                    // two dispatcher turns after this callback.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        LoadEvaluateInfos(this.EvaluationInfos);
                    });

                    IsolatedStorageExtention.Instance().CreateNewCache("evaluateInfos.json");
                    break;
                default:
                    break;
            }
        }

        public void OnDownloadFailed(string strURL, string strFileName)
        {
            // Strips the temp suffix to get the cache name. For example, "resource_free.json_tmp"
            // becomes "resource_free.json", which is read into data.
            var cacheType = strFileName.Replace("_tmp", "");
            switch (cacheType)
            {
                case "resource.json":
                    this.data = IsolatedStorageExtention.Instance().GetDataFromIso<Data>("resource.json");
                    break;
                case "resource_free.json":
                    this.data = IsolatedStorageExtention.Instance().GetDataFromIso<Data>("resource_free.json");
                    break;
                case "newestshoufa.json":
                    this.newestShouFa = IsolatedStorageExtention.Instance().GetDataFromIso<ShouFaItemData>("newestshoufa.json");
                    break;
                case "evaluateInfos.json":
                    this.EvaluationInfos = IsolatedStorageExtention.Instance().GetDataFromIso<ObservableCollection<EvaluationItem>>("evaluateInfos.json");
                    break;
                default:
                    break;
            }
            // This runs on the UI thread after each failure. The resource list is shown only once
            // both it and the newest-release item are known, because RefreshNewest inserts that
            // item into the recommend lists.
            this.Dispatcher.BeginInvoke(() =>
                {
                    if (this.newestShouFa != null && this.data != null)
                    {
                        LoadData(strURL, this.data);
                    }
                    if (EvaluationInfos != null)
                    {
                        LoadEvaluateInfos(this.EvaluationInfos);
                    }
                    // The error view appears only when all three sources are null and nothing has
                    // been shown yet. Setting m_bLoadData afterwards stops later downloads from
                    // reaching LoadData until RequestData clears it again.
                    if (this.newestShouFa == null && this.EvaluationInfos == null && this.data == null && !m_bLoadData)
                    {
                        this.DataRequestError();
                        this.m_bLoadData = true;
                    }

                });
        }
        #endregion

        #region 提示框处理
        //关闭提示框
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Completed is attached after Begin and runs at the end of the close animation. It
            // closes the popup and stores "IsRemind", so ControlSwitchRemind keeps the popup
            // closed on later loads.
            Storyboard sb = remindPopup.Resources["RemindCloseSB"] as Storyboard;
            sb.Begin();
            sb.Completed += (object s1, EventArgs e1) =>
                {
                    remindPopup.IsOpen = false;
                    IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet<bool>("IsRemind", true);
                };
        }
        /// <summary>
        ///  弹出框点击事件用来跳转到Setting界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The link text set by DataRequestError decides the target. WiFi and cellular open the
            // system connection settings, and the general text opens the CheckNetwork page.
            HyperlinkButton link = sender as HyperlinkButton;
            if (link.Content.ToString().Contains("点击查看WiFi网络"))
            {
                PhoneHelper.GoToConnectionSetting(Microsoft.Phone.Tasks.ConnectionSettingsType.WiFi);
            }
            else if (link.Content.ToString().Contains("点击查看手机网络"))
            {
                PhoneHelper.GoToConnectionSetting(Microsoft.Phone.Tasks.ConnectionSettingsType.Cellular);

            }
            else if (link.Content.ToString().Contains("点击查看网络"))
            {
                NavigationService.Navigate(new Uri("/Views/CheckNetwork.xaml", UriKind.Relative));
            }

        }

        bool isdisplayed = false;
        /// <summary>
        /// Opens the remind popup at most once per page instance, and only while "IsRemind" has not
        /// been stored. Otherwise the popup is kept closed.
        /// </summary>
        private void ControlSwitchRemind()
        {
            if (isdisplayed)
            {
                return;
            }
            bool isRemind = false;
            IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<bool>("IsRemind", out isRemind);
            if (!isRemind && !remindPopup.IsOpen)
            {
                remindPopup.IsOpen = true;
                this.isdisplayed = true;
            }
            else
            {
                remindPopup.IsOpen = false;
            }

        }
        #endregion

        #region 请求服务器回调
        //起效请求回调处理
        public void OnRequestError(string strURL, Exception e)
        {
            // A failed comment-count request changes nothing on the page and is not added to
            // completecount.
            Dispatcher.BeginInvoke(() =>
                {

                });
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            MsgResponse response = (MsgResponse)obj;
            if (response != null)
            {
                // The ID is the last piece after splitting on '?' and '='. For example,
                // "...php?appid=42" splits into "...php", "appid" and "42", giving "42".
                string[] strarray = strURL.Split(new char[] { '?', '=' });
                string id = strarray[strarray.Length - 1];
                Dispatcher.BeginInvoke(() =>
                {
                    ObservableCollection<EvaluationModel> modelcollect = EvaluateCollection;
                    if (modelcollect != null && !string.IsNullOrEmpty(id))
                    {
                        // Every reply ID must match a model in the current collection, or First
                        // throws. The raw count replaces the "99+" form LoadEvaluateInfos set.
                        modelcollect.First<EvaluationModel>(s => { if (s.EvaluateID == id) { return true; } return false; }).CommentNumbers = response.maxcount.ToString();
                        completecount++;
                        if (this.evaluatecount == completecount)
                        {
                            SystemTray.SetIsVisible(this, false);
                        }
                    }
                });
            }
        }
        #endregion

        #endregion

        bool IsExitRemind = false;
        /// <summary>
        /// When the "IsExitRemind" setting is true, back navigation is cancelled until the user
        /// confirms with OK. Any exception is swallowed and leaves the back action unchanged.
        /// </summary>
        private void phone_BackKeyPress(object sender, CancelEventArgs e)
        {
            try
            {
                IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet<bool>("IsExitRemind", out IsExitRemind);
                if (IsExitRemind)
                {
                    e.Cancel = true;
                    MessageBoxResult result = MessageBox.Show("是否确认退出示例应用?", "示例应用", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        e.Cancel = false;
                    }
                }
            }
            catch (Exception ee)
            {


            }

        }

        #region 离开首页的时候开启页面滑动和设置状态栏字体颜色
        /// <summary>
        /// Runs after every close of the loading popup. It builds the application bar and picks the
        /// remind image: the game image while apps are shown, otherwise the app image. It then
        /// opens the remind popup if needed and starts the comment-count thread. The popup's first
        /// visual child must be an Image.
        /// </summary>
        private void loadingPopup_Closed(object sender, EventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                CreateAppBar();
                //设置新好推荐界面图片
                Image imgControl = VisualTreeHelper.GetChild(remindPopup.Child, 0) as Image;
                if (Config.Instance().ShowApp)
                {
                    imgControl.Source = new BitmapImage { UriSource = new Uri("../Images/GameSwitchRemind.png", UriKind.Relative) };
                }
                else
                {
                    imgControl.Source = new BitmapImage { UriSource = new Uri("../Images/AppSwitchRemind.png", UriKind.Relative) };
                }
                ControlSwitchRemind();
                panorama.IsEnabled = true;
                thread = new Thread(new ThreadStart(
                    LoadingCommentNums
                    ));
                thread.Start();
                state = thread.ThreadState;

            });
        }

        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            // A flick angle between 135 and 225 moves the guide canvas 480 to the left, stopping
            // at three positions: 0, -480 and -960. A further left flick at -960 slides another
            // 480 in 50 ms and then opens loadingPopup, which starts the first data request.
            if (e.Angle > 135 && e.Angle < 225)
            {
                if (CanvasTrans.X != -960)
                {
                    Storyboard sb1 = new Storyboard();
                    double from = CanvasTrans.X;
                    double to = CanvasTrans.X - 480;
                    var circleEase = new CircleEase() { EasingMode = EasingMode.EaseOut };
                    DoubleAnimation db1 = StoryBoardManager.CreateDoubleAnimation(from, to, circleEase, CanvasTrans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(200));
                    sb1.Children.Add(db1);
                    sb1.Begin();
                    sb1.Completed += (object s1, EventArgs e1) =>
                        {
                        };
                }
                else if (CanvasTrans.X <= -960)
                {
                    Storyboard sb1 = new Storyboard();
                    double from = CanvasTrans.X;
                    double to = CanvasTrans.X - 480;
                    var circleEase = new CircleEase() { EasingMode = EasingMode.EaseOut };
                    DoubleAnimation db1 = StoryBoardManager.CreateDoubleAnimation(from, to, circleEase, CanvasTrans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(50));
                    sb1.Children.Add(db1);
                    sb1.Begin();
                    sb1.Completed += (object s1, EventArgs e1) =>
                        {
                            loadingPopup.IsOpen = true;
                        };
                }
            }
            else if (e.Angle > 315 || e.Angle < 45)
            {
                if (CanvasTrans.X != 0)
                {
                    Storyboard sb1 = new Storyboard();
                    double from = CanvasTrans.X;
                    double to = CanvasTrans.X + 480;
                    var circleEase = new CircleEase() { EasingMode = EasingMode.EaseOut };
                    DoubleAnimation db1 = StoryBoardManager.CreateDoubleAnimation(from, to, circleEase, CanvasTrans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(200));
                    sb1.Children.Add(db1);
                    sb1.Begin();
                    sb1.Completed += (object s1, EventArgs e1) =>
                    {
                    };
                }
            }
        }
        #endregion

        /// <summary>
        /// The guide is recorded as shown as soon as it opens, so it is not offered again on a
        /// later launch even if it is left early.
        /// </summary>
        private void startPopup_Opened(object sender, EventArgs e)
        {
            IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet<bool>("IsDisplayGuide", true);
        }

        /// <summary>
        /// When no first-run guide is shown, the data request starts as soon as the loading popup
        /// opens. Unhooking StartItem_Loaded and this handler stops a second request from there
        /// (ShowData opens the popup again).
        /// </summary>
        private void loadingPopup_Opened(object sender, EventArgs e)
        {
            if (!isDisplayGuide)
            {
                startUpdated = true;
                if (startUpdated)
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += delegate(object s1, DoWorkEventArgs e1)
                    {
                        // RequestData runs on the worker thread, and the download callbacks reach
                        // the UI thread through the dispatcher.
                        RequestData();
                    };
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object s2, RunWorkerCompletedEventArgs e2)
                    {

                    });
                    bw.RunWorkerAsync();
                }
                StartItem.Loaded -= StartItem_Loaded;
                loadingPopup.Opened -= loadingPopup_Opened;
            }
        }

        /// <summary>
        /// Closes and drops the guide, then opens loadingPopup. Because isDisplayGuide is still
        /// false in memory, loadingPopup_Opened starts the data request.
        /// </summary>
        private void GoToMainPage(object sender, RoutedEventArgs e)
        {
            startPopup.IsOpen = false;
            startPopup.Visibility = System.Windows.Visibility.Collapsed;
            startPopup = null;
            loadingPopup.IsOpen = true;
        }

        /// <summary>
        /// Title TextBlock of the last tapped evaluation button, stored together with exitPoint by
        /// Button_Click.
        /// </summary>
        public static TextBlock exitEvaluateTB = null;
    }
}
