/*
 * Shows one evaluation article on a phone page. It builds the text and images from navigation
 * query values, and the app details from a ResourceInfo kept in PhoneApplicationService state. If
 * no network is available it shows an error panel with a link to connection settings instead. A
 * left flick slides the canvas over to a comments panel, which is created the first time it is
 * reached. The comments control reports its count back through GetMsgNumbers. When the user
 * navigates back, that count is written into the matching item of MainPage's evaluation list.
 * Adding a comment goes to UserCommentPage when logged in, otherwise to the login page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;
using Microsoft.Phone.Shell;
using AppMarket.Views.UserControls;
using AppMarket.Model;
using AppMarket.Helpers;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Microsoft.Phone.Tasks;

namespace AppMarket.Views
{
    public partial class EvaluateView : PhoneApplicationPage, IPageByValue
    {
        /// <summary>
        /// Raw description text from the "Des" query value, with image file names enclosed in
        /// square brackets.
        /// </summary>
        private string Des = string.Empty;
        private string EvaluateID = string.Empty;
        public ResourceViewItemData AppInfo;
        private ResourceInfo ResourceInfo = null;
        private bool isFirst = true;
        /// <summary>
        /// Comment count: first the query value, then replaced by whatever the comments control
        /// reports; it is pushed back to MainPage when the user navigates back.
        /// </summary>
        private int commentNumbers = 0;
        /// <summary>
        /// Used to find the matching list item in MainPage and in the comment-count caption.
        /// </summary>
        private string evaluateName = string.Empty;
        /// <summary>
        /// Counts successful creations of the comments panel, so it is built only once, when the
        /// value is 0.
        /// </summary>
        private int index = 0;
        private UserControls.AppDetailComment m_comment = null;

        /// <summary>
        /// Set once the content has been appended, so a later Loaded event does not append the same
        /// content again.
        /// </summary>
        private bool loadCompleted = false;

        public EvaluateView()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(EvaluateView_Loaded);

            // Network state and day/night mode are read once, at construction, and decide which
            // branch of the page setup runs.
            App.IsNetEnable = PhoneHelper.IsNetworkAvailable();
            if ("Day" == ThemeSettings.IsDay()) { App.Mode = Mode.DAY; }
            else { App.Mode = Mode.NIGHT; }

            if (App.IsNetEnable)
            {
                // Unloaded is hooked only on the online path.
                Unloaded += new RoutedEventHandler(EvaluateView_Unloaded);

                RootCanvas.Background = ThemeSettings.GetTheme();
                EvaluateContent.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
                // The add icon's tag follows the theme: black foreground text gets the day image,
                // any other colour gets the night image.
                if ((this.phone.Foreground as SolidColorBrush).Color == Colors.Black)
                {
                    EvaluateContent.user.Tag = "/Images/Day/add.png";
                }
                else
                {
                    EvaluateContent.user.Tag = "/Images/Night/add.png";
                }

                // An indeterminate progress bar in a transparent system tray stays until
                // ElementAction hides the tray after an image loads.
                ProgressIndicator pi = new ProgressIndicator();
                pi.IsIndeterminate = true;
                pi.IsVisible = true;
                SystemTray.SetOpacity(this, 0);
                SystemTray.SetProgressIndicator(this, pi);
                SystemTray.SetIsVisible(this, true);

            }

            else
            {
                // The offline path only applies the theme background, because NoNetUIDisplay later
                // hides the content canvas.
                ThemeSettings.GetTheme(LayoutRoot, phone);
            }

            changedTheme();
            EvaluateHeader.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
        }

        /// <summary>
        /// Applies the day or night colours from ColorDef to the app bar, title, comment-count
        /// caption and user name.
        /// </summary>
        private void changedTheme()
        {
            if (App.Mode == Mode.DAY)
            {
                ApplicationBar.BackgroundColor = ColorDef.AppBarBackColorInDay;
                ApplicationBar.ForegroundColor = ColorDef.AppBarForeColorInDay;
                ApplicationTitle.Foreground = ColorDef.HeaderNameColorInDay;

                CommentNumsTB.Foreground = ColorDef.CommentNumsColorInDay;
                username.Foreground = ColorDef.CommentContentColorInDay;
            }
            else
            {
                ApplicationBar.BackgroundColor = ColorDef.AppBarBackColorInNight;
                ApplicationBar.ForegroundColor = ColorDef.AppBarForeColorInNight;
                ApplicationTitle.Foreground = ColorDef.HeaderNameColorInNight;

                CommentNumsTB.Foreground = ColorDef.CommentNumsColorInNight;
                username.Foreground = ColorDef.CommentContentColorInNight;
            }
        }

        /// <summary>
        /// Handler removal is posted to the UI dispatcher because a finalizer runs on the finalizer
        /// thread.
        /// </summary>
        ~EvaluateView()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.Unloaded -= new RoutedEventHandler(EvaluateView_Unloaded);
                this.Loaded -= new RoutedEventHandler(EvaluateView_Loaded);
            });
        }

        /// <summary>
        /// Copies the stored ResourceInfo into a new local ResourceViewItemData and appends it to
        /// the content. The public AppInfo field is not set here. If state holds no ResourceInfo,
        /// the method returns before loadCompleted is set.
        /// </summary>
        private void LoadEvaluateApps()
        {
            ResourceViewItemData AppInfo = new ResourceViewItemData(true);
            if (PhoneApplicationService.Current.State.ContainsKey("Resource"))
            {
                ResourceInfo = PhoneApplicationService.Current.State["Resource"] as ResourceInfo;
            }
            if (ResourceInfo == null) return;
            AppInfo.m_applicationName = ResourceInfo.name;
            AppInfo.m_uResourceID = ResourceInfo.id;
            AppInfo.m_strPublisher = ResourceInfo.publisher;
            AppInfo.m_strVersion = ResourceInfo.version;
            AppInfo.m_strFileSize = ResourceInfo.size;
            AppInfo.m_strPrice = ResourceInfo.price;
            AppInfo.System = ResourceInfo.system;
            AppInfo.m_nLanguage = ResourceInfo.language;
            AppInfo.m_strSubDesc = ResourceInfo.subdesc;
            // The free flag is remapped: 0 becomes 1, 2 becomes 0, and any other value becomes 2.
            if (ResourceInfo.free == 0)
            {
                AppInfo.m_nFree = 1;
            }
            else if (ResourceInfo.free == 2)
            {
                AppInfo.m_nFree = 0;
            }
            else
                AppInfo.m_nFree = 2;
            AppInfo.m_nLevel = ResourceInfo.level;
            AppInfo.m_strIcon = ResourceInfo.picurl;
            AppInfo.m_strAppID = ResourceInfo.appid;


            EvaluateContent.AppendAppInfos( AppInfo );

            ItemFlyInAndOutAnimations.TitleFlyIn(EvaluateHeader, 400, -250);

            // The Loaded handler is detached as well, so returning to this page does not rebuild
            // the content.
            loadCompleted = true;
            this.Loaded -= new RoutedEventHandler(EvaluateView_Loaded);

            EvaluateHeader.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Passed as the image-loaded callback: it hides the error grid and the system tray that
        /// holds the progress indicator.
        /// </summary>
        private void ElementAction()
        {
            errorGrid.Visibility = Visibility.Collapsed;
            SystemTray.SetIsVisible(this, false);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }
        /// <summary>
        /// Reads all query values every time, then builds the content only when online and not yet
        /// loaded; when offline it shows the error panel.
        /// </summary>
        void EvaluateView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.NavigationContext.QueryString.ContainsKey("EvaluateName"))
            {
                EvaluateHeader.Name = this.NavigationContext.QueryString["EvaluateName"];
                evaluateName = EvaluateHeader.Name;
            }

            if (this.NavigationContext.QueryString.ContainsKey("EvaluateId"))
            {
                EvaluateID = this.NavigationContext.QueryString["EvaluateId"];
            }

            if (this.NavigationContext.QueryString.ContainsKey("ReadNumbers"))
            {
                // The header shows the passed read count plus one, as on the other pages.
                EvaluateHeader.ViewNum = this.NavigationContext.QueryString["ReadNumbers"];
            }

            if (this.NavigationContext.QueryString.ContainsKey("CommentNumbers"))
            {
                // int.Parse throws a FormatException if the value is not a whole number.
                commentNumbers = int.Parse(this.NavigationContext.QueryString["CommentNumbers"]);
            }

            if (this.NavigationContext.QueryString.ContainsKey("Date"))
            {
                EvaluateHeader.Date = this.NavigationContext.QueryString["Date"];
            }


            if (this.NavigationContext.QueryString.ContainsKey("Des"))
            {
                Des = this.NavigationContext.QueryString["Des"];
            }

            // LoadEvaluateApps reads this state entry again itself.
            if (PhoneApplicationService.Current.State.ContainsKey("Resource"))
            {
                ResourceInfo = PhoneApplicationService.Current.State["Resource"] as ResourceInfo;
            }

            if (App.IsNetEnable)
            {
                if (!loadCompleted)
                {
                    RootCanvas.Visibility = Visibility.Visible;

                    // Splitting on both brackets turns "intro[a.jpg]more" into "intro", "a.jpg",
                    // "more". Pieces containing ".jpg" are loaded as images and the rest as text.
                    // Empty pieces, as around "[a.jpg]", are passed to AppendDes as empty strings.
                    char[] array = new char[] { '[', ']' };
                    String[] msg = Des.Split(array);
                    foreach (String message in msg)
                    {
                        if (message.Contains(".jpg"))
                        {
                            EvaluateContent.AppendImage("http://images.market.example/myapp/config-evaluation/" + message, ElementAction);
                        }
                        else
                        {
                            EvaluateContent.AppendDes(message);
                        }
                    }
                    LoadEvaluateApps();
                }
            }
            else
            {
                NoNetUIDisplay();
            }
        }


        /// <summary>
        /// On Back, the page releases the login panel, its handlers and its backgrounds, then
        /// passes the comment count to the MainPage it is returning to. On any forward navigation
        /// it puts ResourceInfo back into state so the page can rebuild when it is shown again.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            if (e.NavigationMode == NavigationMode.Back)
            {
                loginPanel1.Release();
                this.Loaded -= EvaluateView_Loaded;
                Unloaded -= EvaluateView_Unloaded;

                if (m_comment != null)
                {
                    m_comment = null;
                }

                if (RootCanvas.Background != null)
                {
                    RootCanvas.Background = null;
                }
                if (LayoutRoot.Background != null)
                {
                    LayoutRoot.Background = null;
                }
                RootCanvas.Children.Clear();

                // e.Content is null unless the page returned to is MainPage, and ByValueTo then
                // does nothing.
                var mainpage = e.Content as MainPage;



                ByValueTo(mainpage, commentNumbers);


            }
            else if (e.NavigationMode != NavigationMode.Back)
            {
                if (ResourceInfo != null)
                {
                    PhoneApplicationService.Current.State["Resource"] = ResourceInfo;
                }
            }

        }

        /// <summary>
        /// Goes from MainPage's EvaluationItem to its ListBox and ObservableCollection. It sets
        /// CommentNumbers, as text, on the first item whose EvaluateName matches. First throws
        /// InvalidOperationException if no item matches. If the page was opened without an
        /// EvaluateName, nothing is changed.
        /// </summary>
        public void ByValueTo(PhoneApplicationPage targetPage, object value)
        {

            if (targetPage != null)
            {
                MainPage mainPage = targetPage as MainPage;
                ListBox listBox = mainPage.EvaluationItem.Content as ListBox;
                ObservableCollection<EvaluationModel> comments = listBox.ItemsSource as ObservableCollection<EvaluationModel>;
                if (comments != null && !string.IsNullOrEmpty(evaluateName))
                {
                    comments.First(s => { if (s.EvaluateName == evaluateName) return true; else { return false; } }).CommentNumbers = value.ToString();
                }
            }

        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        void EvaluateView_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The checks run in order and later ones overwrite earlier ones. Cellular off with WiFi on
        /// gives the mobile image; WiFi off gives the WiFi image; both off gives the general
        /// no-network image. The label text chosen here is what HyperlinkButton_Tap matches on.
        /// </summary>
        private void NoNetUIDisplay()
        {
            App.IsWiFi = PhoneHelper.IsWiFiEnabled(out App.IsCellularDataRoamingEnabled);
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
            setNet.Foreground = ColorDef.OpenFontColor;
            errorGrid.Visibility = Visibility.Visible;

            RootCanvas.Visibility = Visibility.Collapsed;
            EvaluateHeader.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// App bar "add" item: it gives the login panel this page, then either opens the comment
        /// page or the login page.
        /// </summary>
        private void ApplicationBarMenuItem_Add(object sender, EventArgs e)
        {
            loginPanel1.SetDetailPage(this);
            ShowComment(true);
        }


        private void ShowUserInfo()
        {
            string name, password;
            if (LoginController.Instance.GetUserInfo(out name, out password))
            {
                username.Text = "欢迎您：" + name;
                username.Visibility = Visibility.Visible;
            }
            else
            {
                username.Text = "";
                username.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When logged in, it opens UserCommentPage with this evaluation's id as "aid", and any
        /// navigation exception is ignored. Otherwise it opens the login page. A false argument
        /// does nothing.
        /// </summary>
        public void ShowComment(bool bComment)
        {
            if (bComment)
            {
                if (LoginController.Instance.IsLogin())
                {
                    // 上传评论
                    try
                    {
                        string strCmt = "/UserCommentPage.xaml?aid=" + EvaluateID;
                        NavigationService.Navigate(new Uri(strCmt, UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }

                    return;
                }

                // 显示登陆面板
                ShowLoginPanel();
            }
        }

        /// <summary>
        /// Callback set on the comments control. It stores the reported count and shows a caption
        /// such as "共有"X"评论3条" for 3 comments, or hides the caption for 0. It always returns true.
        /// </summary>
        private bool GetMsgNumbers(int result)
        {
            commentNumbers = result;

            if (commentNumbers != 0)
            {
                CommentNumsTB.Text = "共有\"" + evaluateName + "\"评论" + commentNumbers + "条";

                CommentNumsTB.Visibility = Visibility.Visible;
            }
            else
            {
                CommentNumsTB.Visibility = Visibility.Collapsed;
            }

            return true;
        }

        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            // Angles between 135 and 225 degrees are a flick toward the left; it slides the canvas
            // 480 pixels left, but only when it is not already shifted left, X >= 0.
            if (e.Angle > 135 && e.Angle < 225)
            {
                if (CanvasTrans.X >= 0 && (CanvasTrans.X != -480))
                {
                    Storyboard storyboard = new Storyboard();
                    double from = CanvasTrans.X;
                    double to = CanvasTrans.X - 480;
                    CircleEase scEase = new CircleEase();
                    scEase.EasingMode = EasingMode.EaseOut;
                    // Eases X from its current value to 480 less over 500 ms.
                    DoubleAnimation scAniT = StoryBoardManager.CreateDoubleAnimation(from, to, scEase, CanvasTrans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(500));
                    storyboard.Children.Add(scAniT);
                    storyboard.Begin();

                    storyboard.Completed += new EventHandler(delegate(object s1, EventArgs e1)
                    {
                        // The comments panel is created only on the first arrival at -480. index
                        // rises only if the worker ends without error, so later flicks do not add
                        // a second panel.
                        if ((CanvasTrans.X == -480) && (index == 0))
                        {
                            BackgroundWorker bw = new BackgroundWorker();
                            // The worker only posts back to the UI thread, because the control
                            // must be created and added to sp there.
                            bw.DoWork += new DoWorkEventHandler(delegate(object s11, DoWorkEventArgs e11)
                            {
                                this.Dispatcher.BeginInvoke(new Action(delegate()
                                {
                                    ShowUserInfo();

                                    m_comment = new UserControls.AppDetailComment(EvaluateID);

                                    m_comment.Height = 800;
                                    m_comment.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
                                    m_comment.HorizontalAlignment = HorizontalAlignment.Left;
                                    m_comment.VerticalAlignment = VerticalAlignment.Top;
                                    m_comment.Margin = new Thickness(8, 0, 0, 0);
                                    // Wiring this callback lets the control update commentNumbers
                                    // and the count caption.
                                    m_comment.GetMsgNumbersFunc = this.GetMsgNumbers;

                                    this.sp.Children.Add(m_comment);
                                }));
                            });

                            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object s2, RunWorkerCompletedEventArgs e2)
                            {
                                if (e2.Error == null)
                                {
                                    index++;
                                }
                            });

                            bw.RunWorkerAsync();

                        }
                    });
                }
            }

            else if (e.Angle > 315 || e.Angle < 45)
            {
                // Angles above 315 or below 45 degrees are a flick toward the right; it slides 480
                // pixels back only while the canvas is shifted left.
                if (CanvasTrans.X < 0 && (CanvasTrans.X != 480))
                {
                    Storyboard storyboard = new Storyboard();
                    double from = CanvasTrans.X;
                    double to = CanvasTrans.X + 480;
                    CircleEase scEase = new CircleEase();
                    scEase.EasingMode = EasingMode.EaseOut;
                    DoubleAnimation scAniT = StoryBoardManager.CreateDoubleAnimation(from, to, scEase, CanvasTrans, TranslateTransform.XProperty, TimeSpan.FromMilliseconds(500));
                    storyboard.Children.Add(scAniT);
                    storyboard.Begin();

                    storyboard.Completed += new EventHandler(delegate(object s1, EventArgs e1)
                    {
                    });
                }
            }
        }

        /// <summary>
        /// Chooses the target from the label NoNetUIDisplay set: WiFi settings, cellular settings,
        /// or the CheckNetwork page for the general case. The three texts differ, so each label
        /// matches only its own branch.
        /// </summary>
        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton link = sender as HyperlinkButton;
            if (link.Content.ToString().Contains("点击查看WiFi网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.WiFi);
            }
            else if (link.Content.ToString().Contains("点击查看手机网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.Cellular);
            }
            else if (link.Content.ToString().Contains("点击查看网络"))
            {
                NavigationService.Navigate(new Uri("/Views/CheckNetwork.xaml", UriKind.Relative));
            }
        }


        public void ShowLoginPanel()
        {
            string strLogin = "/Views/LoginView.xaml";
            NavigationService.Navigate(new Uri(strLogin, UriKind.Relative));
        }

        /// <summary>
        /// Fades the login panel out over 500 ms while moving it up 40 pixels over 800 ms. When the
        /// storyboard ends, it refreshes the user name and, if the login succeeded, opens the
        /// comment page for this evaluation.
        /// </summary>
        public void HideLoginPanel()
        {
            loginPanel1.Visibility = Visibility.Collapsed;
            ShowUserInfo();

            TranslateTransform transform = new TranslateTransform();
            loginPanel1.RenderTransform = transform;
            Storyboard storyboard = new Storyboard();
            DoubleAnimation animation = StoryBoardManager.CreateDoubleAnimation(1, 0, new SineEase(), loginPanel1, UIElement.OpacityProperty, TimeSpan.FromMilliseconds(500));
            storyboard.Children.Add(animation);
            animation = StoryBoardManager.CreateDoubleAnimation(transform.Y, transform.Y - 40, new SineEase(), transform, TranslateTransform.YProperty, TimeSpan.FromMilliseconds(800));
            storyboard.Children.Add(animation);
            animation = null;
            storyboard.Begin();
            storyboard.Completed += new EventHandler(delegate(object sender, EventArgs args)
                {
                    ShowUserInfo();

                    if (LoginController.Instance.IsLogin())
                    {
                        try
                        {
                            string strCmt = "/UserCommentPage.xaml?aid=" + EvaluateID;
                            NavigationService.Navigate(new Uri(strCmt, UriKind.Relative));
                        }
                        catch (Exception)
                        {
                        }
                    }
                });
        }
    }
}
