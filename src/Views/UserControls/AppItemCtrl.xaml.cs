/*
 * One list entry for a resource: it binds a ResourceViewItemData to canvas1 and switches the level
 * image path between its Day and Night forms to match App.Mode. SetData also loads an image named
 * by m_strIcon through a cache shared in IconStore and reports the result through the callbacks it
 * is given. Tapping the entry opens the resource detail page with the item's fields in the query
 * string and records a click stat. Tapping the button opens the Marketplace detail page for the
 * item's BtnId.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Imaging;

namespace AppMarket.Views.UserControls
{
    public partial class AppItemCtrl : UserControl
    {
        /// <summary>
        /// The item last given through the constructor or SetData; canvas1.DataContext holds the
        /// same object.
        /// </summary>
        private ResourceViewItemData data;

        public BitmapImage AppTmpImage
        {
            get;
            set;
        }

        public AppItemCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the name and size text colours for the current mode, and swaps the level image the
        /// same way SetData does.
        /// </summary>
        public AppItemCtrl(ResourceViewItemData data)
            : this()
        {
            if (App.Mode == Mode.DAY)
            {
                name.Foreground = ColorDef.AppNameColorInDay;
                size.Foreground = ColorDef.AppSizeColorInDay;
                // Replace changes every "Night" in the path, so a path such as Level_Night_3.png
                // becomes Level_Day_3.png. The caller's data object is changed in place.
                if (data.LevelSource.UriSource.OriginalString.Contains("Night"))
                {
                    string strSource = data.LevelSource.UriSource.OriginalString.Replace("Night", "Day");
                    data.LevelSource = new BitmapImage(new Uri(strSource, UriKind.Relative));
                }
            }
            else
            {
                name.Foreground = ColorDef.AppNameColorInNight;
                size.Foreground = ColorDef.AppSizeColorInNight;
                if (data.LevelSource.UriSource.OriginalString.Contains("Day"))
                {
                    string strSource = data.LevelSource.UriSource.OriginalString.Replace("Day", "Night");
                    data.LevelSource = new BitmapImage(new Uri(strSource, UriKind.Relative));
                }
            }
            this.data = data;
            canvas1.DataContext = data;
        }

        /// <summary>
        /// 动作为超清图片下载完毕的回调
        /// </summary>
        /// <param name="action"></param>
        public void SetData(ResourceViewItemData data, Action action,Action failAction)
        {
            //Data里面存储的图标地址为旧版本，需要重新赋值          
            if (App.Mode == Mode.DAY)
            {
                // Same Day/Night swap as the constructor, but the text colours are not set here.
                if (data.LevelSource.UriSource.OriginalString.Contains("Night"))
                {
                    string strSource = data.LevelSource.UriSource.OriginalString.Replace("Night", "Day");
                    data.LevelSource = new BitmapImage(new Uri(strSource, UriKind.Relative));
                }
            }
            else
            {
                
                {
                    if (data.LevelSource.UriSource.OriginalString.Contains("Day"))
                    {
                        string strSource = data.LevelSource.UriSource.OriginalString.Replace("Day", "Night");
                        data.LevelSource = new BitmapImage(new Uri(strSource, UriKind.Relative));
                    }
                }
            }
            this.data = data;
            canvas1.DataContext = data;

            // On a cache hit the stored image is reused and action runs at once. On a miss the
            // image is downloaded, and action or failAction runs later from its events. Only
            // images that opened are stored, so an icon that failed is fetched again the next time
            // SetData runs for it.
            if (!IconStore.m_shoufaTmpImage.ContainsKey(data.m_strIcon))
            {
                BitmapImage shoufaImage = new BitmapImage(new Uri("http://images.example/myapp/softimg/" + data.m_strIcon, UriKind.Absolute));          
                // The image starts loading once it is set as the Source of the shoufaimage
                // element.
                shoufaimage.Source = shoufaImage;
                shoufaImage.DownloadProgress += new EventHandler<DownloadProgressEventArgs>((s1, e1) =>
                {
                });
                shoufaImage.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>((s11, e11) =>
                {
                    if (failAction != null)
                        failAction();
                });
                shoufaImage.ImageOpened += new EventHandler<RoutedEventArgs>((s111, e111) =>
                {
                    //图表下载结束 且成功
                    //存储图像
                    IconStore.m_shoufaTmpImage[data.m_strIcon] = shoufaImage;
                    if (action != null)
                        action();
                });
            }

            else
            {
                // The cached BitmapImage object is shared by every control that shows the same
                // icon.
                shoufaimage.Source = IconStore.m_shoufaTmpImage[data.m_strIcon];
                if (action != null)
                    action();
            }           
        }

        private static EventHandler<DownloadProgressEventArgs> CorpAppFoundHander;

        private void canvas1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Any exception, including a DataContext that is not a ResourceViewItemData, is
            // swallowed, and the tap then does nothing.
            try
            {
                ResourceViewItemData itemData = canvas1.DataContext as ResourceViewItemData;
                // Price, version and name go through EscapeDataString because they may contain
                // characters such as & or spaces; guid, level and free are added as they are.
                string strUrl = "/Views/ResourceDetailPage.xaml?guid=" + itemData.m_strAppID
                    + "&level=" + itemData.m_nLevel
                    + "&price=" + Uri.EscapeDataString(itemData.m_strPrice)
                    + "&free=" + itemData.m_nFree.ToString();
                strUrl = strUrl + "&version=" + Uri.EscapeDataString(itemData.m_strVersion);
                strUrl = strUrl + "&appname=" + Uri.EscapeDataString(itemData.m_strApplicationNameValue);
                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri(strUrl, UriKind.Relative));

                // The stat key is "srpcl" followed by the resource id, so id 123 gives "srpcl123".
                string strStat = string.Format("srpcl{0}", Convert.ToString(itemData.m_uResourceID));
                StatReport.Instance().StatClick(strStat);
            }
            catch (Exception)
            {
            }
        }

        private void ImageButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Marks the tap as handled, so it does not bubble further up the tree.
            e.Handled = true;
            try
            {
                new MarketplaceDetailTask
                {
                    ContentIdentifier = (canvas1.DataContext as ResourceViewItemData).BtnId,
                    ContentType = MarketplaceContentType.Applications
                }.Show();

                // The stat key is "srlcladd" followed by the BtnId that was passed to the
                // Marketplace task.
                string strStat = string.Format("srlcladd{0}", (canvas1.DataContext as ResourceViewItemData).BtnId);
                StatReport.Instance().StatClick(strStat);
            }
            catch (Exception)
            {
            }
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
