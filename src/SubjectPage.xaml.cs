/*
 * Shows subject lists in a three-item pivot: item 0 holds ShouFaItemData entries, and items 1 and
 * 2 hold the app and game halves of a SubjectList. When a pivot item loads, pivot_LoadedPivotItem
 * either reuses the static cached lists or downloads into a temporary isolated-storage file with
 * this page as callback. OnDownloadComplete parses that file, or falls back through
 * OnDownloadFailed to the last cached file. It hands the result to LoadDataFromShouFa or LoadData,
 * which build SubjectListCtrl instances on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using AppMarket.Helpers;
using AppMarket.Views.UserControls;
using System.Collections.ObjectModel;

using System.Xml.Serialization;
using System.Linq;
using System.Device.Location;

using Microsoft.Phone.Tasks;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Microsoft.Phone.Controls.Primitives;
using Coding4Fun.Phone.Controls;
using Coding4Fun.Phone.Controls.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Resources;
using AppMarket.Model;

namespace AppMarket
{
    public partial class SubjectPage : PhoneApplicationPage, IDownloadFileCallback
    {
        /// <summary>
        /// Tab index from the query string; it stays 0 when the key is missing or does not parse.
        /// It also decides which banner category LoadDataFromShouFa or LoadData fills.
        /// </summary>
        private int pivotItemSelectIndex;
        public bool isFromMainPage;


        /// <summary>
        /// Static, so the downloaded lists outlive this page instance; a later visit rebuilds its
        /// tabs from them without downloading again.
        /// </summary>
        private static SubjectList sm_subList;

        /// <summary>
        /// Set only after a non-empty list has loaded, so an empty result leaves it null and the
        /// next visit downloads again.
        /// </summary>
        public static ObservableCollection<ShouFaItemData> sm_shoufaList;

        /// <summary>
        /// Registered with App.AppBarManager in OnNavigatedTo. It re-applies the page theme, then
        /// swaps the Read icon path on each list control's user element. The pivot contents are
        /// null until their data has loaded, hence the checks. A foreground that is neither black
        /// nor white leaves the icons unchanged.
        /// </summary>
        public void ChangeThemeAction()
        {
            ThemeSettings.GetTheme(LayoutRoot, phone);
            SubjectListCtrl shoufaCtrl = (shoufaitem.Content as SubjectListCtrl);
            SubjectListCtrl appCtrl = (appitem.Content as SubjectListCtrl);
            SubjectListCtrl gameCtrl = (gameitem.Content as SubjectListCtrl);

            if (ThemeSettings.GetForegroundColor() == Colors.Black)//白天模式
            {

                if (shoufaCtrl != null)
                {
                    shoufaCtrl.user.Tag = "/Images/Day/Read.png";
                }

                if (appCtrl != null)
                {
                    appCtrl.user.Tag = "/Images/Day/Read.png";
                }

                if (gameCtrl != null)
                {
                    gameCtrl.user.Tag = "/Images/Day/Read.png";
                }
            }
            else if (ThemeSettings.GetForegroundColor() == Colors.White)
            {
                if (shoufaCtrl != null)
                {
                    shoufaCtrl.user.Tag = "/Images/Night/Read.png";
                }

                if (appCtrl != null)
                {
                    appCtrl.user.Tag = "/Images/Night/Read.png";
                }

                if (gameCtrl != null)
                {
                    gameCtrl.user.Tag = "/Images/Night/Read.png";
                }
            }

        }

        public SubjectPage()
        {
            InitializeComponent();

            IconStore.GetInstance().SetDispatcher(this.Dispatcher);

            ThemeSettings.GetTheme(LayoutRoot, phone);
            // Network state and day/night mode are read into App-wide static fields here. The mode
            // then picks the text gray: 51 per channel by day, 102 by night.
            App.IsWiFi = PhoneHelper.IsWiFiEnabled(out App.IsCellularDataRoamingEnabled);
            App.IsNetEnable = PhoneHelper.IsNetworkAvailable();
            if (ThemeSettings.IsDay() == "Day")
            {
                App.Mode = Mode.DAY;
            }
            else
            {
                App.Mode = Mode.NIGHT;
            }
            if (App.Mode == Mode.DAY)
            {
                textBlock1.Foreground = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            }
            else
            {
                textBlock1.Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Back()
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        private bool isChangeSelect = true;

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            App.AppBarManager.ChangeThemeAction = ChangeThemeAction;
            // The query-string tab is applied only on the first navigation to this instance;
            // returning to the page later keeps whatever tab the user had selected.
            if (isChangeSelect)
            {
                if (NavigationContext.QueryString.ContainsKey("pivotItemSelectIndex"))
                {
                    if (Int32.TryParse(NavigationContext.QueryString["pivotItemSelectIndex"], out pivotItemSelectIndex))
                    {
                        pivot.SelectedIndex = pivotItemSelectIndex;
                    }
                }
                isChangeSelect = false;
            }

        }

        /// <summary>
        /// 从手机发现加载数据
        /// </summary>
        private void LoadDataFromShouFa(ObservableCollection<ShouFaItemData> lists)
        {
            // All control work is queued on the page dispatcher, so this method may be called from
            // any thread, including the download callback.
            Dispatcher.BeginInvoke(
                () =>
                {
                    // Null and empty lists are treated alike: the error text is shown, the busy
                    // indicator stopped and the pivot re-enabled, and the static cache stays
                    // untouched.
                    if (lists == null || lists.Count == 0)
                    {
                        shoufaErrorTB.Visibility =
                            Visibility.Visible;
                        progressBar.IsIndeterminate = false;
                        progressBar.Visibility =
                            Visibility.Collapsed;
                        pivot.IsEnabled = true;
                        return;
                    }

                    sm_shoufaList = lists;

                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility =
                        Visibility.Collapsed;
                    pivot.IsEnabled = true;


                    // A new SubjectListCtrl replaces the item's content on every call, so a reload
                    // rebuilds the list instead of appending to the old one.
                    PivotItem shoufaPivot = pivot.Items[0] as PivotItem;
                    SubjectListCtrl shoufaCtrl = new SubjectListCtrl(this);

                    if (ThemeSettings.GetForegroundColor() == Colors.Black)
                    {
                        shoufaCtrl.user.Tag = "/Images/Day/Read.png";
                    }
                    else if (ThemeSettings.GetForegroundColor() == Colors.White)
                    {
                        shoufaCtrl.user.Tag = "/Images/Night/Read.png";
                    }
                    shoufaCtrl.IsShouFa = true;
                    shoufaPivot.Content = shoufaCtrl;

                    AppendItems(shoufaCtrl, lists);


                    // The random banner is only picked for the tab chosen by the query string (0,
                    // or 1/2), under its own key in RandomImageDic (shoufa here, subject below).
                    // rd.Next(Count) returns 0..Count-1, so the index is always in range.
                    if (pivotItemSelectIndex == 0)
                    {
                        if (lists != null && lists.Count > 0)
                        {
                            Random rd = new Random();
                            int imgIndex = rd.Next(lists.Count);
                            string url = lists[imgIndex].ImageAddress;
                            ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.shoufa] = new BitmapImage(new Uri("http://content.example/myapp/shoufasubjectimg/" + url));
                        }
                    }

                });
        }

        /// <summary>
        /// 从主题精选加载数据
        /// </summary>
        private void LoadData(SubjectList subList)
        {
            Dispatcher.BeginInvoke(() =>
            {

                // A null SubjectList marks both the app and game tabs as failed, since they come
                // from one download.
                if (subList == null)
                {
                    appErrorTB.Visibility =
                        Visibility.Visible;
                    gameErrorTB.Visibility =
                        Visibility.Visible;
                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility =
                        Visibility.Collapsed;
                    pivot.IsEnabled = true;
                    return;
                }
                sm_subList = subList;

                progressBar.IsIndeterminate = false;
                progressBar.Visibility =
                    Visibility.Collapsed;
                pivot.IsEnabled = true;


                PivotItem appPivot = pivot.Items[1] as PivotItem;
                SubjectListCtrl appCtrl = new SubjectListCtrl(this);
                if (ThemeSettings.GetForegroundColor() == Colors.Black)
                {
                    appCtrl.user.Tag = "/Images/Day/Read.png";
                }
                else if (ThemeSettings.GetForegroundColor() == Colors.White)
                {
                    appCtrl.user.Tag = "/Images/Night/Read.png";
                }
                appCtrl.IsShouFa = false;
                appPivot.Content = appCtrl;


                PivotItem gamePivot = pivot.Items[2] as PivotItem;
                SubjectListCtrl gameCtrl = new SubjectListCtrl(this);
                if (ThemeSettings.GetForegroundColor() == Colors.Black)
                {
                    gameCtrl.user.Tag = "/Images/Day/Read.png";
                }
                else if (ThemeSettings.GetForegroundColor() == Colors.White)
                {
                    gameCtrl.user.Tag = "/Images/Night/Read.png";
                }
                gameCtrl.IsShouFa = false;
                gamePivot.Content = gameCtrl;

                // A null app or game collection leaves that tab empty without an error text,
                // because AppendItems skips null lists.
                AppendItems(appCtrl, subList.app);
                AppendItems(gameCtrl, subList.game);

                if (pivotItemSelectIndex == 1 || pivotItemSelectIndex == 2)
                {
                    if (sm_subList != null && sm_subList.app != null && sm_subList.game != null && sm_subList.app.Count > 0 && sm_subList.game.Count > 0)
                    {
                        ObservableCollection<Subject> apps = sm_subList.app;
                        ObservableCollection<Subject> games = sm_subList.game;
                        Random rd = new Random();
                        // rd.Next(10) gives 0 to 9, so values 0-4 take the banner from a random
                        // app subject and 5-9 from a random game subject, each about half the
                        // time. Both lists were checked non-empty, so rd.Next(Count) stays in
                        // range.
                        int imgFrom = rd.Next(10);
                        if (imgFrom >= 0 && imgFrom <= 4)
                        {
                            int imgIndex = rd.Next(apps.Count);
                            string url = apps[imgIndex].imgUrl;
                            ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.subject] = new BitmapImage(new Uri("http://content.example/myapp/subjectimg/" + url));
                        }
                        else if (imgFrom >= 5 && imgFrom < 10)
                        {
                            int imgIndex = rd.Next(games.Count);
                            string url = games[imgIndex].imgUrl;
                            ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.subject] = new BitmapImage(new Uri("http://content.example/myapp/subjectimg/" + url));
                        }
                    }
                }
            });
        }

        private void ApplicationBarMenuItem_Setting(object sender, EventArgs e)
        {
            try
            {
                // Navigation errors are swallowed, so a failed menu tap does nothing.
                this.NavigationService.Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
            }
        }

        private void ApplicationBarMenuItem_Search(object sender, EventArgs e)
        {
            try
            {
                this.NavigationService.Navigate(new Uri("/Views/SearchPage.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends every item in order, then one empty 72 by 72 canvas as a trailing spacer; a null
        /// list adds nothing, not even the spacer.
        /// </summary>
        private void AppendItems(SubjectListCtrl subCtrl, ObservableCollection<Subject> subList)
        {
            if (subList != null)
            {
                for (int i = 0; i < subList.Count(); i++)
                {
                    subCtrl.AppendItem(subList[i]);
                }
                Canvas canvas1 = new Canvas();
                canvas1.Height = 72;
                canvas1.Width = 72;
                subCtrl.AppendItem(canvas1);
            }
        }
        /// <summary>
        /// Same as the Subject overload, for ShouFaItemData items.
        /// </summary>
        private void AppendItems(SubjectListCtrl subCtrl, ObservableCollection<ShouFaItemData> subList)
        {
            if (subList != null)
            {
                for (int i = 0; i < subList.Count(); i++)
                {
                    subCtrl.AppendItem(subList[i]);
                }
                Canvas canvas1 = new Canvas();
                canvas1.Height = 72;
                canvas1.Width = 72;
                subCtrl.AppendItem(canvas1);
            }
        }



        /// <summary>
        /// The temporary file name tells which download finished. A file that yields null falls
        /// back to OnDownloadFailed, which reads the older cache. On success the data is shown
        /// first, and CreateNewCache is then called with the non-temporary name.
        /// </summary>
        public void OnDownloadComplete(string strURL, string strFileName)
        {
            SubjectList subList = null;
            ObservableCollection<ShouFaItemData> shoufaList = null;
            if (strFileName == "subject.json_tmp")
            {
                subList = IsolatedStorageExtention.Instance().GetDataFromIso<SubjectList>(strFileName);
                if (subList == null)
                {
                    this.OnDownloadFailed(strURL, strFileName);
                    return;
                }
                LoadData(subList);
                IsolatedStorageExtention.Instance().CreateNewCache("subject.json");
            }
            else if (strFileName == "shoufasubject.json_tmp")
            {
                shoufaList = IsolatedStorageExtention.Instance().GetDataFromIso<ObservableCollection<ShouFaItemData>>(strFileName);
                if (shoufaList == null)
                {
                    this.OnDownloadFailed(strURL, strFileName);
                    return;
                }
                LoadDataFromShouFa(shoufaList);
                IsolatedStorageExtention.Instance().CreateNewCache("shoufasubject.json");
            }
        }


        public void OnDownloadFailed(string strURL, string strFileName)
        {
            // Loads the last cached file for the failed download. If that also yields null,
            // LoadData or LoadDataFromShouFa receives null and shows the error text.
            if (strFileName == "subject.json_tmp")
            {
                SubjectList subList =
                    IsolatedStorageExtention.Instance().GetDataFromIso<SubjectList>("subject.json");
                LoadData(subList);
            }
            else if (strFileName == "shoufasubject.json_tmp")
            {
                ObservableCollection<ShouFaItemData> subList =
                    IsolatedStorageExtention.Instance().GetDataFromIso<ObservableCollection<ShouFaItemData>>("shoufasubject.json");
                LoadDataFromShouFa(subList);
            }

        }

        /// <summary>
        /// Each flag is set once its kind of pivot item has been handled. Any item not named
        /// shoufaitem counts as the subject kind, since the app and game tabs share one download.
        /// </summary>
        private bool isloadedShoufa = false;
        private bool isloadSubject = false;

        private void pivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // The handler detaches once both kinds have been handled. The check runs before the
            // current event is processed, so the event that finds both flags set still runs to the
            // end.
            if (isloadedShoufa && isloadSubject)
            {
                pivot.LoadedPivotItem -= pivot_LoadedPivotItem;
            }

            if (e.Item.Name == "shoufaitem")
            {

                // A cached list from an earlier visit is shown straight away. Otherwise the busy
                // indicator runs and the pivot stays disabled until a Load method re-enables it.
                if (sm_shoufaList != null)
                {
                    LoadDataFromShouFa(sm_shoufaList);
                }
                else
                {
                    this.progressBar.IsIndeterminate = true;
                    this.progressBar.Visibility =
                        Visibility.Visible;
                    pivot.IsEnabled = false;


                    string tmp = "shoufasubject.json_tmp";
                    // A leftover temporary file is deleted first so an older result cannot be
                    // parsed as this one; the new Guid in the query makes each request address
                    // unique.
                    IsolatedStorageExtention.Instance().DeleteFile(tmp);
                    Helper.DownloadFile(
                        "http://content.example/myapp/config/shoufasubject.xml?" + Guid.NewGuid(),
                        tmp, this);
                }

                isloadedShoufa = true;
            }
            else
            {
                if (sm_subList != null)
                {
                    LoadData(sm_subList);
                }
                else
                {
                    this.progressBar.IsIndeterminate = true;
                    this.progressBar.Visibility =
                        Visibility.Visible;
                    pivot.IsEnabled = false;
                    string tmp = "subject.json_tmp";
                    IsolatedStorageExtention.Instance().DeleteFile(tmp);
                    Helper.DownloadFile(
                        "http://content.example/myapp/config/subject.xml?" + Guid.NewGuid(),
                        tmp, this);
                }

                isloadSubject = true;
            }
        }
        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The link text decides the target, checked in order: the first match opens Wi-Fi
            // settings, the second cellular settings, and the third navigates the root frame to
            // the network check page.
            HyperlinkButton hblink = sender as HyperlinkButton;
            if (hblink.Content.ToString().Contains("点击查看WiFi网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.WiFi);
                return;
            }
            if (hblink.Content.ToString().Contains("点击查看手机网络"))
            {
                PhoneHelper.GoToConnectionSetting(ConnectionSettingsType.Cellular);
                return;
            }
            if (hblink.Content.ToString().Contains("点击查看网络"))
            {
                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Views/CheckNetwork.xaml", UriKind.Relative));
            }
        }
    }
}
