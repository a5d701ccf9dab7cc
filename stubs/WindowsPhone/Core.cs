// Stand-in for the Windows Phone 7.1 SDK: the Silverlight core (System.Windows). Plain behaviour,
// no drawing: properties hold values, events are raised, the element tree keeps parents and
// children, one UI thread runs everything that is dispatched.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyProperty
    {
        internal string Name;
        internal Type OwnerType;
        internal PropertyMetadata Metadata;
        internal bool ClrBacked; // a framework property: GetValue/SetValue go to the CLR property

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, OwnerType = ownerType, Metadata = typeMetadata ?? new PropertyMetadata(null) };
        }

        internal static DependencyProperty Clr(string name, Type ownerType)
        {
            return new DependencyProperty { Name = name, OwnerType = ownerType, ClrBacked = true, Metadata = new PropertyMetadata(null) };
        }
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal object DefaultValue;
        internal PropertyChangedCallback Callback;
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { Callback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; Callback = propertyChangedCallback; }
    }

    public struct DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty p, object o, object n) { Property = p; OldValue = o; NewValue = n; }
        public object NewValue { get; }
        public object OldValue { get; }
        public DependencyProperty Property { get; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();
        // attached properties set from XAML or code ("Grid.Row", "Storyboard.TargetName", ...)
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();

        public object GetValue(DependencyProperty dp)
        {
            if (dp.ClrBacked)
            {
                PropertyInfo p = GetType().GetProperty(dp.Name);
                if (p != null) return p.GetValue(this);
            }
            object v;
            return m_values.TryGetValue(dp, out v) ? v : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (dp.ClrBacked)
            {
                PropertyInfo p = GetType().GetProperty(dp.Name);
                if (p != null && p.CanWrite) { p.SetValue(this, Xaml.XamlLoader.ConvertTo(value, p.PropertyType)); return; }
            }
            object old = GetValue(dp);
            m_values[dp] = value;
            if (dp.Metadata.Callback != null && !Equals(old, value))
                dp.Metadata.Callback(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }

        // the UI dispatcher of the app that made it: work a closed app posts later is not run by the next one
        readonly Dispatcher m_dispatcher = Dispatcher.UI;
        public Dispatcher Dispatcher { get { return m_dispatcher; } }
        public bool CheckAccess() { return Dispatcher.CheckAccess(); }
    }

    public class Deployment : DependencyObject
    {
        /// <summary>
        /// Each read builds a new Deployment that takes the dispatcher current at that moment,
        /// unlike Silverlight, where Deployment.Current always gives the app's one deployment
        /// object.
        /// </summary>
        public static Deployment Current { get { return new Deployment(); } } // with the running app's dispatcher
    }

    public class Application
    {
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        readonly List<object> m_lifetimeObjects = new List<object>();

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            Host = new SilverlightHost();
            // what the phone's theme (dark) puts in every app's resources
            Resources["PhoneDarkThemeVisibility"] = Visibility.Visible;
            Resources["PhoneLightThemeVisibility"] = Visibility.Collapsed;
            Resources["PhoneForegroundBrush"] = new Media.SolidColorBrush(Media.Colors.White);
        }

        public static Application Current { get; internal set; }
        public SilverlightHost Host { get; private set; }
        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get { return m_lifetimeObjects; } }

        /// <summary>Builds the element tree of a XAML file embedded in the component's assembly.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>Raised by the dispatcher for an exception nobody caught; true when the app handled it.</summary>
        internal bool RaiseUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e };
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);
    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; internal set; }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum TextWrapping { NoWrap = 1, Wrap = 2 }
    public enum FlowDirection { LeftToRight, RightToLeft }

    public struct FontStyle
    {
        internal string Name;
        public override string ToString() { return Name ?? "Normal"; }
    }
    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle { Name = "Normal" }; } }
        public static FontStyle Italic { get { return new FontStyle { Name = "Italic" }; } }
    }
    public struct FontWeight
    {
        internal string Name;
        public override string ToString() { return Name ?? "Normal"; }
    }
    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Name = "Normal" }; } }
        public static FontWeight Bold { get { return new FontWeight { Name = "Bold" }; } }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        public double Height { get; set; }
        public double Width { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniform) { TopLeft = TopRight = BottomRight = BottomLeft = uniform; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }
    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; HasTimeSpan = true; }
        public TimeSpan TimeSpan { get; }
        public bool HasTimeSpan { get; }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>Shown by the phone: it prints the box and waits for the user's answer.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return WindowsPhone.Host.Device.ShowMessageBox(messageBoxText, caption, button);
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Clr("Opacity", typeof(UIElement));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Clr("Visibility", typeof(UIElement));
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Clr("Projection", typeof(UIElement));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Clr("RenderTransform", typeof(UIElement));

        public event RoutedEventHandler GotFocus;
        public event System.Windows.Input.KeyEventHandler KeyDown;
        public event System.Windows.Input.KeyEventHandler KeyUp;
        public event RoutedEventHandler LostFocus;
        public event EventHandler<System.Windows.Input.ManipulationCompletedEventArgs> ManipulationCompleted;
        public event EventHandler<System.Windows.Input.ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<System.Windows.Input.ManipulationStartedEventArgs> ManipulationStarted;
        public event System.Windows.Input.MouseButtonEventHandler MouseLeftButtonDown;
        public event System.Windows.Input.MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler<System.Windows.Input.GestureEventArgs> Tap;
        public event EventHandler<System.Windows.Input.GestureEventArgs> DoubleTap;
        public event EventHandler<System.Windows.Input.GestureEventArgs> Hold;

        public UIElement() { Opacity = 1; IsHitTestVisible = true; }

        /// <summary>
        /// Does nothing in this stub, unlike Silverlight, where it runs a measure and arrange pass
        /// so that ActualWidth, ActualHeight and layout events are up to date afterwards.
        /// </summary>
        public void UpdateLayout() { }
        public bool IsHitTestVisible { get; set; }
        public double Opacity { get; set; }
        public Projection Projection { get; set; }
        public Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }
        public Visibility Visibility { get; set; }
        public CacheMode CacheMode { get; set; }
        public Geometry Clip { get; set; }

        /// <summary>
        /// Ignores the visual argument and returns a new MatrixTransform every time. In Silverlight
        /// the result maps points between this element and the given one.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual) { return new MatrixTransform(); }

        internal DependencyObject m_parent;
        internal bool m_loaded;

        /// <summary>The children in the element tree (panel children, content, items...).</summary>
        internal virtual IEnumerable<UIElement> VisualChildren() { return Enumerable.Empty<UIElement>(); }

        internal void AttachChild(UIElement child)
        {
            if (child == null) return;
            child.m_parent = this;
            FrameworkElement fe = child as FrameworkElement;
            if (fe != null) fe.InheritedChanged();
            if (m_loaded && !child.m_loaded)
                Dispatcher.BeginInvoke(() => { if (child.m_parent == this && m_loaded) child.RaiseLoaded(); });
        }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.m_parent != this) return;
            child.m_parent = null;
            if (child.m_loaded) child.RaiseUnloaded();
        }

        internal virtual void RaiseLoaded()
        {
            m_loaded = true;
            foreach (UIElement c in VisualChildren().ToList())
                if (!c.m_loaded) c.RaiseLoaded();
        }

        internal virtual void RaiseUnloaded()
        {
            m_loaded = false;
            foreach (UIElement c in VisualChildren().ToList())
                if (c.m_loaded) c.RaiseUnloaded();
        }

        // what the phone's touch raises, bubbling up the tree
        internal void RaiseMouseDown()
        {
            // The mouse events bubble to every ancestor with a handler, whatever a handler sets on
            // the arguments. In Silverlight, once a routed event is marked handled, later ordinary
            // handlers up the route are not called.
            var down = new System.Windows.Input.MouseButtonEventArgs { OriginalSource = this };
            for (UIElement el = this; el != null; el = el.m_parent as UIElement)
                if (el.MouseLeftButtonDown != null) el.MouseLeftButtonDown(el, down);
        }

        internal void RaiseMouseUp()
        {
            var up = new System.Windows.Input.MouseButtonEventArgs { OriginalSource = this };
            for (UIElement el = this; el != null; el = el.m_parent as UIElement)
                if (el.MouseLeftButtonUp != null) el.MouseLeftButtonUp(el, up);
        }

        internal void RaiseTap()
        {
            var e = new System.Windows.Input.GestureEventArgs { OriginalSource = this };
            for (UIElement el = this; el != null && !e.Handled; el = el.m_parent as UIElement)
                if (el.Tap != null) el.Tap(el, e);
        }

        /// <summary>Touch and hold: ManipulationStarted, then Hold, bubbling.</summary>
        internal void RaiseHold()
        {
            var started = new System.Windows.Input.ManipulationStartedEventArgs { OriginalSource = this };
            for (UIElement el = this; el != null; el = el.m_parent as UIElement)
                if (el.ManipulationStarted != null) el.ManipulationStarted(el, started);
            var e = new System.Windows.Input.GestureEventArgs { OriginalSource = this };
            for (UIElement el = this; el != null && !e.Handled; el = el.m_parent as UIElement)
                if (el.Hold != null) el.Hold(el, e);
        }

        internal void RaiseGotFocus() { if (GotFocus != null) GotFocus(this, new RoutedEventArgs { OriginalSource = this }); }
        internal void RaiseLostFocus() { if (LostFocus != null) LostFocus(this, new RoutedEventArgs { OriginalSource = this }); }
        internal void RaiseKey(System.Windows.Input.Key key)
        {
            // KeyDown and then KeyUp are raised together, with the same arguments object, and both
            // bubble to every ancestor whatever Handled is. On the phone they come as two separate
            // presses, and a handled key event stops reaching ordinary handlers.
            var e = new System.Windows.Input.KeyEventArgs(key) { OriginalSource = this };
            for (UIElement el = this; el != null; el = el.m_parent as UIElement) // routed up to the page
                if (el.KeyDown != null) el.KeyDown(el, e);
            for (UIElement el = this; el != null; el = el.m_parent as UIElement)
                if (el.KeyUp != null) el.KeyUp(el, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Clr("DataContext", typeof(FrameworkElement));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Clr("Width", typeof(FrameworkElement));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Clr("Height", typeof(FrameworkElement));

        public event EventHandler LayoutUpdated;
        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;
        public event RoutedEventHandler Unloaded;

        object m_dataContext;
        bool m_hasDataContext;
        Style m_style;
        ResourceDictionary m_resources;
        internal Dictionary<string, object> m_nameScope; // set on the root of a XAML file or template
        internal readonly List<KeyValuePair<PropertyInfo, Binding>> m_bindings = new List<KeyValuePair<PropertyInfo, Binding>>();
        readonly List<Action> m_unsubscribe = new List<Action>();

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
            MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;
        }

        public DependencyObject Parent { get { return m_parent; } }

        public object FindName(string name)
        {
            for (DependencyObject d = this; d != null; d = (d as UIElement) != null ? ((UIElement)d).m_parent : null)
            {
                FrameworkElement fe = d as FrameworkElement;
                object found;
                if (fe != null && fe.m_nameScope != null && fe.m_nameScope.TryGetValue(name, out found))
                    return found;
            }
            return null;
        }

        public virtual void OnApplyTemplate() { }

        /// <summary>
        /// The Mode of the binding is never read, so TwoWay bindings do not write back to the
        /// source, unlike Silverlight. The returned BindingExpression is empty and is not tied to
        /// the binding.
        /// </summary>
        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            PropertyInfo p = GetType().GetProperty(dp.Name);
            if (p == null)
            {
                SetValue(dp, Binding.Evaluate(binding, DataContext, typeof(object)));
                return new BindingExpression();
            }
            m_bindings.Add(new KeyValuePair<PropertyInfo, Binding>(p, binding));
            ApplyBindings();
            return new BindingExpression();
        }

        /// <summary>
        /// Uses no layout pass, unlike Silverlight, where the actual size is the rendered size. The
        /// explicit Height is used when set. Otherwise the parent's actual size is used, then 800
        /// for a loaded root and 0 for an unloaded one. For example, a loaded root with NaN height
        /// gives 800.
        /// </summary>
        public double ActualHeight { get { return Size(Height, 800, h => h.ActualHeight); } }
        public double ActualWidth { get { return Size(Width, 480, h => h.ActualWidth); } }

        double Size(double own, double screen, Func<FrameworkElement, double> parent)
        {
            if (!double.IsNaN(own)) return own;
            FrameworkElement p = m_parent as FrameworkElement;
            return p != null ? parent(p) : (m_loaded ? screen : 0);
        }

        public object DataContext
        {
            get
            {
                if (m_hasDataContext) return m_dataContext;
                FrameworkElement p = m_parent as FrameworkElement;
                return p != null ? p.DataContext : null;
            }
            set
            {
                m_dataContext = value;
                m_hasDataContext = true;
                InheritedChanged();
            }
        }

        /// <summary>DataContext changed here or above: evaluate the bindings of this subtree again.</summary>
        internal void InheritedChanged()
        {
            ApplyBindings();
            foreach (UIElement c in VisualChildren().ToList())
            {
                FrameworkElement fe = c as FrameworkElement;
                if (fe != null && !fe.m_hasDataContext) fe.InheritedChanged();
            }
        }

        internal void ApplyBindings()
        {
            foreach (Action a in m_unsubscribe) a();
            m_unsubscribe.Clear();
            foreach (var pair in m_bindings.ToList())
            {
                Binding b = pair.Value;
                object source = b.Source ?? (b.ElementName != null ? FindName(b.ElementName) : DataContext);
                if (source == null && b.Source == null) continue;
                PropertyInfo target = pair.Key;
                object value = Binding.Evaluate(b, source, target.PropertyType);
                try { target.SetValue(this, Xaml.XamlLoader.ConvertTo(value, target.PropertyType)); }
                catch (Exception) { }
                INotifyPropertyChanged npc = source as INotifyPropertyChanged;
                if (npc != null)
                {
                    PropertyChangedEventHandler h = (s, e) => Dispatcher.BeginInvoke(ApplyBindings);
                    npc.PropertyChanged += h;
                    m_unsubscribe.Add(() => npc.PropertyChanged -= h);
                }
            }
        }

        public double Height { get; set; }
        public double Width { get; set; }
        public double MinHeight { get; set; }
        public double MinWidth { get; set; }
        public double MaxHeight { get; set; }
        public double MaxWidth { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Thickness Margin { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public Cursor Cursor { get; set; }

        public ResourceDictionary Resources
        {
            get { return m_resources ?? (m_resources = new ResourceDictionary()); }
            set { m_resources = value; }
        }

        public Style Style
        {
            get { return m_style; }
            set { m_style = value; if (value != null) value.ApplyTo(this); }
        }

        /// <summary>The resource with that key: this element's, then its parents', then the application's.</summary>
        internal object FindResource(object key)
        {
            for (UIElement e = this; e != null; e = e.m_parent as UIElement)
            {
                FrameworkElement fe = e as FrameworkElement;
                if (fe != null && fe.m_resources != null && fe.m_resources.Contains(key)) return fe.m_resources[key];
            }
            if (Application.Current != null && Application.Current.Resources.Contains(key)) return Application.Current.Resources[key];
            return null;
        }

        internal override void RaiseLoaded()
        {
            m_loaded = true;
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            base.RaiseLoaded();
            if (SizeChanged != null)
                SizeChanged(this, new SizeChangedEventArgs(new Size(), new Size(ActualWidth, ActualHeight)));
            if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
        }

        internal override void RaiseUnloaded()
        {
            base.RaiseUnloaded();
            if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class Cursor { }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previous, Size size) { PreviousSize = previous; NewSize = size; }
        public Size NewSize { get; }
        public Size PreviousSize { get; }
    }
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public abstract class FrameworkTemplate : DependencyObject
    {
        internal Xaml.XamlNode Node; // the template's content, built anew for each use
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent()
        {
            return Node == null ? null : Xaml.XamlLoader.LoadTemplate(this);
        }
    }

    public sealed class Setter : DependencyObject
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    [Markup.ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        public Style() { Setters = new List<Setter>(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public List<Setter> Setters { get; private set; }

        internal void ApplyTo(FrameworkElement element)
        {
            if (BasedOn != null) BasedOn.ApplyTo(element);
            foreach (Setter s in Setters)
            {
                string name = s.Property.Contains('.') ? s.Property.Substring(s.Property.LastIndexOf('.') + 1) : s.Property;
                PropertyInfo p = element.GetType().GetProperty(name);
                if (p != null && p.CanWrite)
                {
                    try { p.SetValue(element, Xaml.XamlLoader.ConvertTo(s.Value, p.PropertyType)); }
                    catch (Exception) { }
                }
            }
        }
    }

    public class ResourceDictionary : DependencyObject, IDictionary
    {
        readonly Dictionary<object, object> m_items = new Dictionary<object, object>();
        readonly System.Collections.ObjectModel.Collection<ResourceDictionary> m_merged = new System.Collections.ObjectModel.Collection<ResourceDictionary>();

        public object this[object key]
        {
            get
            {
                object v;
                if (m_items.TryGetValue(key, out v)) return v;
                foreach (ResourceDictionary d in m_merged) if (d.Contains(key)) return d[key];
                return null;
            }
            set { m_items[key] = value; }
        }
        public bool Contains(object key) { return m_items.ContainsKey(key) || m_merged.Any(d => d.Contains(key)); }
        public void Add(object key, object value) { m_items.Add(key, value); }
        public void Remove(object key) { m_items.Remove(key); }
        public void Clear() { m_items.Clear(); }
        public int Count { get { return m_items.Count; } }
        public ICollection Keys { get { return m_items.Keys; } }
        public ICollection Values { get { return m_items.Values; } }
        public System.Collections.ObjectModel.Collection<ResourceDictionary> MergedDictionaries { get { return m_merged; } }
        public Uri Source { get; set; }
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return m_items.GetEnumerator(); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
        void ICollection.CopyTo(Array a, int i) { ((ICollection)m_items).CopyTo(a, i); }
        IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
    }

    /// <summary>A list that tells its owner when an item comes or goes (panel children, items...).</summary>
    public abstract class PresentationFrameworkCollection<T> : DependencyObject, IList<T>, IList
    {
        readonly List<T> m_list = new List<T>();
        internal Action<T> ItemAdded;
        internal Action<T> ItemRemoved;
        /// <summary>When set, told of an item set in place instead of a removal and an addition.</summary>
        internal Action<int> ItemReplaced;

        void Added(T v) { if (ItemAdded != null) ItemAdded(v); }
        void Removed(T v) { if (ItemRemoved != null) ItemRemoved(v); }

        public T this[int index]
        {
            get { return m_list[index]; }
            set
            {
                if (ItemReplaced != null) { m_list[index] = value; ItemReplaced(index); return; }
                Removed(m_list[index]); m_list[index] = value; Added(value);
            }
        }
        public int Count { get { return m_list.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(T value) { m_list.Add(value); Added(value); }
        public void Clear() { List<T> old = m_list.ToList(); m_list.Clear(); foreach (T v in old) Removed(v); }
        public bool Contains(T value) { return m_list.Contains(value); }
        public void CopyTo(T[] array, int index) { m_list.CopyTo(array, index); }
        public IEnumerator<T> GetEnumerator() { return m_list.GetEnumerator(); }
        public int IndexOf(T value) { return m_list.IndexOf(value); }
        public void Insert(int index, T value) { m_list.Insert(index, value); Added(value); }
        public bool Remove(T value) { bool r = m_list.Remove(value); if (r) Removed(value); return r; }
        public void RemoveAt(int index) { T v = m_list[index]; m_list.RemoveAt(index); Removed(v); }
        IEnumerator IEnumerable.GetEnumerator() { return m_list.GetEnumerator(); }
        int IList.Add(object v) { Add((T)v); return m_list.Count - 1; }
        bool IList.Contains(object v) { return v is T && m_list.Contains((T)v); }
        int IList.IndexOf(object v) { return v is T ? m_list.IndexOf((T)v) : -1; }
        void IList.Insert(int i, object v) { Insert(i, (T)v); }
        void IList.Remove(object v) { if (v is T) Remove((T)v); }
        bool IList.IsFixedSize { get { return false; } }
        object IList.this[int i] { get { return m_list[i]; } set { this[i] = (T)value; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
        void ICollection.CopyTo(Array a, int i) { ((ICollection)m_list).CopyTo(a, i); }
    }

    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; Parameters = pathParameters; }
        public PropertyPath(object parameter) { Parameters = new[] { parameter }; Path = parameter is DependencyProperty ? ((DependencyProperty)parameter).Name : Convert.ToString(parameter); }
        public string Path { get; private set; }
        internal object[] Parameters;
    }

    public class VisualStateManager : DependencyObject
    {
        /// <summary>
        /// Only records the name and always returns true, even for a state the control does not
        /// have. In Silverlight it returns false when the state is not found, and it runs the
        /// state's storyboards.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            control.CurrentState = stateName;
            return true;
        }
    }
}

namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's children go to.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public sealed class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
        public bool EnableRedrawRegions { get; set; }
    }

    public sealed class SilverlightHost
    {
        public SilverlightHost() { Settings = new Settings(); Content = new Content(); }
        public Settings Settings { get; private set; }
        public Content Content { get; private set; }
    }

    public sealed class Content
    {
        /// <summary>
        /// The host content size is fixed at 480 by 800, unlike Silverlight, which reports the size
        /// of the real display surface.
        /// </summary>
        public double ActualWidth { get { return 480; } }
        public double ActualHeight { get { return 800; } }
    }
}

namespace System.Windows.Threading
{
    /// <summary>The single UI thread: everything posted runs there, one at a time, in order.</summary>
    public sealed class Dispatcher
    {
        static Dispatcher s_ui = new Dispatcher();
        readonly Queue<Action> m_queue = new Queue<Action>();
        readonly object m_lock = new object();
        int m_busy;
        internal int ThreadId = -1;

        /// <summary>The dispatcher of the UI thread.</summary>
        public static Dispatcher UI { get { return s_ui; } }

        /// <summary>A fresh UI dispatcher, as when the phone starts an app again.</summary>
        public static void Reset() { s_ui = new Dispatcher(); }

        /// <summary>
        /// True only on the thread that last called RunPending. ThreadId starts at -1, so this is
        /// false on every thread until the queue has been run once. Silverlight instead compares
        /// against its actual UI thread.
        /// </summary>
        public bool CheckAccess() { return Environment.CurrentManagedThreadId == ThreadId; }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (m_lock) { m_queue.Enqueue(a); Monitor.PulseAll(m_lock); }
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        /// <summary>Runs what is queued, on the calling thread, until the queue is empty.</summary>
        public void RunPending()
        {
            ThreadId = Environment.CurrentManagedThreadId;
            while (true)
            {
                Action a;
                lock (m_lock)
                {
                    if (m_queue.Count == 0) return;
                    a = m_queue.Dequeue();
                    m_busy++;
                }
                try { Run(a); }
                finally { lock (m_lock) { m_busy--; Monitor.PulseAll(m_lock); } }
            }
        }

        /// <summary>Nothing queued and nothing running.</summary>
        internal bool IsIdle { get { lock (m_lock) return m_queue.Count == 0 && m_busy == 0; } }

        /// <summary>Waits until something is queued or the time has passed; false on timeout.</summary>
        public bool WaitForWork(int milliseconds)
        {
            lock (m_lock)
            {
                if (m_queue.Count > 0) return true;
                return Monitor.Wait(m_lock, milliseconds) && m_queue.Count > 0;
            }
        }

        /// <summary>Set by the phone: what happens when an exception reaches this dispatcher unhandled.</summary>
        public Action<Exception> Crashed;

        void Run(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                if (Application.Current != null && Application.Current.RaiseUnhandled(inner)) return;
                if (Crashed != null) Crashed(inner); else throw;
            }
        }
    }

    public sealed class DispatcherOperation
    {
    }

    /// <summary>The UI thread's context: what is posted to it runs on the dispatcher (WebClient raises its events there).</summary>
    public sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher m_dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { m_dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) { m_dispatcher.BeginInvoke(() => d(state)); }
        public override SynchronizationContext CreateCopy() { return this; }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public object Source { get; set; }
        public PropertyPath Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string ElementName { get; set; }
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }

        /// <summary>The value the binding gives for a source: the path walked, then the converter.</summary>
        internal static object Evaluate(Binding b, object source, Type targetType)
        {
            object value = source;
            string path = b.Path == null ? "" : b.Path.Path;
            if (!string.IsNullOrEmpty(path) && path != ".")
            {
                foreach (string part in path.Split('.'))
                {
                    if (value == null) break;
                    PropertyInfo p = value.GetType().GetProperty(part);
                    if (p != null) { value = p.GetValue(value); continue; }
                    FieldInfo f = value.GetType().GetField(part);
                    value = f != null ? f.GetValue(value) : null;
                }
            }
            if (b.Converter != null)
                value = b.Converter.Convert(value, targetType, b.ConverterParameter, Globalization.CultureInfo.CurrentCulture);
            if (b.StringFormat != null && value != null)
                value = string.Format(b.StringFormat.Contains("{") ? b.StringFormat : "{0:" + b.StringFormat + "}", value);
            return value;
        }
    }

    public enum BindingMode { OneWay, OneTime, TwoWay }

    public class BindingExpression
    {
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}
