/*
 * Sets up the phone application. The constructor builds one root frame whose background follows
 * the day/night theme. The first completed navigation makes that frame the root visual and starts
 * config, crash reporting, the update check, push and a background image-cleanup thread. Lifecycle
 * handlers keep shared static state in step: Launching records the start time and reads theme and
 * network, Activated rereads them, Deactivated saves the start time into page state, and Closing
 * reports the stay time and saves category images. Other code reads public statics such as Mode,
 * IsNetEnable, IsWiFi and AppBarManager.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using AppMarket.Helpers;
using AppMarket.Views.UserControls;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;

namespace AppMarket
{
    //应用模式
    public enum Mode
    {
        DAY,       //白天
        NIGHT,     //夜间
    };

    public partial class App : Application
    {
        // 运行模式
        public static Mode Mode = Mode.DAY;
        /// <summary>
        /// Copied from ActivatedEventArgs in Application_Activated; false means the process was
        /// recreated after tombstoning and its static fields started over from their initial
        /// values.
        /// </summary>
        public static bool IsApplicationInstancePreserved = true;
        /// <summary>
        /// Refreshed from PhoneHelper at launch and on every activation only, so it can lag behind
        /// the real network state while the app runs.
        /// </summary>
        public static bool IsNetEnable = false; // 判断网络是否联通
        /// <summary>
        /// 网络状况
        /// </summary>
        public static NetType NetType = NetType.NONET;
        /// <summary>
        /// Set by the same PhoneHelper call that fills IsCellularDataRoamingEnabled through its out
        /// parameter.
        /// </summary>
        public static bool IsWiFi = false;  //是否WiFi
        public static bool IsCellularDataRoamingEnabled = false;//是否允许漫游
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Ticks (100 ns units) taken when Launching ran; zero means unknown, which makes
        /// CalculateStayTime reload the value from page state.
        /// </summary>
        private static long m_lStartTicks = 0; // 程序数据
        /// <summary>
        /// Subtracted from the elapsed ticks in CalculateStayTime.
        /// </summary>
        private static long tombstoneTicks = 0;
        public static bool IsShowApp { get; set; }
        public static bool IsShowGame { get; set; }

        //是否能漫游访问
        public static bool isRoamingEnabled = false;
        //全局通知
        public static AppBarManager AppBarManager = null;
        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
			// Global handler for uncaught exceptions.
			UnhandledException += Application_UnhandledException;

			// The frame rate counter is turned on only while a debugger is attached.
			if (Debugger.IsAttached)
			{
				Current.Host.Settings.EnableFrameRateCounter = true;
			}

			InitializeComponent();
			InitializePhoneApplication();
		}

		/// <summary>
		/// Runs on a fresh start only; returns from dormancy or tombstoning go through
		/// Application_Activated instead. Any IsDay() result other than "Day" selects NIGHT.
		/// </summary>
		private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            StatReport.Instance().Initialize();

            m_lStartTicks = DateTime.Now.Ticks;

            ThemeSettings.AppThemeInit();
            IsNetEnable = PhoneHelper.IsNetworkAvailable();
            // IsWiFiEnabled returns the Wi-Fi state and writes the roaming flag into the static
            // field through its out parameter.
            IsWiFi = PhoneHelper.IsWiFiEnabled(out IsCellularDataRoamingEnabled);
            if (ThemeSettings.IsDay() == "Day")
                Mode = Mode.DAY;
            else
                Mode = Mode.NIGHT;
            //注册全局的控件
            AppBarManager = new AppBarManager(Application.Current.Resources["AppBar"] as ApplicationBar);
            // The app bar comes from the application resource "AppBar"; its style is applied here
            // at launch and not again on activation.
            if (AppBarManager != null)
            {
                AppBarManager.SetAppBarStyle();
            }   
        }

        /// <summary>
        /// Runs when the user returns to the app; network and theme may have changed while it was
        /// away, so both are read again.
        /// </summary>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            IsNetEnable = PhoneHelper.IsNetworkAvailable();
            IsWiFi = PhoneHelper.IsWiFiEnabled(out IsCellularDataRoamingEnabled);
            if (ThemeSettings.IsDay() == "Day")
                Mode = Mode.DAY;
            else
                Mode = Mode.NIGHT;
            // 判断是否是状态恢复
            if (e.IsApplicationInstancePreserved)
            {
                // True means statics survived dormancy; false means the app was tombstoned and
                // Launching did not run again, so m_lStartTicks is back to 0.
                IsApplicationInstancePreserved = true;
            }
            else
            {
                IsApplicationInstancePreserved = false;
            }
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Kept for CalculateStayTime: a tombstoned app comes back with the static start reset.
            PhoneApplicationService.Current.State["StartTicks"] = m_lStartTicks;
        }

        /// <summary>
        /// Returns the stay time in ticks as now minus tombstoneTicks minus the start. Example:
        /// with tombstoneTicks 0 and a start 90 seconds ago, the result is 900,000,000 ticks.
        /// </summary>
        private long CalculateStayTime()
        {
            if (m_lStartTicks == 0)
            {
                // Falls back to the "StartTicks" state that Deactivated saved when the static start
                // time was lost.
                long.TryParse(PhoneApplicationService.Current.State["StartTicks"].ToString(), out m_lStartTicks);
            }

            return (DateTime.Now.Ticks - tombstoneTicks) - m_lStartTicks;
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            long timeSpan = CalculateStayTime();
            // Divides ticks by 10,000,000 to get whole seconds, truncating; 900,000,000 ticks
            // becomes 90.
            StatReport.Instance().Stat("time", (int)(timeSpan/10000000));   
            StatReport.Instance().Uninitialize();

            // Images are saved after the statistics have been reported and uninitialised.
            SaveTileImage();
        }

        /// <summary>
        /// Writes each of the seven category images held in ImageListControl.RandomImageDic to
        /// isolated storage, keyed by the category's int value; categories with no entry are
        /// skipped, and an empty dictionary saves nothing.
        /// </summary>
        private void SaveTileImage()
        {
            if (ImageListControl.RandomImageDic.Count > 0)
            {
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.app))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.app];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.app);
                }
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.game))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.game];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.game);
                }
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.bibei))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.bibei];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.bibei);
                }
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.chinese))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.chinese];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.chinese);
                }
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.faves))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.faves];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.faves);
                }
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.subject))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.subject];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.subject);
                }
                if (ImageListControl.RandomImageDic.ContainsKey((int)ImageListControl.CategoryImage.shoufa))
                {
                    var source = ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.shoufa];
                    IsolatedStorageExtention.Instance().SaveImage(source, (int)ImageListControl.CategoryImage.shoufa);
                }
            }
        }

        // 发生导航错误之后运行的代码
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Breaks into the debugger only when one is attached; with no debugger this handler
            // does nothing.
            if (Debugger.IsAttached)
            {
                // 发生了导航错误；导航到调试器
                Debugger.Break();
            }
        }
        
        // 异常统计的处理,这个里面无法访问UI线程, 会引发异常
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // 出现异常的时候，保存下来，下次启动时统计到服务器
            CrashReport.Instance().SaveCrash(e.ExceptionObject.StackTrace);
        }
                
        // 只用于避免多次初始化
        private bool phoneApplicationInitialized = false;

        // 在此处不要添加其他初始化。
        private void InitializePhoneApplication()
        {
            //如果已完成初始化
            if (phoneApplicationInitialized)
                return;

            // Created once, because the phoneApplicationInitialized guard returns early on any
            // later call.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is not set here; CompleteInitializePhoneApplication sets it after the
            // first navigation, so the first page is ready before the frame is shown.
            RootFrame.Navigated += CompleteInitializePhoneApplication;


            //如果是白天，则加载白天的背景
            if (ThemeSettings.IsDay() == "Day")
            {
                //加载背景图片
                RootFrame.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("Images/Theme/day.png", UriKind.Relative)) };
            }
            else
            {
                // The background is picked once at startup from the theme; later Mode changes do
                // not swap it within this class.
                RootFrame.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("Images/Theme/night.png", UriKind.Relative)) };
            }

            // 处理导航失败
            RootFrame.NavigationFailed +=new NavigationFailedEventHandler(RootFrame_NavigationFailed);

            // 标记为已初始化
            phoneApplicationInitialized = true;
        }

        // 不再需要此事件处理程序
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置根视觉效果以允许应用程序呈现图像
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 移除此处理程序，因为它不再是必需的
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            //初始化用户信息
            Config.Instance().Init();

            // Crash reports, update check, push channel and image clearing wait until the first
            // page has navigated, so startup is not held up.
            CrashReport.Instance().ReportCrash();

            Update.Instance().Connect();

            // 推送通道
            Notification.Instance().Init();

            //清除图片
            Thread thr = new Thread(ClearImages);
            // Cleanup runs on its own thread so its sleeps and file deletes do not block the UI
            // thread.
            thr.Start();
        }

        /// <summary>
        /// Deletes everything under "image/" in isolated storage about once a week, tracked by the
        /// "clearimages" setting; with no stored value it clears on this run.
        /// </summary>
        private void ClearImages()
        {
            // Waits two seconds before touching storage, so the startup work started just before
            // gets going first.
            Thread.Sleep(2000);
            try
            {
                long prevday = 0;
                bool isClear = false;
                // Approximate day number: year*366 + month*31 + day. Example: month 3 day 28 adds
                // 121 and month 4 day 2 adds 126, a gap of 5, so nothing is cleared; Math.Abs also
                // clears when the clock moves back by 7 or more.
                long day = DateTime.Now.Year * 366 + DateTime.Now.Month * 31 + DateTime.Now.Day;
                if (!IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).GetValueFromSet("clearimages", out prevday))
                {
                    isClear = true;
                }
                else if (Math.Abs(day - prevday) >= 7)
                {
                    isClear = true;
                }

                if (isClear)
                {
                    // Each returned name is joined to "image/" before it is deleted.
                    var files = IsolatedStorageExtention.Instance().GetIsolatedStorageFile().GetFileNames("image/*");
                    for (int i = 0; i < files.Count(); i ++ )
                    {
                        try
                        {
                            // A delete that throws is skipped so the remaining files are still
                            // tried; each delete is followed by a 50 ms pause.
                            IsolatedStorageExtention.Instance().DeleteFile("image/" + files[i]);
                            Thread.Sleep(50);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    // The day is stored only after a clearing pass, so the seven-day window counts
                    // from the last clear.
                    IsolatedStorageExtention.Instance(IsolatedStorageType.Settings).SetValueToSet("clearimages", day);
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Throws a private exception type that code outside App cannot name; it reaches
        /// Application_UnhandledException, which saves its stack trace and does not mark it
        /// handled.
        /// </summary>
        internal static void Quit()
        {
            throw new QuitException();
        }

        private class QuitException : Exception { }

        /// <summary>
        /// Chooses the target from the tapped link's text: Wi-Fi settings, cellular settings or the
        /// CheckNetwork page; text matching none of these does nothing.
        /// </summary>
        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton hyperlink = sender as HyperlinkButton;
            if (hyperlink.Content.ToString().Contains("点击查看WiFi网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.WiFi);
            }
            else if (hyperlink.Content.ToString().Contains("点击查看手机网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.Cellular);
            }
            else if (hyperlink.Content.ToString().Contains("点击查看网络"))
            {
                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Views/CheckNetwork.xaml", UriKind.Relative));
            }
        }
    }
}
