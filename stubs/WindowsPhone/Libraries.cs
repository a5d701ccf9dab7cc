// Stand-in for the Windows Phone 7.1 SDK and the outside libraries AppMarket compiles against:
// System.Windows.Input, System.Windows.Interactivity (Blend behaviors), BindableApplicationBar,
// System.Device.Location, IsolatedStorageSettings, XmlXapResolver and the phone's data protection
// (ProtectedData). Plain behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Gives (0,0) whatever element is passed, unlike Silverlight, which gives the touch point
        /// relative to relativeTo.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Holds only these few keys, with Silverlight's values; keys such as letters or digits have no
    /// member in this stub.
    /// </summary>
    public enum Key { None = 0, Back = 1, Tab = 2, Enter = 3, Space = 9, Unknown = 255 }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key) { Key = key; }
        public Key Key { get; private set; }
        /// <summary>
        /// Gives the Key value itself in this stub, whereas Silverlight reports the platform's own
        /// key code.
        /// </summary>
        public int PlatformKeyCode { get { return (int)Key; } }
        public bool Handled { get; set; }
    }
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Always (0,0) here, unlike Silverlight, which gives the pointer position relative to
        /// relativeTo.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }
    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public Point FinalVelocities { get; internal set; }
        public Point TotalManipulation { get; internal set; }
    }
    public sealed class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public Point DeltaManipulation { get; internal set; }
        public Point CumulativeManipulation { get; internal set; }
    }
    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public enum InputScopeNameValue { Default = 0, Url = 1, EmailSmtpAddress = 5, Number = 29, Text = 49, Chat = 50, Search = 51, TelephoneNumber = 32, NumberFullWidth = 39, Password = 31, EmailNameOrAddress = 45 }

    public class InputScopeName : DependencyObject
    {
        public InputScopeNameValue NameValue { get; set; }
    }

    [Markup.ContentProperty("Names")]
    public class InputScope : DependencyObject
    {
        public InputScope() { Names = new List<InputScopeName>(); }
        public IList Names { get; private set; }
    }
}

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    public abstract class Behavior : DependencyObject, IAttachedObject
    {
        internal DependencyObject m_associated;
        DependencyObject IAttachedObject.AssociatedObject { get { return m_associated; } }
        public void Attach(DependencyObject dependencyObject) { m_associated = dependencyObject; OnAttached(); }
        public void Detach() { OnDetaching(); m_associated = null; }
        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() { }
        protected T AssociatedObject { get { return (T)m_associated; } }
    }

    public abstract class TriggerAction : DependencyObject, IAttachedObject
    {
        internal DependencyObject m_associated;
        DependencyObject IAttachedObject.AssociatedObject { get { return m_associated; } }
        public void Attach(DependencyObject dependencyObject) { m_associated = dependencyObject; OnAttached(); }
        public void Detach() { OnDetaching(); m_associated = null; }
        protected abstract void Invoke(object parameter);
        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
        internal void CallInvoke(object parameter) { Invoke(parameter); }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() { }
        protected T AssociatedObject { get { return (T)m_associated; } }
    }

    /// <summary>Runs its actions when the named event of the element it is attached to is raised.</summary>
    [Markup.ContentProperty("Actions")]
    public class EventTrigger : DependencyObject, IAttachedObject
    {
        DependencyObject m_associated;
        public EventTrigger() { Actions = new List<TriggerAction>(); EventName = "Loaded"; }
        public string EventName { get; set; }
        public List<TriggerAction> Actions { get; private set; }
        public DependencyObject AssociatedObject { get { return m_associated; } }

        public void Attach(DependencyObject d)
        {
            m_associated = d;
            foreach (TriggerAction a in Actions) a.Attach(d);
            Reflection.EventInfo ev = d.GetType().GetEvent(EventName);
            if (ev == null) return;
            Reflection.MethodInfo invoke = ev.EventHandlerType.GetMethod("Invoke");
            var args = invoke.GetParameters().Select(p => Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
            var body = Linq.Expressions.Expression.Call(Linq.Expressions.Expression.Constant(this), typeof(EventTrigger).GetMethod("Fire", Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance), Linq.Expressions.Expression.Convert(args[1], typeof(object)));
            ev.AddEventHandler(d, Linq.Expressions.Expression.Lambda(ev.EventHandlerType, body, args).Compile());
        }

        void Fire(object e) { foreach (TriggerAction a in Actions) a.CallInvoke(e); }
        public void Detach() { foreach (TriggerAction a in Actions) a.Detach(); m_associated = null; }
    }

    public sealed class BehaviorCollection : PresentationFrameworkCollection<Behavior> { }
    public sealed class TriggerCollection : PresentationFrameworkCollection<EventTrigger> { }

    public static class Interaction
    {
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return Attachments<BehaviorCollection, Behavior>(obj, "Interaction.Behaviors");
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return Attachments<TriggerCollection, EventTrigger>(obj, "Interaction.Triggers");
        }

        /// <summary>The element's collection under that key; what is added attaches to the element.</summary>
        static C Attachments<C, T>(DependencyObject obj, string key) where C : PresentationFrameworkCollection<T>, new() where T : IAttachedObject
        {
            object v;
            if (!obj.Attached.TryGetValue(key, out v))
            {
                C c = new C();
                c.ItemAdded = a => a.Attach(obj);
                c.ItemRemoved = a => a.Detach();
                obj.Attached[key] = v = c;
            }
            return (C)v;
        }
    }
}

