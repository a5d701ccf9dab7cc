/*
 * Full-screen image page that takes the image URI from the navigation query string or, after the
 * page has been rebuilt, from its saved page State. When the bitmap opens, a display storyboard
 * plays, and only when it finishes are gesture handlers attached to the image. Those handlers zoom
 * on tap, reset on double tap, move on drag and scale on pinch, all through the shared transform.
 * The back key is cancelled so an exit storyboard can play first. Its Completed handler clears
 * resources, detaches the gestures through Dispose(true) and then navigates back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace AppMarket.Views
{
    public partial class ImageView : PhoneApplicationPage, IDisposable
    {
        #region 属性
        private double initialAngle;
        /// <summary>
        /// ScaleX captured when a pinch starts; each pinch delta scales from this value instead of
        /// compounding on the previous delta.
        /// </summary>
        private double initialScale;

        /// <summary>
        /// 图片加载完成标识
        /// </summary>
        private bool iscompleted = false;

        /// <summary>
        /// 图片加载的URI
        /// </summary>
        private object ImageURIStr;
        #endregion
        public ImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 返回时的显示动画
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            e.Cancel = true; //在播放动画之前，必须取消默认行为
            // A press made while the exit animation plays adds nothing: one Completed leaves.
            if (m_bLeaving)
            {
                return;
            }
            m_bLeaving = true;
            Storyboard sb = Resources["ImgOutAnimation"] as Storyboard;
            sb.Begin();
            // The handler is attached after Begin, but Completed is raised only when the animation
            // ends, so it still runs.
            sb.Completed += new EventHandler((object s1, EventArgs e1) =>
            {
                // Clears the page resources, the storyboards included, and unhooks the gesture
                // handlers before the page is left.
                Resources.Clear();
                Resources = null;
                Dispose(true);

                if (img != null)
                {
                    img = null;
                }

                // With no back entry the default back action was already cancelled, so the page
                // stays as it is.
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            });
        }

        /// <summary>
        /// 保存图片的URI
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // The URI is saved only when leaving forward, because a back navigation removes this
            // page and nothing restores it. The image Source must be a BitmapImage with a
            // UriSource at this point.
            if (e.NavigationMode != NavigationMode.Back)
                this.State["ImageURIStr"] = (img.Source as BitmapImage).UriSource.AbsoluteUri;
        }

        /// <summary>
        /// 获得要显示的图片的URI
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // If App reports the instance was not kept, the query string is tried first, and the
            // saved State is used only as a fallback.
            if (!App.IsApplicationInstancePreserved)
            {
                if (NavigationContext.QueryString.ContainsKey("ImageURIStr"))
                {
                    ImageURIStr = NavigationContext.QueryString["ImageURIStr"];
                    Uri uri = new Uri(ImageURIStr.ToString());
                    img.Source = new BitmapImage { UriSource = uri };

                    img.ImageOpened += new EventHandler<RoutedEventArgs>(img_ImageOpened);
                    // Marks the image as set so the State fallback below is skipped on this visit.
                    iscompleted = true;
                }
                // The key is removed once it has been read, so the saved URI is used only once.
                if (!iscompleted && this.State.ContainsKey("ImageURIStr") && this.State.TryGetValue("ImageURIStr", out ImageURIStr))
                {
                    this.State.Remove("ImageURIStr");
                    Uri uri = new Uri(ImageURIStr.ToString());
                    img.Source = new BitmapImage { UriSource = uri };

                    img.ImageOpened += new EventHandler<RoutedEventArgs>(img_ImageOpened);
                }
            }
            else
            {
                // A page that comes back with its instance (NavigationMode.Back) keeps its image and
                // handlers.
                if (NavigationContext.QueryString.ContainsKey("ImageURIStr") && e.NavigationMode != NavigationMode.Back)
                {
                    ImageURIStr = NavigationContext.QueryString["ImageURIStr"];
                    Uri uri = new Uri(ImageURIStr.ToString());
                    img.Source = new BitmapImage { UriSource = uri };

                    img.ImageOpened += new EventHandler<RoutedEventArgs>(img_ImageOpened);
                }
            }
        }

        /// <summary>
        /// The handlers are attached only after the display animation completes, so gestures cannot
        /// change the transform while it plays.
        /// </summary>
        private void img_ImageOpened(object sender, RoutedEventArgs e)
        {
            Storyboard sb = Resources["ImgDisplayAnimation"] as Storyboard;
            sb.Begin();
            sb.Completed += new EventHandler((object s1, EventArgs e1) =>
            {
                AddGesture();
            });
        }

        /// <summary>
        /// 通过手势处理触屏事件
        /// </summary>
        #region GestureListener回调
        private void AddGesture()
        {
            // All gesture events below act on the single `transform` of the image.
            var listener = GestureService.GetGestureListener(img);
            listener.Tap += new EventHandler<GestureEventArgs>(OnTap);
            listener.DoubleTap += new EventHandler<GestureEventArgs>(OnDoubleTap);
            listener.DragDelta += new EventHandler<DragDeltaGestureEventArgs>(OnDragDelta);
            listener.PinchStarted += new EventHandler<PinchStartedGestureEventArgs>(OnPinchStarted);
            listener.PinchDelta += new EventHandler<PinchGestureEventArgs>(OnPinchDelta);
        }

        private void OnTap(object sender, GestureEventArgs e)
        {
            // Each tap recentres the image and grows each axis by 0.2 while it is at most 3.0. For
            // example, 2.9 becomes 3.1, and later taps leave it there.
            transform.TranslateX = transform.TranslateY = 0.0;
            if (transform.ScaleX <= 3.0)
            {
                transform.ScaleX += 0.2;
            }
            if (transform.ScaleY <= 3.0)
            {
                transform.ScaleY += 0.2;
            }
        }

        private void OnDoubleTap(object sender, GestureEventArgs e)
        {
            // The reset happens only when both axes are already at 1.5 or more. At a smaller zoom
            // a double tap does nothing.
            if (transform.ScaleX >= 1.5 && transform.ScaleY >= 1.5)
            {
                transform.TranslateX = transform.TranslateY = 0.0;
                transform.ScaleX = transform.ScaleY = 1.0;
            }
        }

        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // Drag deltas build up with no bounds, so the image can be moved off screen until a
            // tap or double tap resets the translation.
            transform.TranslateX += e.HorizontalChange;
            transform.TranslateY += e.VerticalChange;
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Only ScaleX is stored, because every handler here sets both axes to the same value.
            initialScale = transform.ScaleX;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            // There is no clamp here, unlike tap. For example, a start scale of 1.2 and a distance
            // ratio of 1.5 give 1.8 on both axes.
            transform.ScaleX = transform.ScaleY = initialScale * e.DistanceRatio;
        }
        #endregion
        #region 垃圾资源清理

        private bool disposed = false;
        private bool m_bLeaving = false;
        /// <summary>
        /// The finalizer path passes false, so it only sets the flag and leaves the gesture
        /// listener alone.
        /// </summary>
        ~ImageView()
        {
            Dispose(false);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Makes repeated calls harmless; the back-key handler and Dispose() can both reach
            // here.
            if (disposed)
                return;

            if (disposing)
            {
                var listener = GestureService.GetGestureListener(img);
                if (listener != null)
                {
                    listener.Tap -= OnTap;
                    listener.DoubleTap -= OnDoubleTap;
                    listener.DragDelta -= OnDragDelta;
                    listener.PinchStarted -= OnPinchStarted;
                    listener.PinchDelta -= OnPinchDelta;
                }
            }

            disposed = true;

        }

        public void Dispose()
        {
            Dispose(true);
            // Once the handlers are detached, the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
#endregion

    }
}
