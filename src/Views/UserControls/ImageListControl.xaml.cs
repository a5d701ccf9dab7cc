/*
 * Builds a two-column grid of 150-pixel HubTiles on a canvas, one per category in a fixed list,
 * and turns taps on them into navigation. A tap plays a short tilt or press animation chosen by
 * where the tap landed, and when it finishes it raises OnCategoryClickEvent, which the control
 * handles itself by opening a page or a web browser according to the category id. Each tile also
 * has a pin menu item that creates a secondary Start tile; whether it is enabled is checked again
 * each time a manipulation starts. When a tile loads and the static RandomImageDic holds an image
 * for its id, that image replaces the static one and the tile starts flipping once it opens at a
 * size other than 80 pixels. Tiles are kept in a static list, and Reposition lays them out and
 * sizes the canvas after every append and every size change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Xml.Linq;
using System.Windows.Threading;
using AppMarket.Views.UserControls;
using AppMarket.Helpers;
using Microsoft.Phone.Tasks;
namespace AppMarket.Views.UserControls
{
    //一级页面图片集合
    public partial class ImageListControl : UserControl
    {
        //项目对象集合
        #region fields
        public static List<HubTile> m_items = new List<HubTile>();

        /// <summary>
        /// Images keyed by tile id that the Loaded handler in AppendItem swaps in as tile fronts;
        /// ids with no entry keep their static image and stay collapsed.
        /// </summary>
        public static Dictionary<int,BitmapImage> RandomImageDic=new Dictionary<int,BitmapImage>();

        //磁贴是否第一次加载
        private static Dictionary<int, bool> IsTileFirst = new Dictionary<int, bool>();

        /// <summary>
        /// Signature used both by the public event and by the handler parameter that PlayTileEffect
        /// calls when its animation completes.
        /// </summary>
        public delegate void CategoryClickEventHandler(object sender, CategoryClickEventArgs e);

        /// <summary>
        /// Subscribed by the constructor to HubTileOnClick, so every completed tap animation ends
        /// in that method unless other subscribers are added or it is removed.
        /// </summary>
        public event CategoryClickEventHandler OnCategoryClickEvent;

        #endregion

        //context of current page
        private MainPage mainPage;


        public int tagId { get; set; }
        //international title
        public string title { get; set; }
        //image uri
        public Uri imageUri { get; set; }
        //image uri
        public Uri backImageUri { get; set; }

        /// <summary>
        /// Maps category id to its CategoryItem so PlayTileEffect can rebuild event arguments from
        /// a tile's Tag; a repeated id overwrites the earlier entry.
        /// </summary>
        private Dictionary<int, CategoryItem> m_dictionary = new Dictionary<int, CategoryItem>();
        //image cache
        private Dictionary<int, BitmapImage> TmpRandomImage = new Dictionary<int, BitmapImage>();

        /// <summary>
        /// Creates no tiles; only the MainPage overload fills the grid.
        /// </summary>
        public ImageListControl()
        {
            InitializeComponent();
            // Each resize resizes the scroll viewer and canvas and then lays the tiles out again.
            this.SizeChanged += ImageListControl_SizeChanged;
            // Wiring the control's own handler here means each instance navigates from its own tap
            // animations.
            OnCategoryClickEvent += HubTileOnClick;
        }

        /// <summary>
        /// Chooses a destination from e.nid and, for category ids, from e.nSubCatNum, then
        /// navigates the root frame or opens a browser.
        /// </summary>
        public void HubTileOnClick(object sender, CategoryClickEventArgs e)
    {
            // The 777 id is checked before the sub-category count, so it always goes to its own
            // view whatever nSubCatNum holds.
            if (e.nid ==777)
            {
                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/AppMarket;component/Views/XianShiView.xaml", UriKind.Relative));

                return;

            }


            // Categories with sub-categories open SecondPage with an index from 0 to 3; for
            // example id 20 with 12 sub-categories gives "/SecondPage.xaml?id=0", and an unmapped
            // id gives id=-1.
            if (e.nSubCatNum != 0)
            {
                int nNum;
                switch (e.nid)
                {
                    case (int)CategoryImage.app: nNum = 0; break;
                    case (int)CategoryImage.game: nNum = 1; break;
                    case (int)CategoryImage.chinese: nNum = 2; break;
                    case (int)CategoryImage.bibei: nNum = 3; break;
                    default: nNum = -1; break;
                }
                string strUri = "/SecondPage.xaml?id=" + nNum;
                try
                {
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri(strUri, UriKind.Relative));
                }

                catch (Exception ex)
                { }
                return;
            }
            else
            {
                // From here on nSubCatNum is 0, so the id alone picks the page.
                if (e.nid == (int)CategoryImage.subject)//专题
                {
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/SubjectPage.xaml?pivotItemSelectIndex=1", UriKind.Relative));
                    return;

                }
                if (e.nid == (int)CategoryImage.shoufa)
                {
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/SubjectPage.xaml", UriKind.Relative));
                    return;
                }
                // 99999997 has no enum member but is routed the same way as news.
                if (e.nid == (int)CategoryImage.news || e.nid == 99999997)//新闻
                {
                    try
                    {
                        // WebBrowserTask leaves the app and shows the address in the phone's
                        // browser; any exception from Show is swallowed and the method returns.
                        WebBrowserTask mTask = new WebBrowserTask();
                        mTask.Uri = new Uri("http://www.forum.example/forum-83-1.html", UriKind.Absolute);
                        mTask.Show();

                    }
                    catch (Exception ex)
                    {


                    }
                    return;
                }
                // This branch has no return, but nothing follows the if/else, so the method ends
                // after navigating.
                if (e.nid == (int)CategoryImage.faves)
                {
                    try
                    {
                        (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Views/GuessLike.xaml", UriKind.Relative));

                    }
                    catch (Exception ex) { }
                }

                else
                {
                    int nNum;
                    // Only chinese and bibei have indexes here; for example id 60 with no
                    // sub-categories navigates to "/SecondPage.xaml?id=3".
                    switch (e.nid)
                    {

                        case (int)CategoryImage.chinese: nNum = 2; break;
                        case (int)CategoryImage.bibei: nNum = 3; break;
                        default: nNum = -1; break;
                    }
                    string strUri = "/SecondPage.xaml?id=" + nNum;
                    try
                    {
                        (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri(strUri, UriKind.Relative));
                    }
                    catch (Exception ex)
                    { }
                    return;

                }
            }
        }

        /// <summary>
        /// Values match the ids in GetCateItemsData and the ids compared in every handler below;
        /// 777 has no member and is compared as a literal.
        /// </summary>
        public enum CategoryImage
        {
            bibei = 60,
            chinese = 61,
            game = 1,
            app = 20,
            subject = 444,
            shoufa = 666,
            faves = 99999998,
            news = 99999996
         
        }


        
        /// <summary>
        /// MainPage is stored before loading because AppendItem passes it to each HubTile it
        /// creates.
        /// </summary>
        public ImageListControl(MainPage page)
            : this()
        {
            mainPage = page;

            // Array order sets grid position: index 0 goes left and index 1 right on the first
            // row, so the 777 item at index 2 starts the second row at y = 167.
            LoadDataFromCategory(GetCateItemsData());
        }

        /// <summary>
        /// Returns the fixed eight categories shown on the page; items that set no subcatnum fall
        /// through HubTileOnClick's id checks instead of the SecondPage branch.
        /// </summary>
        private CategoryItem[] GetCateItemsData()
        {
               return new CategoryItem[] { new CategoryItem() {id=20, name = "全部应用", search="20",subcatnum=12},
            new CategoryItem() {id=1, name = "全部游戏", search="1",subcatnum=11},

              new CategoryItem() {name = "限时免费", id = 777, search = "777" },

            new CategoryItem() {id=60, name = "装机必备", search="60",subcatnum=0},
            new CategoryItem() {id=61, name = "中文经典", search="60",subcatnum=0},
            

            new CategoryItem() {id=666, name = "首发",search="666",subcatnum=0},
             new CategoryItem() {id=99999998, name = "猜我喜欢" },
            new CategoryItem() {id=99999996, name = "新闻资讯"}

        };
        }

        /// <summary>
        /// Maps a category id to a bundled image; the icon string and flag are not read.
        /// </summary>
        private BitmapImage GetImageSource(int nid, string strImage, bool bDown)
        {
            if (nid == (int)CategoryImage.bibei)
            {
                return new BitmapImage(new Uri("/Images/bibei.png", UriKind.Relative));
            }
            if (nid == 777)
            {

                return new BitmapImage(new Uri("/Images/XianShi.jpg", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.chinese)
            {
                return new BitmapImage(new Uri("/Images/chinese.png", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.game)
            {
                return new BitmapImage(new Uri("/Images/game.png", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.app)
            {
                return new BitmapImage(new Uri("/Images/app.png", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.subject)
            {
                return new BitmapImage(new Uri("/Images/subjectpng.png", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.shoufa)
            {
                return new BitmapImage(new Uri("/Images/newesttilepng.png", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.faves)
            {
                return new BitmapImage(new Uri("/Images/faves.png", UriKind.Relative));
            }
            if (nid == (int)CategoryImage.news)
            {
                return new BitmapImage(new Uri("/Images/news.png", UriKind.Relative));
            }
            // A null result makes LoadDataFromCategory use the generic category background
            // instead.
            return null;
        }

        /// <summary>
        /// For each item in order, records it in m_dictionary, picks an image and appends a tile,
        /// so tile order follows the array.
        /// </summary>
        private void LoadDataFromCategory(CategoryItem[] items)
        {
            // An empty array adds no tiles and leaves the layout untouched.
            if (items.Length == 0)
            {
                return;
            }
            // One try covers the whole loop, so an exception on an item stops every item after it
            // from being added, while the tiles already appended stay.
            try
            {
                // For this one-dimensional array GetLength(0) equals Length.
                int nCount = items.GetLength(0);
                for (int i = 0; i < nCount; i++)
                {
                    CategoryItem item = items[i];
                    m_dictionary[item.id] = item;

                    // Registering the item before AppendItem matters because a tap on the new tile
                    // looks its id up in m_dictionary.
                    BitmapImage bitmap = GetImageSource(item.id, item.icon, true);
                    if (bitmap == null)
                    {
                        try
                        {
                            bitmap = new BitmapImage(new Uri("/Images/categorybkg.jpg", UriKind.Relative));
                        }
                        catch (Exception e)
                        {

                        }
                    }

                    // The same bitmap becomes both the tile's front and its DynamicBackground,
                    // which is what the Loaded handler's reference check later relies on.
                    AppendItem(item.id, item.name, bitmap);
                }
            }
            catch (Exception e) { }
        }


        /// <summary>
        /// Updates the first tile in the static list whose Tag parses to nid; if none matches,
        /// nothing changes.
        /// </summary>
        public void SetItemData(int nid, string strName, BitmapImage image)
        {
            int nCount = m_items.Count();
            for (int i = 0; i < nCount; i++)
            {
                HubTile tile = m_items[i];
                // Tags are set from an int in AppendItem, so parsing their text yields the id
                // back.
                if (int.Parse(tile.Tag.ToString()) == nid)
                {
                    tile.Title = strName;
                    tile.Source = image;
                    return;
                }
            }
        }
        /// <summary>
        /// Picks an animation from the tap point on the 150-pixel tile: four 55-pixel corner
        /// squares and the centre square from 55 to 115. Taps elsewhere, such as (160, 80) on the
        /// right edge, play nothing and raise no event.
        /// </summary>
        private void PlayTileEffect(HubTile tile,double x,double y , CategoryClickEventHandler handler ,bool isHold=false)
        {
            // Requires the tile's id to have been registered by LoadDataFromCategory; a tile
            // appended directly with an unknown id makes this indexer throw.
            CategoryItem item = m_dictionary[int.Parse(tile.Tag.ToString())];
            // AppendItem's Tap handler sets a fresh PlaneProjection just before calling here, so
            // every animation starts from an untilted tile.
            Projection projection = tile.Projection;

            // Top-right corner: for example a tap at (130, 20) animates RotationX to -10,
            // RotationY to -10 and GlobalOffsetZ to -10 over 200 ms. This block stands alone,
            // ahead of the else-if chain below.
            if (x >115 && x<=170 && y >=0 && y <55)
            {
                // Queues the animation on the dispatcher, so it starts after the current tap
                // handling returns.
                Dispatcher.BeginInvoke(() =>
                {
                    var animations = new List<Timeline>();
                    
                    animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.RotationXProperty, TimeSpan.FromMilliseconds(200)));
                    animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.RotationYProperty, TimeSpan.FromMilliseconds(200)));
                    animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.GlobalOffsetZProperty, TimeSpan.FromMilliseconds(200)));
                    var storyboard= StoryBoardManager.CreateStoryBoard(animations);
                    // Completed fires after the 200 ms; Stop returns the projection to its
                    // starting values unless isHold asks to keep the tilt, and only then is the
                    // handler called.
                    storyboard.Completed += (s1, e1)=> {
                        if (!isHold) (s1 as Storyboard).Stop();
                       
                        // The handler is the event delegate as it was when the tap arrived, so it
                        // is null when nothing is subscribed.
                        if (handler!=null)
                        {
                            handler(tile, new CategoryClickEventArgs(item.name, item.id, item.num, item.search, item.subcatnum));
                        }
                    }
                    ;storyboard.Begin();});
            }
            // Bottom-right corner: RotationX goes to +10 instead of -10, tilting the opposite edge
            // away; the rest of the chain below is else-if, so at most one of these four regions
            // matches.
            if (x >115 && x <= 170 && y > 115 && y <= 170)
            {
                Dispatcher.BeginInvoke(() =>
                    {
                        var animations = new List<Timeline>();
                        animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 10, null, projection, PlaneProjection.RotationXProperty, TimeSpan.FromMilliseconds(200)));
                        animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.RotationYProperty, TimeSpan.FromMilliseconds(200)));
                        animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.GlobalOffsetZProperty, TimeSpan.FromMilliseconds(200)));
                        var storyboard = StoryBoardManager.CreateStoryBoard(animations);
                        storyboard.Completed += (s1, e1) =>
                        {
                            if (!isHold)(s1 as Storyboard).Stop();
                            if (handler != null)
                            {
                                handler(tile, new CategoryClickEventArgs(item.name, item.id, item.num, item.search, item.subcatnum));
                            }
                           
                        };
                    storyboard.Begin(); 

                });
            }

            else if (x >= 0 && x < 55 && y > 115 && y <= 170)
            {
                // Bottom-left corner: both rotations go to +10.
                Dispatcher.BeginInvoke(() =>
                {
                    var animations = new List<Timeline>();
                    animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 10, null, projection, PlaneProjection.RotationXProperty, TimeSpan.FromMilliseconds(200)));
                    animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 10, null, projection, PlaneProjection.RotationYProperty, TimeSpan.FromMilliseconds(200)));
                    animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.GlobalOffsetZProperty, TimeSpan.FromMilliseconds(200)));
                    var storyboard = StoryBoardManager.CreateStoryBoard(animations);
                    storyboard.Completed += (s1, e1) =>
                    {
                        if (!isHold) (s1 as Storyboard).Stop();
                        if (handler != null)
                        {
                            handler(tile, new CategoryClickEventArgs(item.name, item.id, item.num, item.search, item.subcatnum));
                        }

                    };
                    storyboard.Begin();
                });
            }

            else if (x >= 0 && x < 55 && y >= 0 && y < 55)
            {
                    // Top-left corner: RotationX -10 and RotationY +10.
                    Dispatcher.BeginInvoke(() =>
                    {
                        var animations = new List<Timeline>();
                        animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.RotationXProperty, TimeSpan.FromMilliseconds(200)));
                        animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 10, null, projection, PlaneProjection.RotationYProperty, TimeSpan.FromMilliseconds(200)));
                        animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -10, null, projection, PlaneProjection.GlobalOffsetZProperty, TimeSpan.FromMilliseconds(200)));
                        var storyboard = StoryBoardManager.CreateStoryBoard(animations);
                        storyboard.Completed += (s1, e1) =>
                        {
                            if (!isHold)(s1 as Storyboard).Stop();
                            if (handler != null)
                            {
                                handler(tile, new CategoryClickEventArgs(item.name, item.id, item.num, item.search, item.subcatnum));
                            }
                        };
                        storyboard.Begin();
                    });
            }


            else if (x >= 55 && x <= 115 && y >=55 && y <= 115)
            {
                      // Centre square: no rotation; the tile is pushed 40 back along Z with a
                      // one-pixel X and Y offset, reading as a straight press.
                      Dispatcher.BeginInvoke(() =>
                      {
                          var animations = new List<Timeline>();
                          // Each storyboard raises the same CategoryClickEventArgs, so every
                          // region leads to the same navigation and only the motion differs.
                          animations.Add(StoryBoardManager.CreateDoubleAnimation(0, -40, null, projection, PlaneProjection.GlobalOffsetZProperty, TimeSpan.FromMilliseconds(200)));
                          animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 1, null, projection, PlaneProjection.GlobalOffsetYProperty, TimeSpan.FromMilliseconds(200)));
                          animations.Add(StoryBoardManager.CreateDoubleAnimation(0, 1, null, projection, PlaneProjection.GlobalOffsetXProperty, TimeSpan.FromMilliseconds(200)));
                          var storyboard = StoryBoardManager.CreateStoryBoard(animations);
                          storyboard.Completed += (s1, e1) =>
                          {
                              if (!isHold)(s1 as Storyboard).Stop();
                              if (handler != null)
                              {
                                  handler(tile, new CategoryClickEventArgs(item.name, item.id, item.num, item.search, item.subcatnum));
                              }
                          };
                          storyboard.Begin();
                      });
            }
        }
        /// <summary>
        /// 在自己的子元素中加入一个
        /// </summary>
        /// <param name="nid"></param>
        /// <param name="strName"></param>
        /// <param name="image"></param>
        public void AppendItem(int nid, string strName, BitmapImage image)
        {
            // Starts from a fixed 150 by 150 tile frozen in the Collapsed state, so it shows only
            // its static image until a loaded random image expands it.
            var ctrl = new HubTile(this.mainPage, strName);
            ctrl.Width = ctrl.Height = 150;
            ctrl.Title =ctrl.Name= strName;
            ctrl.Tag = nid;
            ctrl.Source = image;
            // DynamicBackground keeps the original static bitmap, while Source may later be
            // replaced; the Loaded and Click handlers compare the two.
            ctrl.DynamicBackground = new ImageBrush() { ImageSource = image };
            ctrl.IsFrozen = true;
            VisualStateManager.GoToState(ctrl, "Collapsed", true);
            // The tap position is relative to the tile, giving the 0 to 150 coordinates
            // PlayTileEffect tests.
            ctrl.Tap += (sender, args) =>
            {
                Point position = args.GetPosition(ctrl);
                double x = position.X;
                double y = position.Y;

                Projection projection = new PlaneProjection();
                ctrl.Projection = projection;
                PlayTileEffect(ctrl, x, y, this.OnCategoryClickEvent,false);
            };
            // Runs on every Loaded, not only the first, so the image checks below repeat each time
            // the tile enters the tree.
            ctrl.Loaded += (s10, e10) => {
                int nID = int.Parse(ctrl.Tag.ToString());
                // Tiles whose id has no random image keep their static image and are left
                // untouched.
                if (RandomImageDic.ContainsKey(nID))
                {
                    // A reference check: true while Source is still the static bitmap placed by
                    // AppendItem, meaning no random image has been shown yet.
                    if (ctrl.Source == ctrl.DynamicBackground.ImageSource)
                        VisualStateManager.GoToState(ctrl, "Collapsed", true);

                    // TmpRandomImage holds the last random image that opened for this id; if
                    // present, work is done only when the URI has changed.
                    if (TmpRandomImage.ContainsKey(nID))
                    {
                        // A matching UriSource means the same image is already on the tile, so the
                        // state and handlers stay as they are.
                        if (RandomImageDic[nID].UriSource != TmpRandomImage[nID].UriSource)
                        {

                            VisualStateManager.GoToState(ctrl, "Collapsed", true);

                            // The new image is shown at once, but the tile stays collapsed and
                            // frozen until ImageOpened confirms it loaded.
                            BitmapImage backblockimage = RandomImageDic[nID];

                            if (ctrl.Source != backblockimage)
                            {
                                ctrl.Source = backblockimage;
                            }
                            
                            // On failure the tile goes back to Collapsed and stops flipping.
                            backblockimage.ImageFailed += (s11,e11)=> {
                                VisualStateManager.GoToState(ctrl, "Collapsed", true);
                                ctrl.IsFrozen = true;
                            };
                            
                            // The Expanded state and unfreezing happen only here, after the image
                            // has decoded.
                            backblockimage.ImageOpened += (s111, e111) =>
                            {
                                BitmapImage imgbmi = s111 as BitmapImage;
                                        // Both sizes must differ from 80, so an 80 by 120 image is
                                        // still rejected and the tile stays collapsed.
                                        if (  (imgbmi.PixelHeight != 80 && imgbmi.PixelWidth != 80))
                                        {//只有非默认图片才开始动画
                                           
                                            VisualStateManager.GoToState(ctrl, "Expanded", true);
                                            ctrl.IsFrozen = false;
                                            TmpRandomImage[nID] = imgbmi;
                                            // Only the changed-image branch passes the new URI to
                                            // SecondTileHelper.UpdateTile; the first-time branch
                                            // below does not.
                                            SecondTileHelper.UpdateTile(nid, imgbmi.UriSource);
                                            ctrl.Source = imgbmi;
                                        }
                            };
                        }
                    }
                    else
                    {
                        // First random image for this id: shown straight away, with the same open
                        // and fail handling.
                        BitmapImage backblockimage = RandomImageDic[nID];

                        if (ctrl.Source != backblockimage)
                        {
                            ctrl.Source = backblockimage;
                        }
                        backblockimage.ImageFailed += (s111,e111)=> {
                             VisualStateManager.GoToState(ctrl, "Collapsed", true);
                                ctrl.IsFrozen = true;
                        };
                        backblockimage.ImageOpened += (s111, e111) =>
                        {

                           BitmapImage imgbmi = s111 as BitmapImage;

                                if ((imgbmi.PixelHeight != 80 && imgbmi.PixelWidth != 80))
                                {//只有非默认图片才开始动画

                                    VisualStateManager.GoToState(ctrl, "Expanded", true);
                                    ctrl.IsFrozen = false;
                                    TmpRandomImage[nID] = imgbmi;
                                    // Recording the image here makes the next Loaded take the
                                    // compare-URI branch above.
                                    ctrl.Source = imgbmi;
                                }
                           
                        };
                    }
                }
            };

            // Pins the tile to Start, first choosing the target URI: category ids map to indexes 0
            // to 3, others give -1, and titles then override it.
            ctrl.item.Click += (s1, e1) =>
            {
                int nTileID=-1;
                if(nid==(int)CategoryImage.app)
                    nTileID=0;
                   if(nid==(int)CategoryImage.game)
                    nTileID=1;
                   if(nid==(int)CategoryImage.chinese)
                    nTileID=2;
                   if(nid==(int)CategoryImage.bibei)
                    nTileID=3;


                // The title checks below override this URI, so a matching title decides the target
                // even for a category id.
                Uri uri = UriUtility.GetTileUri(nTileID);
                if (ctrl.Title == "猜我喜欢")
                {
                    uri = UriUtility.GetGuessPageUri(nid);

                }

                if (ctrl.Title == "新闻资讯")
                {
                    uri = UriUtility.GetZiXunPageUri();

                }
                if (ctrl.Title == "首发" || ctrl.Title == "专题")
                {
                    if (ctrl.Title == "首发")
                        uri = UriUtility.GetSubjectPageUri((int)CategoryImage.shoufa);
                    if (ctrl.Title == "专题")
                        uri = UriUtility.GetSubjectPageUri((int)CategoryImage.subject);
                }
                if (ctrl.Title == "限时免费")
                {
                    uri = UriUtility.GetXianShiUri();
                }
                // The current Source is treated as a real random image only when neither dimension
                // is 80.
                BitmapImage tmpbmi = ctrl.Source as BitmapImage;
                //尺寸80就是加载失败
                if (tmpbmi.PixelHeight != 80 && tmpbmi.PixelWidth != 80)
                {
                    // back is the original static image and front is whatever Source now shows.
                    Uri back = (ctrl.DynamicBackground.ImageSource as BitmapImage).UriSource;
                    Uri front = tmpbmi.UriSource;

                    // Different URIs pin a tile with both images so the Start tile can flip; equal
                    // ones pin the static image alone.
                    if (back != front)
                    {


                        SecondTileHelper.PinToStart(ctrl.Title, back, string.Empty, string.Empty, front, uri);
                    }
                    else
                    {

                        SecondTileHelper.PinToStart(ctrl.Title, (ctrl.DynamicBackground.ImageSource as BitmapImage).UriSource, uri);
                    }
                }
                else
                {
                    // When the current image is 80 pixels, only the static image is pinned.
                    SecondTileHelper.PinToStart(ctrl.Title, (ctrl.DynamicBackground.ImageSource as BitmapImage).UriSource, uri);
                }
            };
            // Before the menu can open, the pin item is disabled when the matching secondary tile
            // already exists and enabled otherwise.
            ctrl.ManipulationStarted += (sender, args) => {
                // The four category ids use the same 0 to 3 indexes as the Click handler and
                // HubTileOnClick.
                if (nid == (int)CategoryImage.app || nid == (int)CategoryImage.game || nid == (int)CategoryImage.chinese || nid == (int)CategoryImage.bibei)
                {
                    int nTileID = -1;
                    if (nid == (int)CategoryImage.app)
                        nTileID = 0;
                    if (nid == (int)CategoryImage.game)
                        nTileID = 1;
                    if (nid == (int)CategoryImage.chinese)
                        nTileID = 2;
                    if (nid == (int)CategoryImage.bibei)
                        nTileID = 3;

                    if (SecondTileHelper.IsTileExist(nTileID))
                    {
                        ctrl.item.IsEnabled = false;
                        return;
                    }


                    ctrl.item.IsEnabled = true;
                    return;
                }

                if (nid == (int)CategoryImage.subject || nid == (int)CategoryImage.shoufa)
                {
                    int nTileID=-1;
                    // These two use their own numbering, subject as 1 and shoufa as 0, which is
                    // separate from the 0 to 3 used for category tiles.
                    if(nid==(int)CategoryImage.subject)
                        nTileID=1;
                    if(nid==(int)CategoryImage.shoufa)
                        nTileID=0;

                            // A separate existence check covers these two, using their own index
                            // pair.
                            if (SecondTileHelper.IsShouFaOrSubjectTileExist(nTileID))
                            {
                                ctrl.item.IsEnabled = false;
                                return;
                            }

                    ctrl.item.IsEnabled = true;
                    return;
                }
                // The faves tile passes its category id itself to the existence check.
                if (nid == (int)CategoryImage.faves)
                {
                    if (SecondTileHelper.IsGuessTileExist(nid))
                    {
                        ctrl.item.IsEnabled = false;
                        return;
                    }
                    ctrl.item.IsEnabled = true;
                    return;
                }
                // The 777 tile is found by its title; for news ids none of these checks run, so
                // the pin item keeps its current enabled state.
                if ((sender as HubTile).Title == "限时免费")
                {
                    if (SecondTileHelper.IsXianShiTileExist())
                    {
                        ctrl.item.IsEnabled = false;
                        return;
                    }
                    else
                        ctrl.item.IsEnabled = true;
                    
                }
            };

            // The tile must be in m_items before Reposition runs, or it would stay at the canvas
            // origin; the list is static, so every instance shares it.
            m_items.Add(ctrl);
            this.canvas.Children.Add(ctrl);
            // Marks this id's tile as freshly added.
            IsTileFirst[nid] = true;
            
        // Lays out the whole list again after each append, so appending eight tiles runs the
        // layout eight times.
        Reposition();
        }
        #region 可见部分尺寸调整
        /// <summary>
        /// Fills the control with the scroll viewer and the canvas, then lays the tiles out.
        /// </summary>
        private void ImageListControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetLeft(scrollViewer, 0.0);
            Canvas.SetTop(scrollViewer, 0.0);
            scrollViewer.Width = e.NewSize.Width;
            scrollViewer.Height = e.NewSize.Height;

            Canvas.SetLeft(canvas, 0.0);
            Canvas.SetTop(canvas, 0.0);
            canvas.Width = e.NewSize.Width;
            canvas.Height = e.NewSize.Height;
            // MinHeight keeps the canvas at least as tall as the control even after Reposition
            // sets Height to the content height.
            canvas.MinHeight = e.NewSize.Height;

            // Reposition runs last so that its content height replaces the viewport height just
            // given to canvas.Height.
            Reposition();
        }
        #endregion
        //重新调整tile的位置
        private void Reposition()
        {
            // Walks the shared static list, placing tiles in pairs with 15-pixel gaps.
            int nCount = m_items.Count();
            int nHeight = 5, nTop = 2;
            for (int i = 0; i < nCount; i++)
            {
                HubTile ctrl = m_items[i];
                // Even indexes sit at x = 10 and odd ones at x = 175; for example index 3 is the
                // right tile of the second row.
                double value = 10 + (i % 2) * (150 + 15);
                Canvas.SetLeft(ctrl, value);
                Canvas.SetTop(ctrl, nTop);
                ctrl.Width = 150;
                ctrl.Height = 150;
                // nHeight counts rows by growing after each even index, while nTop moves to the
                // next row after each odd index. With 8 tiles, rows start at y = 2, 167, 332 and
                // 497, and nHeight ends at 5 + 4 * 165 = 665.
                if (i % 2 == 0)
                    nHeight += 15 + 150;
                else
                    nTop += 15 + 150;
            }
            // Setting the canvas to the content height lets the scroll viewer scroll once the rows
            // exceed the visible area.
            canvas.Height = nHeight;
        }
    }
}
