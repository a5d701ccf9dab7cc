// Stand-in for the Windows Phone 7.1 SDK: Microsoft.Phone.* (the phone's pages, shell, tasks,
// device information, push notifications) and the Silverlight for Windows Phone Toolkit controls.
// What the phone OS itself does (message boxes, launched tasks, tiles, toasts, network state) goes
// through WindowsPhone.Host.Device, which the phone stand-in (stubs/Phone) drives and prints.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Phone.Shell;

namespace WindowsPhone.Host
{
    /// <summary>The phone's own side: what it shows and what its user answers.</summary>
    public static class Device
    {
        static BlockingCollection<MessageBoxResult> s_answers = new BlockingCollection<MessageBoxResult>();

        /// <summary>Where the phone's own lines go ("[phone] ...").</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>What the phone's network information reports.</summary>
        public static bool NetworkOn = true;
        /// <summary>The message box on screen, or null.</summary>
        public static volatile string ShowingMessageBox;
        /// <summary>Where the location service puts the phone.</summary>
        public static double Latitude = 39.9042, Longitude = 116.4074;

        public static void Print(string line) { if (Output != null) Output("[phone] " + line); }

        /// <summary>The user's answer to the message box that is showing.</summary>
        public static void Answer(MessageBoxResult r) { ShowingMessageBox = null; s_answers.Add(r); }

        /// <summary>Clears what a previous run of an app left (answers, tiles, network state).</summary>
        public static void Reset()
        {
            s_answers = new BlockingCollection<MessageBoxResult>();
            ShowingMessageBox = null;
            NetworkOn = true;
            ShellTile.Reset();
        }

        internal static MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button)
        {
            string shown = (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + text + (button == MessageBoxButton.OKCancel ? " [ok/cancel]" : " [ok]");
            Print("MessageBox " + shown);
            ShowingMessageBox = shown;
            MessageBoxResult r = s_answers.Take();
            ShowingMessageBox = null;
            if (button == MessageBoxButton.OK) r = MessageBoxResult.OK;
            return r;
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; internal set; }
    }

    public class PhoneApplicationFrame : Frame
    {
        /// <summary>The frame the app created, which the phone navigates to the start page.</summary>
        internal static PhoneApplicationFrame Created;
        public PhoneApplicationFrame() { Created = this; }
        /// <summary>
        /// Always PortraitUp in this stub, whereas the phone's frame reports the orientation the
        /// device is held in.
        /// </summary>
        public PageOrientation Orientation { get { return PageOrientation.PortraitUp; } }
        public event EventHandler<CancelEventArgs> BackKeyPress;
        internal void RaiseBackKeyPress(CancelEventArgs e) { if (BackKeyPress != null) BackKeyPress(this, e); }
    }

    public class PhoneApplicationPage : Page
    {
        readonly Dictionary<string, object> m_state = new Dictionary<string, object>();
        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public PhoneApplicationPage() { Orientation = PageOrientation.PortraitUp; }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { if (OrientationChanged != null) OrientationChanged(this, e); }
        public IApplicationBar ApplicationBar { get; set; }
        public IDictionary<string, object> State { get { return m_state; } }
        public PageOrientation Orientation { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }

        /// <summary>The hardware Back key: the event, then the page's override; true when cancelled.</summary>
        internal bool PressBack()
        {
            var e = new CancelEventArgs();
            if (BackKeyPress != null) BackKeyPress(this, e);
            OnBackKeyPress(e);
            return e.Cancel;
        }
    }

    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs() { }
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; private set; }
    }

    public class PivotItem : ContentControl
    {
        public PivotItem() { }
        public object Header { get; set; }
    }

    /// <summary>A Pivot shows one of its items; the first is selected as soon as there is one.</summary>
    public class Pivot : Selector
    {
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;
        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;
        public event EventHandler<PivotItemEventArgs> UnloadedPivotItem;
        public object Title { get; set; }
        public DataTemplate TitleTemplate { get; set; }
        public DataTemplate HeaderTemplate { get; set; }

        public Pivot()
        {
            SelectionChanged += (s, e) =>
            {
                foreach (object o in e.RemovedItems) if (o is PivotItem && UnloadedPivotItem != null) UnloadedPivotItem(this, new PivotItemEventArgs((PivotItem)o));
                foreach (object o in e.AddedItems) if (m_loaded) RaiseLoadedItem(o);
            };
        }

        void RaiseLoadedItem(object o)
        {
            PivotItem item = o as PivotItem;
            if (item == null) return;
            if (LoadingPivotItem != null) LoadingPivotItem(this, new PivotItemEventArgs(item));
            Dispatcher.BeginInvoke(() => { if (SelectedItem == item && LoadedPivotItem != null) LoadedPivotItem(this, new PivotItemEventArgs(item)); });
        }

        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && View.Count > 0) Select(0, m_loaded); // the first item is selected silently while the page is built
        }

        /// <summary>A pivot announces the item it opens on once it is loaded, unless a selection was announced before.</summary>
        internal override void RaiseLoaded()
        {
            base.RaiseLoaded();
            if (!m_raised && SelectedItem != null) RaiseSelectionChanged(new object[0], new[] { SelectedItem });
            else RaiseLoadedItem(SelectedItem);
        }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
        public Orientation Orientation { get; set; }
    }

    /// <summary>A Panorama hub: one item is in view; DefaultItem chooses it.</summary>
    public class Panorama : ItemsControl
    {
        int m_index = -1;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public object Title { get; set; }
        public DataTemplate TitleTemplate { get; set; }
        public int SelectedIndex { get { return m_index; } }
        public object SelectedItem { get { List<object> v = View; return m_index >= 0 && m_index < v.Count ? v[m_index] : null; } }
        public object DefaultItem
        {
            get { return SelectedItem; }
            set { Select(View.IndexOf(value), false); }
        }

        /// <summary>The user pans to item index.</summary>
        internal void Select(int index, bool raise)
        {
            if (index < 0 || index >= View.Count || index == m_index) return;
            object old = SelectedItem;
            m_index = index;
            if (raise && SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, new[] { SelectedItem }) { OriginalSource = this });
        }

        internal override void OnItemsChanged()
        {
            if (m_index >= View.Count) m_index = -1;
            if (m_index < 0 && View.Count > 0) m_index = 0;
        }
    }

    public class PhoneTextBox : TextBox
    {
        public event EventHandler ActionIconTapped;
        public string Hint { get; set; }
        public bool DisplayedMaxLength { get; set; }
        public ImageSource ActionIcon { get; set; }
        /// <summary>The user taps the box's action icon.</summary>
        internal void TapActionIcon() { if (ActionIconTapped != null) ActionIconTapped(this, EventArgs.Empty); }
    }

    public class PerformanceProgressBar : ProgressBar
    {
        public PerformanceProgressBar() { }
    }

    public class ToggleSwitch : ContentControl
    {
        bool? m_checked = false;
        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;
        public event EventHandler<RoutedEventArgs> Click;
        public object Header { get; set; }
        public bool? IsChecked
        {
            get { return m_checked; }
            set
            {
                if (m_checked == value) return;
                m_checked = value;
                // A null IsChecked raises Unchecked in this stub, whereas the toolkit's
                // ToggleSwitch raises its Indeterminate event for null.
                EventHandler<RoutedEventArgs> h = value == true ? Checked : Unchecked;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        internal void Toggle()
        {
            if (!IsEnabled) return;
            IsChecked = IsChecked != true;
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class HubTile : Control
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Notification { get; set; }
        public bool DisplayNotification { get; set; }
        public ImageSource Source { get; set; }
        public bool IsFrozen { get; set; }
        public string GroupTag { get; set; }
    }

    /// <summary>A toolkit menu entry; the phone's touch raises Click.</summary>
    public class MenuItem : ButtonBase
    {
        public object Header { get; set; }
    }

    /// <summary>The toolkit's context menu, opened by touch and hold.</summary>
    public class ContextMenu : ItemsControl
    {
        public bool IsOpen { get; set; }
    }

    public static class ContextMenuService
    {
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.Attached["ContextMenuService.ContextMenu"] = value;
            UIElement e = element as UIElement;
            if (e != null && value != null) value.m_parent = e;
        }

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            object v;
            return element.Attached.TryGetValue("ContextMenuService.ContextMenu", out v) ? (ContextMenu)v : null;
        }
    }

    public static class TiltEffect
    {
        public static readonly DependencyProperty IsTiltEnabledProperty = DependencyProperty.Register("IsTiltEnabled", typeof(bool), typeof(TiltEffect), new PropertyMetadata(false));
        public static void SetIsTiltEnabled(DependencyObject source, bool value) { source.SetValue(IsTiltEnabledProperty, value); }
        public static bool GetIsTiltEnabled(DependencyObject source) { return (bool)source.GetValue(IsTiltEnabledProperty); }
    }

    public class GestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public object OriginalSource { get; internal set; }
        /// <summary>
        /// Always returns the point (0,0) in this stub; the toolkit returns where the touch
        /// happened relative to the element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }
    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
        public Orientation Direction { get; internal set; }
    }
    public class FlickGestureEventArgs : GestureEventArgs
    {
        public double Angle { get; internal set; }
        public double HorizontalVelocity { get; internal set; }
        public double VerticalVelocity { get; internal set; }
        public Orientation Direction { get; internal set; }
    }
    public class MultiTouchGestureEventArgs : GestureEventArgs { }
    public class PinchGestureEventArgs : MultiTouchGestureEventArgs
    {
        public double DistanceRatio { get; internal set; }
        public double TotalAngleDelta { get; internal set; }
    }
    public class PinchStartedGestureEventArgs : MultiTouchGestureEventArgs { }

    public class GestureListener : DependencyObject
    {
        /// <summary>
        /// Only Tap and Flick are raised in this stub, because only RaiseTap and RaiseFlick invoke
        /// any of these events; the toolkit raises each gesture as the user makes it.
        /// </summary>
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<FlickGestureEventArgs> Flick;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap(object source)
        {
            if (Tap != null) Tap(source, new GestureEventArgs { OriginalSource = source });
        }

        internal bool HandlesFlick { get { return Flick != null; } }

        /// <summary>A horizontal flick: to the left is angle 180, to the right angle 0.</summary>
        internal void RaiseFlick(object source, bool left)
        {
            // Every flick here carries a fixed horizontal velocity of plus or minus 1500 and an
            // angle of 0 or 180, whereas the toolkit reports the measured speed and direction.
            if (Flick != null) Flick(source, new FlickGestureEventArgs { OriginalSource = source, Angle = left ? 180 : 0, HorizontalVelocity = left ? -1500 : 1500, Direction = Orientation.Horizontal });
        }
    }

    public static class GestureService
    {
        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            object v;
            if (!obj.Attached.TryGetValue("GestureService.GestureListener", out v))
                obj.Attached["GestureService.GestureListener"] = v = new GestureListener();
            return (GestureListener)v;
        }
    }

    public interface ITransition
    {
        event EventHandler Completed;
        void Begin();
        void Stop();
    }

    /// <summary>A page transition: nothing moves, Completed follows Begin on the UI thread.</summary>
    sealed class Transition : ITransition
    {
        public event EventHandler Completed;
        /// <summary>
        /// Nothing animates in this stub: Completed is raised on the next UI dispatch after Begin,
        /// and Stop does nothing, so a Stop after Begin still lets Completed fire.
        /// </summary>
        public void Begin() { System.Windows.Threading.Dispatcher.UI.BeginInvoke(() => { if (Completed != null) Completed(this, EventArgs.Empty); }); }
        public void Stop() { }
    }

    public abstract class TransitionElement : DependencyObject
    {
        public abstract ITransition GetTransition(UIElement element);
    }

    public enum SlideTransitionMode { SlideUpFadeIn, SlideUpFadeOut, SlideDownFadeIn, SlideDownFadeOut, SlideLeftFadeIn, SlideLeftFadeOut, SlideRightFadeIn, SlideRightFadeOut }
    public class SlideTransition : TransitionElement
    {
        public SlideTransition() { }
        public override ITransition GetTransition(UIElement element) { return new Transition(); }
        public SlideTransitionMode Mode { get; set; }
    }

    public enum TurnstileTransitionMode { ForwardIn, ForwardOut, BackwardIn, BackwardOut }
    public class TurnstileTransition : TransitionElement
    {
        public TurnstileTransition() { }
        public override ITransition GetTransition(UIElement element) { return new Transition(); }
        public TurnstileTransitionMode Mode { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public sealed class LaunchingEventArgs : EventArgs { }
    public sealed class ActivatedEventArgs : EventArgs
    {
        internal ActivatedEventArgs(bool preserved) { IsApplicationInstancePreserved = preserved; }
        public bool IsApplicationInstancePreserved { get; private set; }
    }
    public sealed class DeactivatedEventArgs : EventArgs { }
    public sealed class ClosingEventArgs : EventArgs { }

    public enum IdleDetectionMode { Enabled, Disabled }

    /// <summary>The app's lifetime: the phone raises Launching, Activated, Deactivated, Closing.</summary>
    public class PhoneApplicationService
    {
        readonly Dictionary<string, object> m_state = new Dictionary<string, object>();
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get { return m_state; } }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        public void RaiseActivated(bool preserved) { if (Activated != null) Activated(this, new ActivatedEventArgs(preserved)); }
        public void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public enum ApplicationBarMode { Default, Minimized }

    public interface IApplicationBarMenuItem
    {
        event EventHandler Click;
        bool IsEnabled { get; set; }
        string Text { get; set; }
    }
    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }
    public interface IApplicationBar
    {
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        double Opacity { get; set; }
        ApplicationBarMode Mode { get; set; }
    }

    [System.Windows.Markup.ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar() { Buttons = new ArrayList(); MenuItems = new ArrayList(); IsVisible = true; IsMenuEnabled = true; Opacity = 1; }
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public double Opacity { get; set; }
        public ApplicationBarMode Mode { get; set; }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public event EventHandler Click;
        public ApplicationBarMenuItem() { IsEnabled = true; }
        public ApplicationBarMenuItem(string text) : this() { Text = text; }
        public bool IsEnabled { get; set; }
        public string Text { get; set; }
        /// <summary>The user taps it.</summary>
        public void PerformClick() { if (IsEnabled && Click != null) Click(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator : DependencyObject
    {
        public ProgressIndicator() { }
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
        public string Text { get; set; }
        public double Value { get; set; }
    }

    public static class SystemTray
    {
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.Attached["SystemTray.IsVisible"] = isVisible; }
        public static void SetOpacity(DependencyObject element, double opacity) { element.Attached["SystemTray.Opacity"] = opacity; }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) { element.Attached["SystemTray.ProgressIndicator"] = progressIndicator; }
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { object v; return element.Attached.TryGetValue("SystemTray.ProgressIndicator", out v) ? (ProgressIndicator)v : null; }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public StandardTileData() { }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
        public string BackTitle { get; set; }
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
    }

    /// <summary>Tiles on the phone's Start screen; the first is the app's own tile.</summary>
    public sealed class ShellTile
    {
        static List<ShellTile> s_tiles = NewList();
        static List<ShellTile> NewList() { return new List<ShellTile> { new ShellTile { NavigationUri = new Uri("/", UriKind.Relative) } }; }
        internal static void Reset() { s_tiles = NewList(); }

        public static IEnumerable<ShellTile> ActiveTiles { get { return s_tiles.ToList(); } }
        public Uri NavigationUri { get; private set; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (s_tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
                throw new InvalidOperationException("Tiles can only be created once per URI");
            // Only records the URI and prints a line; on the phone, creating a secondary tile also
            // takes the user to the Start screen, which deactivates the app.
            s_tiles.Add(new ShellTile { NavigationUri = navigationUri });
            WindowsPhone.Host.Device.Print("tile pinned: " + Describe(initialData) + " -> " + navigationUri.OriginalString);
        }

        public void Delete()
        {
            s_tiles.Remove(this);
            WindowsPhone.Host.Device.Print("tile removed: " + NavigationUri.OriginalString);
        }

        public void Update(ShellTileData data)
        {
            // Only prints in this stub: the tile data is not kept, whereas the phone changes the
            // tile shown on Start.
            WindowsPhone.Host.Device.Print("tile updated: " + Describe(data) + " -> " + NavigationUri.OriginalString);
        }

        static string Describe(ShellTileData d)
        {
            StandardTileData s = d as StandardTileData;
            if (s == null) return d == null ? "" : d.Title;
            return string.Format("{0} count={1} back={2} {3}", s.Title, s.Count, s.BackTitle, s.BackContent);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum ConnectionSettingsType { WiFi, Bluetooth, Cellular, AirplaneMode }
    public enum MarketplaceContentType { Applications = 1, Music = 2 }

    public sealed class ConnectionSettingsTask
    {
        public ConnectionSettingsType ConnectionSettingsType { get; set; }
        /// <summary>
        /// The tasks' Show methods only print a line here; on the phone each one launches the
        /// system task, and the app is deactivated while that task is in front.
        /// </summary>
        public void Show() { WindowsPhone.Host.Device.Print("ConnectionSettingsTask " + ConnectionSettingsType); }
    }

    public sealed class EmailComposeTask
    {
        public string Body { get; set; }
        public string Subject { get; set; }
        public string To { get; set; }
        public void Show() { WindowsPhone.Host.Device.Print("EmailComposeTask to=" + To + " subject=" + Subject + " body=" + Body); }
    }

    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }
        public void Show() { WindowsPhone.Host.Device.Print("MarketplaceDetailTask " + ContentType + " " + ContentIdentifier); }
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show() { WindowsPhone.Host.Device.Print("MarketplaceReviewTask"); }
    }

    public sealed class WebBrowserTask
    {
        public string URL { get; set; }
        public Uri Uri { get; set; }
        public void Show() { WindowsPhone.Host.Device.Print("WebBrowserTask " + (Uri != null ? Uri.OriginalString : URL)); }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "DeviceUniqueId": return new byte[] { 0x0A, 0x93, 0x5E, 0x21, 0x7C, 0x44, 0x10, 0xB8, 0x3D, 0x6F, 0x52, 0x09, 0xE1, 0x77, 0x2C, 0x80, 0x4B, 0x15, 0xD2, 0x36 };
                case "DeviceName": return "Phone";
                case "DeviceManufacturer": return "StandIn";
                case "DeviceFirmwareVersion": return "2175.2";
                case "DeviceHardwareVersion": return "1.0";
                case "DeviceTotalMemory": return 536870912L;
                case "ApplicationCurrentMemoryUsage": return GC.GetTotalMemory(false);
                // Returns the managed heap size at this moment, the same as the current usage
                // above, rather than the highest usage the phone records.
                case "ApplicationPeakMemoryUsage": return GC.GetTotalMemory(false);
            }
            throw new ArgumentOutOfRangeException("propertyName");
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        public static string CellularMobileOperator { get { return WindowsPhone.Host.Device.NetworkOn ? "StandIn Mobile" : ""; } }
        /// <summary>
        /// Always false in this stub, while the phone reports the user's cellular data settings;
        /// the availability and WiFi properties only follow Device.NetworkOn.
        /// </summary>
        public static bool IsCellularDataEnabled { get { return false; } }
        public static bool IsCellularDataRoamingEnabled { get { return false; } }
        public static bool IsNetworkAvailable { get { return WindowsPhone.Host.Device.NetworkOn; } }
        public static bool IsWiFiEnabled { get { return WindowsPhone.Host.Device.NetworkOn; } }
    }
}

namespace Microsoft.Phone.Notification
{
    public class NotificationChannelErrorEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }
    public class NotificationChannelUriEventArgs : EventArgs
    {
        internal NotificationChannelUriEventArgs(Uri uri) { ChannelUri = uri; }
        public Uri ChannelUri { get; private set; }
    }

    /// <summary>The push channel: once opened, the phone hands it a channel URI.</summary>
    public class HttpNotificationChannel : IDisposable
    {
        static readonly Dictionary<string, HttpNotificationChannel> s_open = new Dictionary<string, HttpNotificationChannel>();
        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        /// <summary>
        /// Never raised in this stub, because the class invokes it nowhere; on the phone it reports
        /// channel errors.
        /// </summary>
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;
        readonly string m_name;

        public HttpNotificationChannel(string channelName) : this(channelName, null) { }
        /// <summary>
        /// The service name is ignored here; the phone uses it for an authenticated push service.
        /// </summary>
        public HttpNotificationChannel(string channelName, string serviceName) { m_name = channelName; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellTileBound { get; private set; }

        /// <summary>
        /// Finds only channels opened in this process, whereas the phone also finds a channel that
        /// an earlier run of the app opened.
        /// </summary>
        public static HttpNotificationChannel Find(string channelName)
        {
            HttpNotificationChannel c;
            return s_open.TryGetValue(channelName, out c) ? c : null;
        }

        public void Open()
        {
            s_open[m_name] = this;
            // The URI is made up locally and delivered on the next UI dispatch; the phone gets it
            // from the push notification service.
            ChannelUri = new Uri("http://push.phone.invalid/channel/" + Uri.EscapeDataString(m_name));
            WindowsPhone.Host.Device.Print("push channel opened: " + m_name);
            System.Windows.Threading.Dispatcher.UI.BeginInvoke(() => { if (ChannelUriUpdated != null) ChannelUriUpdated(this, new NotificationChannelUriEventArgs(ChannelUri)); });
        }

        public void BindToShellTile() { IsShellTileBound = true; }
        public void Close() { s_open.Remove(m_name); }
        public void Dispose() { }
    }
}

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult { Cancelled, NoResponse, UserDismissed, Ok }

    public abstract class PopUp<T, TPopUpResult> : Control
    {
        /// <summary>
        /// Empty in this stub; the toolkit's popup opens on screen.
        /// </summary>
        public virtual void Show() { }
    }

    /// <summary>A toast: the phone shows its title and message.</summary>
    public class ToastPrompt : PopUp<string, PopUpResult>
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public override void Show() { WindowsPhone.Host.Device.Print("toast " + Title + ": " + Message); }
    }
}

namespace Coding4Fun.Phone.Controls.Data { internal static class NamespacePlaceholder { } }
namespace Microsoft.Devices { internal static class NamespacePlaceholder { } }
namespace Microsoft.Phone { internal static class NamespacePlaceholder { } }
namespace Microsoft.Phone.BackgroundTransfer { internal static class NamespacePlaceholder { } }
namespace Microsoft.Phone.Controls.Primitives { internal static class NamespacePlaceholder { } }
namespace Microsoft.Phone.Interop { internal static class NamespacePlaceholder { } }
namespace Microsoft.Phone.Marketplace { internal static class NamespacePlaceholder { } }