namespace BindableApplicationBar
{
    public class DependencyObjectCollection<T> : PresentationFrameworkCollection<T> where T : DependencyObject { }

    /// <summary>An application bar whose items can be bound; it fills the page's ApplicationBar.</summary>
    public class BindableApplicationBar : Control
    {
        readonly Microsoft.Phone.Shell.ApplicationBar m_bar = new Microsoft.Phone.Shell.ApplicationBar();

        public BindableApplicationBar()
        {
            Buttons = new DependencyObjectCollection<BindableApplicationBarIconButton>();
            MenuItems = new DependencyObjectCollection<BindableApplicationBarMenuItem>();
            Buttons.ItemAdded = b => m_bar.Buttons.Add(b.Item);
            Buttons.ItemRemoved = b => m_bar.Buttons.Remove(b.Item);
            MenuItems.ItemAdded = m => m_bar.MenuItems.Add(m.Item);
            MenuItems.ItemRemoved = m => m_bar.MenuItems.Remove(m.Item);
            IsVisible = true;
        }

        public Color BackgroundColor { get { return m_bar.BackgroundColor; } set { m_bar.BackgroundColor = value; } }
        public Color ForegroundColor { get { return m_bar.ForegroundColor; } set { m_bar.ForegroundColor = value; } }
        public Microsoft.Phone.Shell.ApplicationBarMode Mode { get { return m_bar.Mode; } set { m_bar.Mode = value; } }
        public bool IsVisible { get { return m_bar.IsVisible; } set { m_bar.IsVisible = value; } }
        public bool IsMenuEnabled { get { return m_bar.IsMenuEnabled; } set { m_bar.IsMenuEnabled = value; } }
        public DependencyObjectCollection<BindableApplicationBarIconButton> Buttons { get; private set; }
        public DependencyObjectCollection<BindableApplicationBarMenuItem> MenuItems { get; private set; }
        internal Microsoft.Phone.Shell.ApplicationBar Bar { get { return m_bar; } }
    }

    public class BindableApplicationBarMenuItem : FrameworkElement
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Clr("Command", typeof(BindableApplicationBarMenuItem));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Clr("CommandParameter", typeof(BindableApplicationBarMenuItem));
        internal readonly Microsoft.Phone.Shell.ApplicationBarMenuItem Item;

        public BindableApplicationBarMenuItem() : this(new Microsoft.Phone.Shell.ApplicationBarMenuItem()) { }

        internal BindableApplicationBarMenuItem(Microsoft.Phone.Shell.ApplicationBarMenuItem item)
        {
            Item = item;
            Item.Text = "";
            Item.Click += (s, e) =>
            {
                if (Click != null) Click(this, e);
                if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
            };
        }

        public event EventHandler Click;
        public string Text { get { return Item.Text; } set { Item.Text = value; } }
        public bool IsEnabled { get { return Item.IsEnabled; } set { Item.IsEnabled = value; } }
        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    public class BindableApplicationBarIconButton : BindableApplicationBarMenuItem
    {
        public BindableApplicationBarIconButton() : base(new Microsoft.Phone.Shell.ApplicationBarIconButton()) { }
        public Uri IconUri
        {
            get { return ((Microsoft.Phone.Shell.ApplicationBarIconButton)Item).IconUri; }
            set { ((Microsoft.Phone.Shell.ApplicationBarIconButton)Item).IconUri = value; }
        }
    }

