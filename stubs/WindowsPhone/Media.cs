// Stand-in for the Windows Phone 7.1 SDK: System.Windows.Media, .Animation and .Imaging. Brushes,
// transforms and projections hold their values; a storyboard sets its animations' end values and
// raises Completed through the dispatcher; a bitmap reads its image (from the install folder, a
// stream or over HTTP) only for its size and to raise ImageOpened or ImageFailed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public enum AlignmentX { Left, Center, Right }
    public enum AlignmentY { Top, Center, Bottom }
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public static bool operator ==(Color a, Color b) { return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color && (Color)o == this; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
        public byte A { get; set; }
        public byte B { get; set; }
        public byte G { get; set; }
        public byte R { get; set; }
    }

    public sealed class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public sealed class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
    }

    public abstract class Brush : DependencyObject
    {
        /// <summary>
        /// Opacity starts at 0 here, while Silverlight brushes default to 1, so a brush built in
        /// code is fully opaque there.
        /// </summary>
        public double Opacity { get; set; }
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public abstract class TileBrush : Brush
    {
        public AlignmentX AlignmentX { get; set; }
        public AlignmentY AlignmentY { get; set; }
        public Stretch Stretch { get; set; }
    }

    public sealed class ImageBrush : TileBrush
    {
        ImageSource m_source;
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public ImageBrush() { }
        public ImageSource ImageSource
        {
            get { return m_source; }
            set
            {
                m_source = value;
                Imaging.BitmapImage.WhenShown(value, () => m_source, ok =>
                {
                    if (ok && ImageOpened != null) ImageOpened(this, new RoutedEventArgs());
                    if (!ok && ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs());
                });
            }
        }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    [ContentProperty("GradientStops")]
    public sealed class LinearGradientBrush : Brush
    {
        public LinearGradientBrush() { GradientStops = new List<GradientStop>(); }
        public List<GradientStop> GradientStops { get; private set; }
        public Point StartPoint { get; set; }
        /// <summary>
        /// EndPoint starts at (0,0) here, while Silverlight's LinearGradientBrush defaults it to
        /// (1,1), the lower right corner.
        /// </summary>
        public Point EndPoint { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public abstract class GeneralTransform : DependencyObject
    {
        /// <summary>
        /// Returns the point unchanged for every transform, while Silverlight applies the transform
        /// to it.
        /// </summary>
        public Point Transform(Point point) { return point; }
    }

    public abstract class Transform : GeneralTransform
    {
    }

    public sealed class MatrixTransform : Transform
    {
    }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Clr("ScaleX", typeof(CompositeTransform));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Clr("ScaleY", typeof(CompositeTransform));
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Clr("TranslateX", typeof(CompositeTransform));
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Clr("TranslateY", typeof(CompositeTransform));
        public CompositeTransform() { ScaleX = 1; ScaleY = 1; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double Rotation { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
    }

    public sealed class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Clr("ScaleX", typeof(ScaleTransform));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Clr("ScaleY", typeof(ScaleTransform));
        public ScaleTransform() { ScaleX = 1; ScaleY = 1; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Clr("X", typeof(TranslateTransform));
        public static readonly DependencyProperty YProperty = DependencyProperty.Clr("Y", typeof(TranslateTransform));
        public TranslateTransform() { }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public sealed class TransformCollection : PresentationFrameworkCollection<Transform> { }

    [ContentProperty("Children")]
    public sealed class TransformGroup : Transform
    {
        public TransformGroup() { Children = new TransformCollection(); }
        public TransformCollection Children { get; set; }
    }

    public abstract class Projection : DependencyObject
    {
    }

    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty GlobalOffsetXProperty = DependencyProperty.Clr("GlobalOffsetX", typeof(PlaneProjection));
        public static readonly DependencyProperty GlobalOffsetYProperty = DependencyProperty.Clr("GlobalOffsetY", typeof(PlaneProjection));
        public static readonly DependencyProperty GlobalOffsetZProperty = DependencyProperty.Clr("GlobalOffsetZ", typeof(PlaneProjection));
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Clr("RotationX", typeof(PlaneProjection));
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Clr("RotationY", typeof(PlaneProjection));
        public static readonly DependencyProperty RotationZProperty = DependencyProperty.Clr("RotationZ", typeof(PlaneProjection));
        public PlaneProjection() { }
        public double CenterOfRotationX { get; set; }
        public double CenterOfRotationY { get; set; }
        public double GlobalOffsetX { get; set; }
        public double GlobalOffsetY { get; set; }
        public double GlobalOffsetZ { get; set; }
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
    }

    public abstract class CacheMode : DependencyObject { }
    public sealed class BitmapCache : CacheMode { }
    public abstract class Geometry : DependencyObject { }
    public sealed class RectangleGeometry : Geometry { public Rect Rect { get; set; } }

    /// <summary>Walks the element tree: panel children, content, items, popup child.</summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            UIElement e = reference as UIElement;
            return e == null ? null : e.VisualChildren().ElementAtOrDefault(childIndex);
        }
        public static int GetChildrenCount(DependencyObject reference)
        {
            UIElement e = reference as UIElement;
            return e == null ? 0 : e.VisualChildren().Count();
        }
        public static DependencyObject GetParent(DependencyObject reference)
        {
            UIElement e = reference as UIElement;
            return e == null ? null : e.m_parent;
        }
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point p, UIElement subtree)
        {
            // Always empty here, while Silverlight returns the elements under the point, topmost
            // first.
            return Enumerable.Empty<UIElement>();
        }
    }
}

namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }
    public enum FillBehavior { HoldEnd, Stop }

    public interface IEasingFunction
    {
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
    }
    public sealed class CircleEase : EasingFunctionBase { }
    public sealed class SineEase : EasingFunctionBase { }
    public sealed class ExponentialEase : EasingFunctionBase { public double Exponent { get; set; } }
    public sealed class QuadraticEase : EasingFunctionBase { }
    public sealed class CubicEase : EasingFunctionBase { }
    public sealed class BackEase : EasingFunctionBase { public double Amplitude { get; set; } }

    public struct RepeatBehavior
    {
        public static RepeatBehavior Forever { get { return new RepeatBehavior { IsForever = true }; } }
        public bool IsForever { get; private set; }
    }

    public abstract class Timeline : DependencyObject
    {
        public event EventHandler Completed;
        public TimeSpan? BeginTime { get; set; }
        public Duration Duration { get; set; }
        public FillBehavior FillBehavior { get; set; }
        public bool AutoReverse { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        /// <summary>
        /// SpeedRatio starts at 0 here, while Silverlight defaults it to 1.
        /// </summary>
        public double SpeedRatio { get; set; }

        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }

        /// <summary>The value the animation leaves on its target, or null if it leaves none.</summary>
        internal virtual object EndValue { get { return null; } }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public DoubleAnimation() { }
        public IEasingFunction EasingFunction { get; set; }
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        /// <summary>
        /// Only To or From counts here, so a By-only animation leaves nothing and a From-only one
        /// leaves From. Silverlight adds By to the start value, and it takes a From-only animation
        /// back to the property's base value.
        /// </summary>
        internal override object EndValue { get { return To.HasValue ? (object)To.Value : From; } }
    }

    [ContentProperty("KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleAnimationUsingKeyFrames() { KeyFrames = new List<DoubleKeyFrame>(); }
        public List<DoubleKeyFrame> KeyFrames { get; private set; }
        internal override object EndValue { get { return KeyFrames.Count == 0 ? null : (object)KeyFrames.Last().Value; } }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public double Value { get; set; }
        public KeyTime KeyTime { get; set; }
    }
    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame { public IEasingFunction EasingFunction { get; set; } }
    public sealed class LinearDoubleKeyFrame : DoubleKeyFrame { }
    public sealed class DiscreteDoubleKeyFrame : DoubleKeyFrame { }

    [ContentProperty("KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectAnimationUsingKeyFrames() { KeyFrames = new List<ObjectKeyFrame>(); }
        public List<ObjectKeyFrame> KeyFrames { get; private set; }
        internal override object EndValue { get { return KeyFrames.Count == 0 ? null : KeyFrames.Last().Value; } }
    }
    public abstract class ObjectKeyFrame : DependencyObject
    {
        public object Value { get; set; }
        public KeyTime KeyTime { get; set; }
    }
    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }
        public static KeyTime FromTimeSpan(TimeSpan t) { return new KeyTime { TimeSpan = t }; }
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline> { }

    /// <summary>Begin leaves each animation's end value on its target and raises Completed through
    /// the dispatcher once the storyboard's time would have passed (no frames are drawn).</summary>
    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        internal FrameworkElement Owner; // the element whose resources hold it, for TargetName
        int m_run;

        public Storyboard() { Children = new TimelineCollection(); }
        public TimelineCollection Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.Attached["Storyboard.Target"] = target; }
        public static void SetTargetName(Timeline element, string name) { element.Attached["Storyboard.TargetName"] = name; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.Attached["Storyboard.TargetProperty"] = path; }
        public static string GetTargetName(Timeline element) { object v; return element.Attached.TryGetValue("Storyboard.TargetName", out v) ? v as string : null; }

        public void Begin()
        {
            int run = ++m_run;
            foreach (Timeline t in Children)
            {
                // A child that fails is skipped silently here, while Silverlight's Begin throws,
                // for example when a TargetName cannot be resolved.
                try { Apply(t); }
                catch (Exception) { }
            }
            // Completed is raised even under RepeatBehavior.Forever, which never completes in
            // Silverlight. FillBehavior.Stop and AutoReverse are not honoured either, so the end
            // value stays set.
            System.Windows.Threading.Dispatcher.UI.BeginInvoke(() =>
            {
                if (run != m_run) return;
                foreach (Timeline t in Children) t.RaiseCompleted();
                RaiseCompleted();
            });
        }

        /// <summary>
        /// Stop only drops the pending Completed here, while Silverlight's Stop also returns the
        /// animated properties to their values from before Begin.
        /// </summary>
        public void Stop() { m_run++; }
        /// <summary>
        /// Pause, Resume and SkipToFill do nothing here, while Silverlight halts the storyboard,
        /// continues it or jumps to its fill values.
        /// </summary>
        public void Pause() { }
        public void Resume() { }
        public void SkipToFill() { }

        object Lookup(Timeline t, string key)
        {
            object v;
            if (t.Attached.TryGetValue(key, out v)) return v;
            return Attached.TryGetValue(key, out v) ? v : null;
        }

        void Apply(Timeline t)
        {
            object end = t.EndValue;
            PropertyPath path = Lookup(t, "Storyboard.TargetProperty") as PropertyPath;
            if (end == null || path == null) return;
            object target = Lookup(t, "Storyboard.Target");
            string name = Lookup(t, "Storyboard.TargetName") as string;
            if (target == null && name != null && Owner != null) target = Owner.FindName(name);
            if (target == null) return;
            SetPath(target, path, end);
        }

        /// <summary>Sets a property path such as "(UIElement.RenderTransform).(CompositeTransform.TranslateX)".</summary>
        internal static void SetPath(object target, PropertyPath path, object value)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            string p = path.Path ?? "";
            for (int i = 0; i <= p.Length; i++)
            {
                if (i == p.Length || (p[i] == '.' && depth == 0)) { parts.Add(p.Substring(start, i - start)); start = i + 1; }
                else if (p[i] == '(') depth++;
                else if (p[i] == ')') depth--;
            }
            for (int i = 0; i < parts.Count && target != null; i++)
            {
                string part = parts[i].Trim('(', ')');
                int index;
                if (int.TryParse(part, out index) && path.Parameters != null && index < path.Parameters.Length)
                    part = path.Parameters[index] is DependencyProperty ? ((DependencyProperty)path.Parameters[index]).Name : Convert.ToString(path.Parameters[index]);
                string owner = part.Contains('.') ? part.Substring(0, part.LastIndexOf('.')) : null;
                string prop = part.Substring(part.LastIndexOf('.') + 1);
                PropertyInfo pi = target.GetType().GetProperty(prop);
                if (i < parts.Count - 1) { target = pi == null ? null : pi.GetValue(target); continue; }
                if (pi != null && pi.CanWrite) pi.SetValue(target, Xaml.XamlLoader.ConvertTo(value, pi.PropertyType));
                else if (target is DependencyObject && owner != null) ((DependencyObject)target).Attached[owner + "." + prop] = value;
            }
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public abstract class BitmapSource : ImageSource
    {
        public void SetSource(Stream streamSource)
        {
            // Only the size is read here, while Silverlight also decodes the pixels.
            ReadSize(streamSource);
        }

        internal bool ReadSize(Stream s)
        {
            // PNG: width and height in the IHDR chunk; JPEG: the first SOF marker
            byte[] head = new byte[24];
            int n = s.Read(head, 0, head.Length);
            if (n >= 24 && head[0] == 0x89 && head[1] == (byte)'P')
            {
                PixelWidth = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
                PixelHeight = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
                return true;
            }
            if (n >= 2 && head[0] == 0xFF && head[1] == 0xD8)
            {
                MemoryStream all = new MemoryStream();
                all.Write(head, 0, n);
                s.CopyTo(all);
                byte[] b = all.ToArray();
                for (int i = 2; i + 8 < b.Length; )
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte m = b[i + 1];
                    if (m >= 0xC0 && m <= 0xC3) { PixelHeight = (b[i + 5] << 8) | b[i + 6]; PixelWidth = (b[i + 7] << 8) | b[i + 8]; return true; }
                    i += 2 + ((b[i + 2] << 8) | b[i + 3]);
                }
            }
            return false;
        }

        public int PixelHeight { get; internal set; }
        public int PixelWidth { get; internal set; }
    }

    public sealed class DownloadProgressEventArgs : EventArgs
    {
        public int Progress { get; set; }
    }

    /// <summary>An image from the install folder or the network: it is read for its size, and
    /// ImageOpened or ImageFailed is raised on the UI thread.</summary>
    public sealed class BitmapImage : BitmapSource
    {
        Uri m_uri;
        bool? m_done;
        readonly List<Action<bool>> m_waiting = new List<Action<bool>>();

        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<RoutedEventArgs> ImageOpened;

        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        /// <summary>
        /// CreateOptions is ignored, and the fetch starts as soon as UriSource is set. Silverlight
        /// with DelayCreation waits until the image is needed.
        /// </summary>
        public BitmapCreateOptions CreateOptions { get; set; }

        public Uri UriSource
        {
            get { return m_uri; }
            set
            {
                m_uri = value;
                m_done = null;
                if (value == null) return;
                Uri uri = value;
                new Thread(() => Fetch(uri)) { IsBackground = true }.Start(); // its own thread: a blocking fetch must not starve the pool the replies come back on
            }
        }

        void Fetch(Uri uri)
        {
            bool ok;
            try
            {
                if (uri.IsAbsoluteUri && (uri.Scheme == "http" || uri.Scheme == "https"))
                {
#pragma warning disable SYSLIB0014
                    using (WebResponse r = WebRequest.Create(uri).GetResponse())
#pragma warning restore SYSLIB0014
                    using (Stream s = r.GetResponseStream())
                    {
                        MemoryStream m = new MemoryStream();
                        s.CopyTo(m);
                        m.Position = 0;
                        ok = ReadSize(m);
                    }
                }
                else
                {
                    string path = uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString;
                    path = path.Replace("/AppMarket;component/", "").TrimStart('/');
                    if (File.Exists(path))
                        using (Stream s = File.OpenRead(path)) { ReadSize(s); ok = true; }
                    else ok = false;
                }
            }
            catch (Exception) { ok = false; }
            System.Windows.Threading.Dispatcher.UI.BeginInvoke(() => Done(uri, ok));
        }

        void Done(Uri uri, bool ok)
        {
            if (uri != m_uri) return;
            m_done = ok;
            if (ok)
            {
                // Raised once here, at 100 and only on success, while Silverlight reports progress
                // in steps as the image downloads.
                if (DownloadProgress != null) DownloadProgress(this, new DownloadProgressEventArgs { Progress = 100 });
                if (ImageOpened != null) ImageOpened(this, new RoutedEventArgs());
            }
            else if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs { ErrorException = new Exception("AG_E_NETWORK_ERROR") });
            foreach (Action<bool> a in m_waiting.ToList()) a(ok);
            m_waiting.Clear();
        }

        /// <summary>Runs the action (on the UI thread) once the image has opened or failed.</summary>
        internal void WhenDone(Action<bool> a)
        {
            if (m_done.HasValue) { bool ok = m_done.Value; System.Windows.Threading.Dispatcher.UI.BeginInvoke(() => a(ok)); }
            else m_waiting.Add(a);
        }

        /// <summary>For an element showing source: runs done(opened) once a bitmap source has opened
        /// or failed, if the element still shows it then.</summary>
        internal static void WhenShown(ImageSource source, Func<ImageSource> shown, Action<bool> done)
        {
            BitmapImage bi = source as BitmapImage;
            if (bi != null) bi.WhenDone(ok => { if (shown() == bi) done(ok); });
        }

        public override string ToString() { return m_uri == null ? "" : m_uri.OriginalString; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source) { PixelWidth = source.PixelWidth; PixelHeight = source.PixelHeight; }
        public WriteableBitmap(int width, int height) { PixelWidth = width; PixelHeight = height; }
        /// <summary>
        /// Renders nothing and leaves the size at 0 by 0, while Silverlight draws the element and
        /// takes its size.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform) { }
        /// <summary>
        /// Returns a fresh zeroed array on each get, so writes to it are lost. Silverlight's Pixels
        /// is the bitmap's own buffer.
        /// </summary>
        public int[] Pixels { get { return new int[PixelWidth * PixelHeight]; } }
        /// <summary>
        /// Render and Invalidate do nothing here, while Silverlight draws the element into the
        /// bitmap and redraws the bitmap on screen.
        /// </summary>
        public void Render(UIElement element, Transform transform) { }
        public void Invalidate() { }
    }

    public static class Extensions
    {
        /// <summary>Writes the bitmap as a JPEG; here a minimal JPEG header that carries its size.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            // Orientation and quality are ignored and no pixels are written. Only the size
            // survives being read back by ReadSize: with the SOF marker at index 2, it reads the
            // height from bytes 7 and 8 and the width from bytes 9 and 10.
            byte[] b = { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(targetHeight >> 8), (byte)targetHeight, (byte)(targetWidth >> 8), (byte)targetWidth, 1, 1, 0x11, 0, 0xFF, 0xD9 };
            targetStream.Write(b, 0, b.Length);
        }
    }
}
