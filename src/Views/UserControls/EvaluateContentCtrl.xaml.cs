/*
 * Builds a vertical feed of review content in one stack panel: AppendDes adds indented text
 * blocks, and AppendImage adds image tiles that download their picture behind a percentage bar.
 * Each tile's Image is recorded in imageUrls with its source address. That map lets a tap open a
 * full image view and lets GetImage and GetCanvas find a tile again by address. AppendAppInfos
 * adds app items to a separate list control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using AppMarket.Helpers;

namespace AppMarket.Views.UserControls
{
    public partial class EvaluateContentCtrl : UserControl
    {
        /// <summary>
        /// Maps each Image created by AppendImage to the address it is downloaded from. Each call
        /// makes a new Image, so keys do not collide.
        /// </summary>
        Dictionary<Image, string> imageUrls = new Dictionary<Image, string>();
        public EvaluateContentCtrl()
        {
            InitializeComponent();
            this.Unloaded += EvaluateContentCtrl_Unloaded;
        }

        void EvaluateContentCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Null or empty text adds nothing. All ordinary spaces are removed, then SetText prefixes
        /// a two-space indent, so "a b" becomes "  ab". The text color follows App.Mode.
        /// </summary>
        public void AppendDes(string des)
        {
            if (string.IsNullOrEmpty(des))
            {
                return;
            }
            des=des.Replace(" ", "");
            des=SetText(des);
            TextBlock ctrlDes=new TextBlock();
            ctrlDes.Width = 430;
            ctrlDes.Margin = new Thickness(10,-8,12,0);
            ctrlDes.TextAlignment = System.Windows.TextAlignment.Left;
            ctrlDes.FontSize = 20;
            ctrlDes.TextWrapping = System.Windows.TextWrapping.Wrap;
            ctrlDes.Text = des;
            if (App.Mode == Mode.DAY)
            {
                ctrlDes.Foreground = ColorDef.EvaluateContentColorInDay;
            }
            else
            {
                ctrlDes.Foreground = ColorDef.EvaluateContentColorInNight;
            }
            this.stackpanel.Children.Add(ctrlDes);
        }

        private string SetText(string des)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("  ");
            sb.Append(des);
            return sb.ToString();
        }


        /// <summary>
        /// Builds a white 354×27 frame holding a blue fill as wide as the given width.
        /// </summary>
        private Border CreateLoading(ref double width)
        {
           
            Border border = new Border()
            {
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                Width = 354,
                Height = 27,
            };
            Canvas fill = new Canvas()
            {
                Height = 27,
                Background = new SolidColorBrush(Colors.Blue),  
                Width = width
            };
            border.Child = fill;
            return border;
        }
        /// <summary>
        /// Adds a 385×292 tile at once, with a gray background, a progress bar and a percentage
        /// label, then downloads imageString with WebClient. The picture is placed on the tile only
        /// after a successful download; on error or cancel the tile keeps its bar and last
        /// percentage. action runs once per successful download, before the bitmap is decoded.
        /// </summary>
        public void AppendImage(string imageString,Action action)
        {
            Image imgTmp = new Image()
            {
                Width = 385,
                Height = 292,
                Source = new BitmapImage(new Uri("/Images/defaultCache.png", UriKind.Relative)),
                Stretch = System.Windows.Media.Stretch.Uniform
            };

            Canvas placeholder = new Canvas()
            {
                
                Background = new SolidColorBrush(Color.FromArgb(255, 211, 211, 211)),
                Width = imgTmp.Width,
                Height = imgTmp.Height,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness(40, -15, 0, 0)
            };
            // These positions take effect only once the image is added to placeholder after its
            // download.
            Canvas.SetLeft(imgTmp, 0);
            Canvas.SetTop(imgTmp, 0);
            Border progressBar = new Border()
            {
                BorderBrush = new SolidColorBrush(Colors.Blue),
                Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                Width = 354,
                Height = 27,
            };
            Canvas progressFill = new Canvas()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left, 
                Height = 27,
                Background = new SolidColorBrush(Color.FromArgb(255, 211, 211, 211)),
                Width = 0
            };
            progressBar.Child = progressFill;
            // Centers the 354-wide bar in the 385-wide tile: (385 − 354) / 2 = 15.5. Likewise
            // 132.5 = (292 − 27) / 2 centers it vertically.
            Canvas.SetLeft(progressBar, 15.5);
            Canvas.SetTop(progressBar, 132.5 );

            placeholder.Children.Add(progressBar);
            TextBlock progressText = new TextBlock
            { 
                Text = "0%",
                Foreground = new SolidColorBrush(Color.FromArgb(255, 102, 102, 102)), 
                FontSize = 40,

                Width = 400,
                Height = 400
            };  
            Canvas.SetLeft(progressText, 160);  
            Canvas.SetTop(progressText, 160);

            placeholder.Children.Add(progressText);  

            this.stackpanel.Children.Add(placeholder);
            // Recorded before the download starts, so the tap handler and the lookups can resolve
            // the address.
            imageUrls.Add(imgTmp, imageString);
            imgTmp.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(imgTmp_Tap);
            var client = new WebClient();
            client.OpenReadAsync(new Uri(imageString, UriKind.RelativeOrAbsolute));
            client.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e)
            { 
               int percent= e.ProgressPercentage;
               progressText.Text =percent.ToString()+"%";
               // The fill grows 3 pixels per percent: 50% gives 150 and 100% gives 300, inside the
               // 354-wide bar.
               progressFill.Width = 3*percent;
            };
            client.OpenReadCompleted += delegate(object sender, OpenReadCompletedEventArgs e)
            {
                if (!e.Cancelled && e.Error == null)
                {
                    if (action != null)
                    {
                        action();
                    }

                    BitmapImage bit=new BitmapImage();
                    // e.Result is only read after the error check, because reading it on a
                    // failed download throws.
                    bit.SetSource(e.Result);
                    imgTmp.Source = bit;
                    // Once the picture is set, the bar is hidden and the gray backgrounds are
                    // cleared so that only the picture shows.
                    progressFill.Background=null;
                    progressBar.Visibility = Visibility.Collapsed;
                    placeholder.Children.Add(imgTmp); 
 
                    placeholder.Background = null;
                }
            };
        }

        /// <summary>
        /// 获取image
        /// </summary>
        /// <param name="imagestr"></param>
        /// <returns></returns>
        public Image GetImage(string imagestr)
        {
            Image tmp = null;
            foreach (UIElement item in this.stackpanel.Children)
            {
                Canvas c = item as Canvas;
                if (c != null)
                {
                    // The image is the canvas's last child, added once it has downloaded.
                    tmp= c.Children.OfType<Image>().FirstOrDefault();
                    if(tmp!=null)
                    {
                        string s=string.Empty;
                        //判断image是否是要的
                        imageUrls.TryGetValue(tmp, out s);
                        if(s==imagestr)
                        {
                            break;
                        }
                    }
                }
            }
 
            return tmp;
        }

        /// <summary>
        /// 获取canvas
        /// </summary>
        /// <param name="imagestr"></param>
        /// <returns></returns>
        public Canvas GetCanvas(string imagestr) 
        {
            Image tmp = null;
            Canvas cs = null;
            foreach (UIElement item in this.stackpanel.Children)
            {
                Canvas c = item as Canvas;
                if (c != null)
                {
                    tmp = c.Children.OfType<Image>().FirstOrDefault();
                    if (tmp != null)
                    {
                        string s = string.Empty;
                        imageUrls.TryGetValue(tmp, out s);
                        if (s == imagestr)
                        {
                            cs = c;
                            break;
                        }
                    }
                }
            }
 
            return cs;
        }

        /// <summary>
        /// Makes the image visible and animates its Opacity from 0 to 100 over 1000 ms with sine
        /// easing, through StoryBoardManager.
        /// </summary>
        void imgTmp_ImageOpened(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            image.Visibility = Visibility.Visible;
            image.RenderTransform = new ScaleTransform();
 
            Storyboard sb = new Storyboard();
            var animation= StoryBoardManager .CreateDoubleAnimation(0, 100, new SineEase(), image, Image.OpacityProperty, TimeSpan .FromMilliseconds(1000));
            sb.Children.Add(animation); 
            sb.Begin();
        }

        /// <summary>
        /// Looks up the tapped image's address and passes it as the ImageURIStr query value when
        /// navigating the root frame to the image view page.
        /// </summary>
        void imgTmp_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Image image = sender as Image;
            string url = string.Empty;
            imageUrls.TryGetValue(image, out url);


            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/AppMarket;component/Views/ImageView.xaml?ImageURIStr=" + url, UriKind.Relative));
        }

        /// <summary>
        /// Each call wraps the data in a new AppItemCtrl and appends it to AppCollectslst rather
        /// than to the stack panel.
        /// </summary>
        public void AppendAppInfos(ResourceViewItemData data)
        {  
            AppItemCtrl appItem = new AppItemCtrl(data);
            AppCollectslst.Items.Add(appItem);
        }

        /// <summary>
        /// Copies a changed size back onto Height and Width, fixing the control at its latest
        /// layout size.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size size = e.NewSize;
            Size previousSize = e.PreviousSize;
            if (previousSize != size)
            {
                this.Height = size.Height;
                this.Width = size.Width;
            }
        }
    }
}