    public static class Bindable
    {
        public static BindableApplicationBar GetApplicationBar(DependencyObject obj)
        {
            object v;
            return obj.Attached.TryGetValue("Bindable.ApplicationBar", out v) ? (BindableApplicationBar)v : null;
        }

        public static void SetApplicationBar(DependencyObject obj, BindableApplicationBar value)
        {
            obj.Attached["Bindable.ApplicationBar"] = value;
            Microsoft.Phone.Controls.PhoneApplicationPage page = obj as Microsoft.Phone.Controls.PhoneApplicationPage;
            if (page == null) return;
            page.ApplicationBar = value == null ? null : value.Bar;
            if (value != null) value.DataContext = page.DataContext;
        }
    }
}

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public GeoCoordinate() { }
        /// <summary>
        /// Takes any numbers, unlike System.Device.Location, which throws
        /// ArgumentOutOfRangeException for a latitude outside -90..90 or a longitude outside
        /// -180..180.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);
    }

    public class GeoPosition<T>
    {
        public GeoPosition() { }
        public GeoPosition(DateTimeOffset timestamp, T location) { Timestamp = timestamp; Location = location; }
        public T Location { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public enum GeoPositionAccuracy { Default, High }
    public enum GeoPositionPermission { Unknown, Granted, Denied }
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; private set; }
    }

    /// <summary>The phone's location service: once started it reports where the phone is.</summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public GeoCoordinateWatcher() : this(GeoPositionAccuracy.Default) { }
        /// <summary>
        /// desiredAccuracy is ignored here, as is MovementThreshold. The phone's watcher uses both
        /// to decide how precisely and how often it reports.
        /// </summary>
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { Status = GeoPositionStatus.Disabled; }
        public double MovementThreshold { get; set; }
        /// <summary>
        /// Always Granted in this stub; on the phone it reflects whether the user allows location.
        /// </summary>
        public GeoPositionPermission Permission { get { return GeoPositionPermission.Granted; } }
        public GeoPositionStatus Status { get; private set; }
        public GeoPosition<GeoCoordinate> Position { get; private set; }

        /// <summary>
        /// Reports a single position, the Device latitude and longitude, on the UI dispatcher, and
        /// nothing after that. The phone's watcher keeps raising PositionChanged as the phone
        /// moves.
        /// </summary>
        public void Start()
        {
            System.Windows.Threading.Dispatcher.UI.BeginInvoke(() =>
            {
                SetStatus(GeoPositionStatus.Initializing);
                Position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, new GeoCoordinate(WindowsPhone.Host.Device.Latitude, WindowsPhone.Host.Device.Longitude));
                SetStatus(GeoPositionStatus.Ready);
                if (PositionChanged != null) PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(Position));
            });
        }

        void SetStatus(GeoPositionStatus s)
        {
            Status = s;
            if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(s));
        }

        public void Stop() { if (Status != GeoPositionStatus.Disabled) SetStatus(GeoPositionStatus.Disabled); }
        public void Dispose() { Stop(); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings: a dictionary kept in the isolated store, written on Save().</summary>
    public sealed class IsolatedStorageSettings : IDictionary<string, object>
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings s_app;
        readonly Dictionary<string, object> m_d = new Dictionary<string, object>();

        /// <summary>
        /// Nothing reaches the store except through Save in this stub, whereas the phone also saves
        /// these settings itself when the app closes.
        /// </summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return s_app ?? (s_app = Load()); }
        }

        /// <summary>Forgets the settings read so far, as when the app's process ends.</summary>
        public static void Reset() { s_app = null; }

        static IsolatedStorageSettings Load()
        {
            IsolatedStorageSettings s = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return s;
                using (Stream f = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                {
                    // Reads JSON that pairs each value with its type name, not the phone's own
                    // format, so an entry whose type name no longer resolves is skipped.
                    var json = System.Text.Json.JsonDocument.Parse(f);
                    foreach (var p in json.RootElement.EnumerateObject())
                    {
                        Type t = Type.GetType(p.Value.GetProperty("t").GetString());
                        if (t == null) continue;
                        s.m_d[p.Name] = System.Text.Json.JsonSerializer.Deserialize(p.Value.GetProperty("v").GetRawText(), t);
                    }
                }
            }
            return s;
        }

        static readonly object s_save = new object();

        /// <summary>Writes the settings; the app saves from more than one thread.</summary>
        public void Save()
        {
            lock (s_save)
            {
                var doc = new Dictionary<string, object>();
                foreach (var kv in m_d)
                    doc[kv.Key] = new Dictionary<string, object> { { "t", kv.Value == null ? typeof(object).AssemblyQualifiedName : kv.Value.GetType().AssemblyQualifiedName }, { "v", kv.Value } };
                byte[] bytes = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(doc);
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // written aside and then put in place, so a process that ends meanwhile leaves a whole file
                    using (Stream f = store.OpenFile(FileName + ".new", FileMode.Create, FileAccess.Write))
                        f.Write(bytes, 0, bytes.Length);
                    if (store.FileExists(FileName)) store.DeleteFile(FileName);
                    store.MoveFile(FileName + ".new", FileName);
                }
            }
        }

        public object this[string key] { get { return m_d[key]; } set { m_d[key] = value; } }
        public ICollection<string> Keys { get { return m_d.Keys; } }
        public ICollection<object> Values { get { return m_d.Values; } }
        public int Count { get { return m_d.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(string key, object value) { m_d.Add(key, value); }
        public bool Contains(string key) { return m_d.ContainsKey(key); }
        public bool ContainsKey(string key) { return m_d.ContainsKey(key); }
        public bool Remove(string key) { return m_d.Remove(key); }
        public void Clear() { m_d.Clear(); }
        public bool TryGetValue(string key, out object value) { return m_d.TryGetValue(key, out value); }

        public bool TryGetValue<T>(string key, out T value)
        {
            object v;
            if (m_d.TryGetValue(key, out v) && v is T) { value = (T)v; return true; }
            value = default(T);
            return false;
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> i) { m_d.Add(i.Key, i.Value); }
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> i) { return ((ICollection<KeyValuePair<string, object>>)m_d).Contains(i); }
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] a, int i) { ((ICollection<KeyValuePair<string, object>>)m_d).CopyTo(a, i); }
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> i) { return ((ICollection<KeyValuePair<string, object>>)m_d).Remove(i); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return m_d.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_d.GetEnumerator(); }
    }
}

