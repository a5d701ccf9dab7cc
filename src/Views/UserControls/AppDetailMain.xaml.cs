/*
 * Fills a detail panel for one app from values its page passes in, then lets the user open that
 * app's store listing or the page's comment view. The constructor builds an 11-entry table of
 * rating images from the day or night set, clamps the level into 0–10 to index it, and loads the
 * app icon from a remote catalog address built from the locale and the image id. A button tap
 * plays a short push-back animation, and when it ends the stored app id goes to the marketplace
 * detail task. ChangeTheme and SetForeground recolor the text blocks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using AppMarket.Helpers;

namespace AppMarket.Views.UserControls
{
    public partial class AppDetailMain : UserControl
    {
        /// <summary>
        /// Locale segment placed into the icon address, kept from the constructor argument.
        /// </summary>
        private string m_strLocale;
        /// <summary>
        /// Starts empty and is set from the constructor; the button animation's Completed handler
        /// reads it to open the listing.
        /// </summary>
        private string m_strAppID = "";
        /// <summary>
        /// Rating level used as an index into sm_Source; the constructor clamps it to 0–10 before
        /// use so it fits the 11-entry table.
        /// </summary>
        private int m_nLevel;
        private AppDetail m_detail;
        /// <summary>
        /// Owning page; hyperlinkButton2_Click asks it to show its comment view.
        /// </summary>
        private ResourceDetailPage m_page;
        /// <summary>
        /// Rating images, one per level 0 through 10, from the day or night folder that App.Mode
        /// selects at construction.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage[] sm_Source;

        /// <summary>
        /// A strFree of "0" marks a paid app, whose price text is drawn with the price brush; any
        /// other value shows the fixed free label instead. The two try blocks are separate, so a
        /// failure while loading rating images does not stop the text fields from being filled. An
        /// exception in the second block leaves the later fields unset and is swallowed.
        /// </summary>
        public AppDetailMain(ResourceDetailPage page, string strVersion, string strFree, string strPrice, string strAppID, AppDetail detail, string strLocale, int nLevel, string m_strlanguage, string m_strSize)
        {
            InitializeComponent();
            // Theme colors are applied before the fields are filled, so for a paid app the price
            // brush set below replaces the theme's price color.
            ChangeTheme();
            try
            {
                if (sm_Source == null)
                {
                    // Eleven slots, so that each clamped level from 0 to 10 has its own image.
                    sm_Source = new System.Windows.Media.Imaging.BitmapImage[11];
                    if (App.Mode == Mode.DAY)
                    {
                        sm_Source[0] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/0fen.png", System.UriKind.Relative));
                        sm_Source[1] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/1fen.png", System.UriKind.Relative));
                        sm_Source[2] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/2fen.png", System.UriKind.Relative));
                        sm_Source[3] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/3fen.png", System.UriKind.Relative));
                        sm_Source[4] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/4fen.png", System.UriKind.Relative));
                        sm_Source[5] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/5fen.png", System.UriKind.Relative));
                        sm_Source[6] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/6fen.png", System.UriKind.Relative));
                        sm_Source[7] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/7fen.png", System.UriKind.Relative));
                        sm_Source[8] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/8fen.png", System.UriKind.Relative));
                        sm_Source[9] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/9fen.png", System.UriKind.Relative));
                        sm_Source[10] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Day/10fen.png", System.UriKind.Relative));
                    }
                    else
                    {
                        sm_Source[0] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/0fen.png", System.UriKind.Relative));
                        sm_Source[1] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/1fen.png", System.UriKind.Relative));
                        sm_Source[2] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/2fen.png", System.UriKind.Relative));
                        sm_Source[3] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/3fen.png", System.UriKind.Relative));
                        sm_Source[4] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/4fen.png", System.UriKind.Relative));
                        sm_Source[5] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/5fen.png", System.UriKind.Relative));
                        sm_Source[6] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/6fen.png", System.UriKind.Relative));
                        sm_Source[7] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/7fen.png", System.UriKind.Relative));
                        sm_Source[8] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/8fen.png", System.UriKind.Relative));
                        sm_Source[9] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/9fen.png", System.UriKind.Relative));
                        sm_Source[10] = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/Night/10fen.png", System.UriKind.Relative));
                    }
                }
            }
            catch(Exception)
            {

            }

            try
            {
                m_page = page;
                m_strAppID = strAppID;
                m_detail = detail;
                m_nLevel = nLevel;
                m_strLocale = strLocale;
                language.Text = m_strlanguage;
                size.Text = m_strSize;
                title.Text = detail.title;
                version.Text ="版本号:v"+ strVersion;
                publisher.Text = "开发商：" + detail.publisher;
                if (strFree =="0")
                {
                    price.Text = strPrice; 
                    price.Foreground =ColorDef.AppPriceColorBrush;
                }
                else
                {
                    price.Text = "免费";
                }
                // Places the version text to the right of the price: 160 plus the price's
                // ActualWidth at this moment plus a 15 gap. For example, a 60-wide price puts the
                // version at 235.
                Canvas.SetLeft(version, 160 + price.ActualWidth + 15);
                
                BitmapImage bitmap = new BitmapImage();
                // ClearId reduces a colon-separated id to its last part before it goes into the
                // address, which also carries the locale and a 120×120 JPEG size request.
                string strTmp = string.Format("http://catalog.zune.net/v3.2/{0}/image/{1}?width=120&height=120&resize=true&contenttype=image/jpeg", m_strLocale, ClearId(detail.image.id));
                bitmap.UriSource = new Uri(strTmp);
                image.Source = bitmap;

                // Clamp the level: -3 becomes 0 and 14 becomes 10, so sm_Source[m_nLevel] stays
                // inside the 11-entry array.
                if (m_nLevel < 0)
                {
                    m_nLevel = 0;
                }
                else if (m_nLevel > 10)
                {
                    m_nLevel = 10;
                }
                imageLevel.Source = sm_Source[m_nLevel];
                // The four trailing line breaks leave blank space below the description text.
                comment.Text = detail.content +"\r\n\r\n\r\n\r\n";
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Sets text colors for the day or night look. Title, publisher and comment share one
        /// brush, language, size and version share another, and price has its own.
        /// </summary>
        public  void ChangeTheme()
        {
            if (ThemeSettings.IsDay() == "Day")
            {
                this.publisher.Foreground = this.comment.Foreground = this.title.Foreground = ColorDef.AppColorInDay;
                this.price.Foreground =ColorDef.AppPriceColorInDay;
                this.language.Foreground = this.size.Foreground = this.version.Foreground = ColorDef .ColorInDay;
            }
            else
            {
                this.publisher.Foreground = this.comment.Foreground = this.title.Foreground = ColorDef.AppColorInNight;
                this.price.Foreground = ColorDef.AppPriceColorInNight;
                this.language.Foreground = this.size.Foreground = this.version.Foreground = ColorDef.ColorInNight;
            }
        }

        /// <summary>
        /// Returns the third part when the id splits into exactly three colon-separated parts, so
        /// "a:b:c" gives "c". Any other shape, such as one with no colon or with four parts, comes
        /// back unchanged. A null value throws on Split.
        /// </summary>
        private string ClearId(string value)
        {
            string[] args = value.Split(':');
            if (args.Length == 3)
            {
                return args[2];
            }
            return value;
        }

        /// <summary>
        /// Plays a 150 ms animation that pushes the tapped button back to a Z offset of -80 through
        /// a fresh PlaneProjection. FillBehavior.Stop returns the button to its resting position
        /// once the animation ends.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            
            Dispatcher.BeginInvoke(new Action(()=>
                    {
                        Storyboard storyboard = new Storyboard
                        {
                        };
                        DoubleAnimation doubleAnimation1= new DoubleAnimation
                        {
                            From = 0,
                            To = -80,
                            Duration=TimeSpan .FromMilliseconds(150),
                            FillBehavior = FillBehavior.Stop
                        };

                        PlaneProjection p = new PlaneProjection();
                        var button=sender as Button;
                        button.Projection = p;
                        Storyboard.SetTargetProperty(doubleAnimation1, new PropertyPath(PlaneProjection.GlobalOffsetZProperty));
                        Storyboard.SetTarget(doubleAnimation1, p);
                        Storyboard.SetTargetName(doubleAnimation1, button.Name);
                        storyboard.Children.Add(doubleAnimation1);  
                        storyboard.Begin(); 
                        // The marketplace task starts from Completed, so the press effect is seen
                        // before the store listing opens.
                        storyboard.Completed+=new EventHandler((s1,e1)=>
                            {
                                ClickThread(m_strAppID); 
                            });
                    }));
        }

        /// <summary>
        /// Takes the id as an object and casts it to a string. Any exception from the cast or from
        /// showing the task is swallowed, so a failed launch leaves the page as it was.
        /// </summary>
        private void ClickThread(object obj)
        {
            try
            {
                string strID = (String)obj;
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.ContentIdentifier = strID;
                marketplaceDetailTask.Show();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Keeps the scroll viewer as wide as the control and 72 less than its height; for example,
        /// an 800-high control gives a 728-high viewer.
        /// </summary>
        private void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            scrollViewer1.Height = e.NewSize.Height-72;
            scrollViewer1.Width = e.NewSize.Width;
        }

        private void hyperlinkButton2_Click(object sender, RoutedEventArgs e)
        {
            m_page.ShowComment(true);
        }

        /// <summary>
        /// Goes through the dispatcher so it can be called off the UI thread; only title and
        /// comment take the brush.
        /// </summary>
        internal void SetForeground(SolidColorBrush solidColorBrush)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                    {
                        title.Foreground = solidColorBrush;
                        comment.Foreground = solidColorBrush;
                    }));
        }
    }
}
