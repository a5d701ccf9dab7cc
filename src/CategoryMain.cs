/*
 * Shows a grid of category tiles that come from a category request, and switches between a
 * progress bar, an error message and the tile list. It also turns tile taps into events. A host
 * calls InitCategoryPage to build the layout, then FlushData, which sets the loading state and
 * asks CategoryRequestManager for categories, passing this object as the callback.
 * OnRequestCompleted and OnRequestError hand their work to the UI thread through Dispatcher.
 * Completion fills m_dictionary and the tile list, using cached icons from isolated storage and
 * starting downloads for icons that are missing. Each finished download rescans m_dictionary and
 * refreshes every tile whose icon now loads, and CategoryImageListControl clicks are routed by id
 * to one of four events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;

namespace AppMarket
{
    public class CategoryMain : Canvas, IRequestCategoryCallback, IDownloadFileCallback
    {
        public delegate void ClickEventHandler(object sender, CategoryClickEventArgs e );
        public delegate void SearchEventHandler(object sender, EventArgs e);
        public delegate void GuessLikeHandler(object sender, EventArgs e);
        public delegate void NewClickHandler(object sender, EventArgs e);

        public event ClickEventHandler OnClickEvent;
        public event SearchEventHandler OnSearchEvent;
        public event GuessLikeHandler OnGuessLike;
        public event NewClickHandler OnNewClick;

        /// <summary>
        /// Maps category id to its item, so that tile clicks and icon refreshes can recover the
        /// item's fields; a later item with the same id replaces the earlier one.
        /// </summary>
        private Dictionary<int, CategoryItem> m_dictionary = new Dictionary<int, CategoryItem>();
        private TextBlock                   m_text      = new TextBlock();
        private ProgressBar                 m_progBar   = new ProgressBar();
        private CategoryImageListControl    m_imageListControl = new CategoryImageListControl();        
        /// <summary>
        /// Starts as RequestEnum_Unkown, so the first FlushData call sends a request; SetState is
        /// the only method that changes this field.
        /// </summary>
        private RequestEnum                 m_enum = RequestEnum.RequestEnum_Unkown;

        public CategoryMain()
        {
            m_imageListControl.OnClickEvent += new CategoryImageListControl.ClickEventHandler(this.CategoryList_OnClickEvent);

            // Creates the folder that GetImageSource reads icons from and that downloads write
            // into, before any load is attempted.
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            isf.CreateDirectory("category_image2");
        }

        /// <summary>
        /// Routes a tile click by its id: the reserved ids raise the search, guess-like or news
        /// events (99999997 and 99999996 both raise OnNewClick), and any other id is looked up in
        /// m_dictionary and raised as OnClickEvent with that category's fields.
        /// </summary>
        void CategoryList_OnClickEvent(object sender, ImageListClickEventArgs e)
        {
            if (e.m_nid == 99999999)    // Search Something
            {
                OnSearchEvent(this, e);
            }
            else if (e.m_nid == 99999998)       // Guess Like Something
            {
                OnGuessLike(this, e);
            }
            else if (e.m_nid == 99999997)
            {
                OnNewClick(this, e);
            }
            else if (e.m_nid == 99999996)       // News
            {
                OnNewClick(this, e);
            }            
            else
            {
                CategoryItem category = m_dictionary[e.m_nid];
                if (category != null)
                {
                    OnClickEvent(this, new CategoryClickEventArgs(category.name, category.id, category.num, category.search, category.subcatnum));
                }
            }
        }

        /// <summary>
        /// Records the state and sets visibility from it: the progress bar shows and spins only
        /// while loading, and the tile list shows only when complete. Unkown and every other state
        /// (Error) hide the list and show a gray message instead. For those error states the
        /// message grows from zero to full size on both axes over 400 ms.
        /// </summary>
        private void SetState( RequestEnum value )
        {
            m_enum = value;
            bool bError = false;

            if (value == RequestEnum.RequestEnum_Loading)
            {
                m_progBar.IsIndeterminate = true;
                m_progBar.Visibility = Visibility.Visible;
            }
            else
            {
                m_progBar.IsIndeterminate = false;
                m_progBar.Visibility = Visibility.Collapsed;
            }
            
            m_text.Visibility = Visibility.Collapsed;

            if (value == RequestEnum.RequestEnum_Loading)
            {
                m_imageListControl.Visibility = Visibility.Collapsed;
                m_text.Visibility = Visibility.Collapsed;
            }
            else if (value == RequestEnum.RequestEnum_Complete)
            {
                m_text.Visibility = Visibility.Collapsed;
                m_imageListControl.Visibility = Visibility.Visible;
            }
            else if (value == RequestEnum.RequestEnum_Unkown)
            {
                m_imageListControl.Visibility = Visibility.Collapsed;
                m_text.Text = "未知错误";
                bError = true;
            }
            else
            {
                m_imageListControl.Visibility = Visibility.Collapsed;
                m_text.Text = "连接服务器错误";
                bError = true;
            }

            if (bError)
            {
                m_text.Visibility = Visibility.Visible;

                Storyboard story = new Storyboard();

                DoubleAnimation xAnimation = new DoubleAnimation();
                DoubleAnimation yAnimation = new DoubleAnimation();

                xAnimation.From = 0;
                xAnimation.To   = 1;

                yAnimation.From = 0;
                yAnimation.To = 1;

                xAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));
                yAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));

                // Requires InitLayout to have installed a TransformGroup whose first child is a
                // ScaleTransform; the cast depends on that structure.
                ScaleTransform tScale = (ScaleTransform)((TransformGroup)m_text.RenderTransform).Children[0];

                Storyboard.SetTarget(xAnimation, tScale);
                Storyboard.SetTarget(yAnimation, tScale);

                Storyboard.SetTargetProperty(xAnimation, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(yAnimation, new PropertyPath(ScaleTransform.ScaleYProperty));

                story.Children.Add(xAnimation);
                story.Children.Add(yAnimation);

                story.Begin();

                // Stop removes the animated values, and the ScaleTransform's base ScaleX and
                // ScaleY are 1, so the message stays at full size after the animation.
                story.Completed += delegate(object s, EventArgs e1)
                {
                    story.Stop();
                };
            }
        }

        /// <summary>
        /// Adds the message text, the progress bar and the tile list to the canvas in that order,
        /// so the tile list is drawn on top where they overlap. The list takes the canvas's current
        /// Height and Width here, and CategoryPage_SizeChanged keeps it in step afterwards.
        /// </summary>
        private void InitLayout()
        {
            Canvas.SetLeft( m_text, 10 );
            Canvas.SetTop( m_text, 0 );
            m_text.HorizontalAlignment = HorizontalAlignment.Center;
            m_text.FontStyle = FontStyles.Italic;
            m_text.FontSize = 30;
            m_text.MinWidth = 0;

            m_text.Foreground = new SolidColorBrush(Colors.Gray);
            m_text.Visibility = System.Windows.Visibility.Collapsed;

            Children.Add( m_text );

            // Create a transform group.
            TransformGroup  tGroup = new TransformGroup();
            // SetState's error animation reaches the scale through this group at index 0, so the
            // ScaleTransform must remain its first child.
            m_text.RenderTransform = tGroup;

            // Create a scale transform.
            ScaleTransform tScale = new ScaleTransform();
            tGroup.Children.Add(tScale);

            Canvas.SetLeft(m_progBar, 0);
            Canvas.SetTop(m_progBar, 10);
            m_progBar.Width = 480;
            m_progBar.Height = 20;
            Children.Add(m_progBar);

            Canvas.SetLeft(m_imageListControl, 0);
            Canvas.SetTop(m_imageListControl, 0);
            m_imageListControl.Height = this.Height;
            m_imageListControl.Width = this.Width;
            Children.Add(m_imageListControl);
        }

        /// <summary>
        /// Moves to the UI thread, where the bitmaps and the tile list are used. It ignores which
        /// file finished and retries every category's icon, passing false so that an icon that is
        /// still missing does not start another download.
        /// </summary>
        void IDownloadFileCallback.OnDownloadComplete(string strURL, string strFileName)
        {
            Dispatcher.BeginInvoke
            (
                delegate()
                {                    
                    {
                        var enumerator = m_dictionary.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            BitmapImage bitmap = GetImageSource(enumerator.Current.Value.id, enumerator.Current.Value.icon, false);
                            if (bitmap != null)
                            {
                                m_imageListControl.SetItemData(enumerator.Current.Value.id.ToString(), enumerator.Current.Value.name, bitmap);
                            }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// A failed download leaves each tile with whatever image it already has.
        /// </summary>
        void IDownloadFileCallback.OnDownloadFailed(string strURL, string strFileName)
        {
        }

        /// <summary>
        /// Loads an icon from category_image2/&lt;icon&gt; in isolated storage. A file that decodes
        /// to zero width or height is deleted and null is returned, so a later call with bDown set
        /// can fetch it again. A missing or unreadable file lands in the catch, which starts a
        /// download to the same path (with this object as callback) when bDown is true, and then
        /// returns null.
        /// </summary>
        private BitmapImage GetImageSource(int nId, string strImage, bool bDown)
        {
            BitmapImage image = new BitmapImage();
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            String fileName = "category_image2/" + strImage;

            try
            {
                 using Stream stream = isf.OpenFile(fileName, System.IO.FileMode.Open);
                 image.SetSource(stream);

                 if( image.PixelHeight == 0 || image.PixelWidth == 0 )
                 {
                     // The stream is closed before DeleteFile, because the file cannot be deleted
                     // while it is still open.
                     stream.Close();
                     isf.DeleteFile(fileName);
                     image = null;
                 }
            }
            catch( Exception )
            {
                if (bDown)
                {
                    Helper.DownloadFile("http://catalog.example/myapp/cateimg/" + strImage, fileName, this);
                }

                image = null;
            }

            return image;
        }

        /// <summary>
        /// Registers each category and appends a tile, falling back to the bundled categorybkg.png
        /// when the cached icon is absent. bDown is true here, so missing icons are downloaded and
        /// later swapped in by OnDownloadComplete. Three fixed tiles follow, with the reserved ids
        /// 99999998, 99999996 and 99999999 handled in CategoryList_OnClickEvent.
        /// </summary>
        private void LoadDataFromCategory( CategoryItem[] items )
        {
            try
            {
                int nCount = items.GetLength(0);
                for (int i = 0; i < nCount; i++)
                {
                    CategoryItem item = items[i];
                    m_dictionary[item.id] = item;
                    
                    ImageSource source = GetImageSource(item.id, item.icon, true);
                    if (source == null)
                    {
                        try
                        {
                            source = new BitmapImage(new Uri("/Images/categorybkg.png", UriKind.Relative));
                        }
                        catch( Exception )
                        {
                            // do nothing.
                        }
                    }

                    m_imageListControl.AppendItem(item.id.ToString(), item.name, source );
                }

                //设置猜我喜欢，新闻咨询, 找我想要外形
                {
                    m_imageListControl.AppendItem("99999998", "猜我喜欢", new BitmapImage(new Uri("/Images/faves.jpg", UriKind.Relative)));
                    m_imageListControl.AppendItem("99999996", "新闻资讯", new BitmapImage(new Uri("/Images/news.png", UriKind.Relative)));
                    m_imageListControl.AppendItem("99999999", "找我想要", new BitmapImage(new Uri("/Images/search.png", UriKind.Relative)));
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Must run before any error state is set, because SetState's animation needs the transform
        /// built by InitLayout; hooking SizeChanged keeps the tile list the same size as the
        /// canvas.
        /// </summary>
        public void InitCategoryPage()
        {
            // Initialize Layout
            InitLayout();

            SizeChanged += new SizeChangedEventHandler(CategoryPage_SizeChanged);
        }

        /// <summary>
        /// Sends a request only from Unkown or Error, so calls made while loading or after
        /// completion do nothing. The result comes back through OnRequestCompleted or
        /// OnRequestError.
        /// </summary>
        public void FlushData()
        {
            if (m_enum == RequestEnum.RequestEnum_Unkown || m_enum == RequestEnum.RequestEnum_Error)
            {
                SetState(RequestEnum.RequestEnum_Loading);
                CategoryRequestManager.GetInstance().RequestCategory("2.0", 0, this);
            }
        }

        void CategoryPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetLeft(m_imageListControl, 0);
            Canvas.SetTop(m_imageListControl, 0);
            m_imageListControl.Height = e.NewSize.Height;
            m_imageListControl.Width = e.NewSize.Width;
        }

        #region Request Callback Function
        /// <summary>
        /// Setting Error on the UI thread shows the message and lets the next FlushData call retry.
        /// </summary>
        public void OnRequestError( string strVersion, int nCategoryID, Exception e )
        {
            Dispatcher.BeginInvoke
            (
                delegate()
                {
                    SetState(RequestEnum.RequestEnum_Error);
                }
            );
        }

        /// <summary>
        /// Results are applied only while the state is still Loading, so a result arriving in any
        /// other state is dropped. Complete is set before the tiles are appended, so the list is
        /// already visible as they are added.
        /// </summary>
        public void OnRequestCompleted(string strVersion, int nCategoryID, CategoryItem[] items)
        {       
            Dispatcher.BeginInvoke
            (
                delegate()
                {

                    if (m_enum == RequestEnum.RequestEnum_Loading)
                    {
                        SetState(RequestEnum.RequestEnum_Complete);

                        // complete RequestEnum.RequestEnum_Complete
                        {
                            LoadDataFromCategory(items);
                        }
                    }
                }
            );
        }
        #endregion
    }
}