namespace System.Xml
{
    /// <summary>Resolves relative paths against the app's install folder (the current folder).</summary>
    public class XmlXapResolver : XmlUrlResolver
    {
        public XmlXapResolver() { }
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            // baseUri is ignored here and the path resolves to a file under the current folder,
            // whereas on the phone it resolves into the app's installed package.
            return new Uri(Path.GetFullPath(relativeUri.TrimStart('/')));
        }
    }
}

namespace System.Net.Browser { internal static class NamespacePlaceholder { } }
namespace System.Security.Cryptography
{
    /// <summary>The phone's data protection: data is sealed (AES-GCM) under a key that the phone keeps for its user
    /// outside the app's store, made on first use, so the sealed bytes say nothing without this phone.</summary>
    public static class ProtectedData
    {
        static readonly object s_lock = new object();

        static byte[] Key()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "phone");
            string file = Path.Combine(dir, "protect.key");
            lock (s_lock)
            {
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(dir);
                    File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
                }
                return File.ReadAllBytes(file);
            }
        }

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            // Sealed bytes are a 12-byte nonce, a 16-byte tag, then the ciphertext, with
            // optionalEntropy as associated data. This is not the phone's format, so data sealed
            // on a real phone does not unseal here.
            byte[] sealedData = new byte[12 + 16 + userData.Length];
            RandomNumberGenerator.Fill(sealedData.AsSpan(0, 12));
            using (var aes = new AesGcm(Key(), 16))
                aes.Encrypt(sealedData.AsSpan(0, 12), userData, sealedData.AsSpan(28), sealedData.AsSpan(12, 16), optionalEntropy);
            return sealedData;
        }

        /// <summary>Throws a CryptographicException for data that this phone did not seal.</summary>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            if (encryptedData.Length < 28) throw new CryptographicException("The data is not sealed data.");
            byte[] userData = new byte[encryptedData.Length - 28];
            using (var aes = new AesGcm(Key(), 16))
                aes.Decrypt(encryptedData.AsSpan(0, 12), encryptedData.AsSpan(28), encryptedData.AsSpan(12, 16), userData, optionalEntropy);
            return userData;
        }
    }
}

namespace System.ServiceModel.Channels { internal static class NamespacePlaceholder { } }
namespace System.ServiceModel.Web { internal static class NamespacePlaceholder { } }
namespace System.Windows.Automation { internal static class NamespacePlaceholder { } }
namespace System.Windows.Ink { internal static class NamespacePlaceholder { } }
namespace System.Windows.Media.Effects { internal static class NamespacePlaceholder { } }
namespace System.Windows.Resources { internal static class NamespacePlaceholder { } }
