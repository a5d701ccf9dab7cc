/*
 * A search page that fetches suggested keywords when it loads. Enter, the text box action icon or
 * a tapped keyword sends the text to the catalog service. The Atom response has its namespace
 * prefixes and declarations stripped so XmlSerializer can read it into SearchInfo, whose entries
 * are exposed through Infos. Apps, Infos and Keys raise PropertyChanged because the page is its
 * own DataContext. Tapping a result finds its entry by id and navigates to the detail page with
 * id, rating, price, free flag, version and name in the query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.ComponentModel;
using AppMarket.Model;
using AppMarket.Helpers;

namespace AppMarket.Views
{
    public partial class SearchPage : PhoneApplicationPage, INotifyPropertyChanged
    {
        private ResourceView m_curView;
        private string m_strText = "";

        /// <summary>
        /// TextForeColor is set in the constructor from the day/night mode: dark grey (51, 51, 51)
        /// by day, lighter grey (102, 102, 102) by night.
        /// </summary>
        public static readonly DependencyProperty TextForeColorProperty =
         DependencyProperty.Register("TextForeColor", typeof(SolidColorBrush), typeof(SearchPage), null);
        public SolidColorBrush TextForeColor
        {
            get { return (SolidColorBrush)GetValue(TextForeColorProperty); }
            set { SetValue(TextForeColorProperty, value); }
        }

        public SearchPage()
        {
            
            InitializeComponent();
            //判断是否联网
            if (!App.IsNetEnable)
            {
                // Only the message text is set here; ShowResult and the error paths decide when it
                // is visible.
                NoResultText.Text = "连接服务器失败!";
            }

            if (App.Mode == Mode.DAY)
            {
                TextForeColor = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
                textBox.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                TextForeColor = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102));
                textBox.Background =new SolidColorBrush(Colors.White);
            }

            //加载完成时需要执行的操作
            this.Loaded += new RoutedEventHandler(SearchPage_Loaded);
            // Load fetches the keywords, unload drops references, and Enter starts a search.
            this.Unloaded+=new RoutedEventHandler(SearchPage_Unloaded);
            this.KeyDown += new KeyEventHandler(SearchPage_KeyDown);
        }

        void SearchPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Dropping results, the selected entry and DataContext detaches the page's bindings
            // when it leaves the tree.
            if (apps != null)
            {
                apps = null;
            }
            if (info!=null)
            {
                info = null;
            }
            if (this.DataContext!=null)
            {
                this.DataContext = null;
            }
        }

        void SearchPage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SearchApps();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        
        }

        void SearchPage_Loaded(object sender, RoutedEventArgs e)
        {
            // With the page as DataContext, bindings to Apps, Infos, Keys and TextForeColor
            // resolve against this page's properties.
            this.DataContext = this;

            AppMarket.Helpers.ThemeSettings.GetTheme(LayoutRoot, phone);
            // After the theme is applied, a black foreground selects the day image path for the
            // phone element's Tag, any other colour the night one.
            if ((this.phone.Foreground as SolidColorBrush).Color == Colors.Black)
            {
                this.phone.Tag = "/Images/Day/add.png";
            }
            else
            {
                this.phone.Tag = "/Images/Night/add.png";
            }
          GetSearchKeys();
        }

  


        private SearchInfo apps;
        public SearchInfo Apps
        {
            get
            {
                return apps;
            }
            set
            {
                // Notification fires only when the reference changes, so replacing the object is
                // what refreshes bindings.
                if (apps != value)
                {
                    apps = value;
                    PropertyChangedNotify("Apps");
                }
            }
        }

        private List<EntryInfo> infos;
        public List<EntryInfo> Infos
        {
            get
            {
                return infos;
            }
            set
            {
                // Assigning the same list instance raises nothing, which is why ShowResult assigns
                // a new list.
                if(infos!=value)
                {
                    infos = value;
                    this.PropertyChangedNotify("Infos");
                }
            }
        }

       
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by all bindable properties; nothing is raised when no one is subscribed.
        /// </summary>
        public void PropertyChangedNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }




        private List<string> keys;

        public List<string> Keys
        {
            get { return keys; }
            set
            {
                if (keys != value)
                {
                    keys = value;
                    PropertyChangedNotify("Keys");
                }
            }
        }


        EntryInfo info;
        private void RequestApp(string SearchText)
        {
            //http://catalog.zune.net/v3.2/zh-cn/apps?q=boki&clientType=WinMobile%207.1&store=zest&orderby=downloadRank
            Uri uri = new Uri(string.Format("http://catalog.zune.net/v3.2/zh-cn/apps?q={0}&clientType=WinMobile%207.1&store=zest&orderby=downloadRank",
                Uri.EscapeDataString(SearchText)), UriKind.Absolute);

            // A new WebClient is made for each request, and the completed handler runs when the
            // download ends.
            WebClient client = new WebClient();
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            client.DownloadStringAsync(uri);
        }


        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string str = e.Result;
                // The "a:" and "os:" prefixes and the namespace declarations are removed so
                // element names are unqualified before SearchInfo deserializes them.
                str = str.Replace("a:", "");
                str = str.Replace("xmlns:a=\"http://www.w3.org/2005/Atom\" xmlns:os=\"http://a9.com/-/spec/opensearch/1.1/\" xmlns=\"http://schemas.zune.net/catalog/apps/2008/02\"", "");
                str = str.Replace("os:", "");
                XElement xRoot = XElement.Parse(str);

                XmlSerializer serializer
                  = new XmlSerializer(typeof(SearchInfo));

                // Deserialization and property updates run through the Dispatcher because they
                // change bound properties and UI elements.
                Dispatcher.BeginInvoke(() =>
                {
                    // Use System.IO.StringReader to read previously serialized XML.
                    using (System.IO.StringReader reader = new System.IO.StringReader(xRoot.ToString()))
                    {
                        //Deserialize the XML and cast it to SearchInfo.
                        Apps
                          = (SearchInfo)serializer.Deserialize(reader);

                        // A null AppInfos shows the no-result text and leaves Infos as the empty
                        // list ShowResult set.
                        if (Apps.AppInfos != null)
                        {
                            Infos = Apps.AppInfos;
                        }
                        else
                        {
                            NoResultText.Visibility = Visibility.Visible;
                        }
                    }
                });
                // The loading bar is hidden as soon as the response is handled, which can be
                // before the queued deserialization runs.
                LoadBar.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Any download error shows the no-result text and stops the loading bar.
                NoResultText.Visibility = Visibility.Visible;
                LoadBar.Visibility = Visibility.Collapsed;
            }
        }

        private void Button_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Grid grid = sender as Grid;
            // Each result's Tag holds its entry's AId; only the first match is kept, and with no
            // match info keeps its earlier value.
            var matches = from c in Infos
                       where c.AId == grid.Tag.ToString()
                       select c;

            foreach (var item in matches)
            {
                info = item;
                break;
            }

          
            bool isfree = true;
            //boolean free try
            if (info.Offers.Info.DisplayPrice != "$0.00")
            {
                isfree = false;
            }
            // Price, version and title are escaped for the query string; id and rating are
            // appended as they are.
            string str = "/Views/ResourceDetailPage.xaml?guid=" + info.AId
                                           + "&level=" + info.AverageUserRating
                                           + "&price=" + Uri.EscapeDataString(info.Offers.Info.DisplayPrice)
                                           + "&free=" + isfree.ToString();
            StringBuilder stb = new StringBuilder(str);
            stb.Append("&version=" + Uri.EscapeDataString(info.Version));
            stb.Append("&appname=" + Uri.EscapeDataString(info.Title));
            NavigationService.Navigate(new Uri(stb.ToString(), UriKind.Relative));
        }

        private void textBox_ActionIconTapped(object sender, EventArgs e)
        {
            SearchApps();
        }

        private void SearchApps()
        {
            // Empty text returns early; otherwise a request is made when the text differs from
            // m_strText or the current view reports a request error.
            if (textBox.Text.Length == 0)
            {
                return;
            }
            if (textBox.Text != m_strText || m_curView.IsRequestError())
            {
                ShowResult();
            }
        }

        private void ShowResult()
        {
            // A fresh empty list clears old results and, being a new reference, notifies the
            // bindings.
            Infos = new List<EntryInfo>();
            listKey.Visibility = Visibility.Collapsed;
            NoResultText.Visibility = Visibility.Collapsed;
            LoadBar.Visibility = Visibility.Visible;
            // Only the sent text is trimmed; the text box keeps what the user typed.
            RequestApp(textBox.Text.Trim());
            listApp.Focus();
        }


        //获取搜索关键字
        private void GetSearchKeys()
        {
            // The keyword list is fetched each time the page loads.
            Uri uri = new Uri("http://config.example/myapp/config/searchkey.txt", UriKind.Absolute);

            WebClient client = new WebClient();
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(clientKey_DownloadStringCompleted);
            client.DownloadStringAsync(uri);
        }

        private void clientKey_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string result = e.Result;
                // The response is treated as a bracketed, quoted, comma-separated list: ["a","b"]
                // becomes " a" and "b", the first item gaining a leading space.
                string[] arrkey = result.Replace("[", "").Replace("]", "").Replace("\"","").Split(',');
                arrkey[0] = " "+arrkey[0];
                Dispatcher.BeginInvoke(() =>
                {
                    List<string> keys = new List<string>();
                    //加上关键字
                    for (int i = 0; i < arrkey.Length; i++)
                    {
                        // The list is filled before Keys is assigned, since a List raises no change
                        // events for the binding.
                        keys.Add(arrkey[i]);
                    }
                    Keys = keys;
                });
            }
            else
            {
                // When the keywords cannot be loaded, the keyword list is hidden and the no-result
                // text shown.
                listKey.Visibility = Visibility.Collapsed;
                NoResultText.Visibility = Visibility.Visible;
            }
        }

        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The tapped keyword's Tag becomes the search text; a first keyword such as " a"
            // passes the length check and is sent as "a" after ShowResult trims it.
            textBox.Text = (sender as StackPanel).Tag.ToString();
            SearchApps();
        }

    }
}
