// Stand-in for the Windows Phone 7.1 SDK: Silverlight controls (System.Windows.Controls and
// .Primitives, System.Windows.Documents, System.Windows.Shapes). Values are held, events raised,
// children and items kept in the element tree; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Control() { IsEnabled = true; IsTabStop = true; FontSize = 20; }
        [ThreadStatic] static Control s_focused; // the one with the keyboard focus (one per phone's UI thread): focusing another takes it away
        /// <summary>
        /// Always returns true here and takes focus even when the control is disabled or not a tab
        /// stop; Silverlight returns false for a control that cannot take focus.
        /// </summary>
        public bool Focus()
        {
            Control old = s_focused;
            if (old == this) return true;
            s_focused = this;
            if (old != null) old.RaiseLostFocus();
            RaiseGotFocus();
            return true;
        }
        /// <summary>
        /// Always null in this stub, whereas Silverlight returns the named element of the applied
        /// template.
        /// </summary>
        protected DependencyObject GetTemplateChild(string childName) { return null; }
        /// <summary>
        /// Calls OnApplyTemplate every time, with or without a Template, and always returns false;
        /// Silverlight builds the template's tree first and returns whether it did.
        /// </summary>
        public bool ApplyTemplate() { OnApplyTemplate(); return false; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        protected object DefaultStyleKey { get; set; }
        public Brush Foreground { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsTabStop { get; set; }
        public ControlTemplate Template { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
        internal string CurrentState;
    }

    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object m_content;
        DataTemplate m_template;
        UIElement m_visual;

        public object Content
        {
            get { return m_content; }
            set { m_content = value; OnContentChanged(); }
        }

        public DataTemplate ContentTemplate
        {
            get { return m_template; }
            set { m_template = value; OnContentChanged(); }
        }

        void OnContentChanged()
        {
            if (m_visual != null) DetachChild(m_visual);
            m_visual = m_content as UIElement;
            if (m_visual == null && m_content != null && m_template != null)
            {
                FrameworkElement fe = m_template.LoadContent() as FrameworkElement;
                if (fe != null) fe.DataContext = m_content;
                m_visual = fe;
            }
            AttachChild(m_visual);
        }

        internal override IEnumerable<UIElement> VisualChildren()
        {
            return m_visual == null ? Enumerable.Empty<UIElement>() : new[] { m_visual };
        }
    }

    public class ContentPresenter : FrameworkElement
    {
        /// <summary>
        /// Content is only held: it is not added to the element tree, unlike Silverlight, where the
        /// presenter shows it.
        /// </summary>
        public object Content { get; set; }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement m_content;
        public UserControl() { }
        public UIElement Content
        {
            get { return m_content; }
            set { DetachChild(m_content); m_content = value; AttachChild(value); }
        }
        internal override IEnumerable<UIElement> VisualChildren()
        {
            return m_content == null ? Enumerable.Empty<UIElement>() : new[] { m_content };
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        readonly UIElementCollection m_children = new UIElementCollection();
        public Panel()
        {
            m_children.ItemAdded = AttachChild;
            m_children.ItemRemoved = DetachChild;
        }
        public Brush Background { get; set; }
        public UIElementCollection Children { get { return m_children; } }
        internal override IEnumerable<UIElement> VisualChildren() { return m_children; }
    }

    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement> { }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));
        public Canvas() { }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
        public static void SetZIndex(UIElement element, int value) { element.SetValue(ZIndexProperty, value); }
        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static double GetTop(UIElement element) { return (double)element.GetValue(TopProperty); }
    }

    public class Grid : Panel
    {
        public Grid() { RowDefinitions = new RowDefinitionCollection(); ColumnDefinitions = new ColumnDefinitionCollection(); }
        public RowDefinitionCollection RowDefinitions { get; private set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; }
        public bool ShowGridLines { get; set; }
        public static void SetRow(FrameworkElement element, int value) { element.Attached["Grid.Row"] = value; }
        public static void SetColumn(FrameworkElement element, int value) { element.Attached["Grid.Column"] = value; }
        public static void SetRowSpan(FrameworkElement element, int value) { element.Attached["Grid.RowSpan"] = value; }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.Attached["Grid.ColumnSpan"] = value; }
    }

    public sealed class RowDefinition : DependencyObject { public GridLength Height { get; set; } }
    public sealed class ColumnDefinition : DependencyObject { public GridLength Width { get; set; } }
    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition> { }

    public enum Orientation { Vertical, Horizontal }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class VirtualizingPanel : Panel
    {
    }

    public class VirtualizingStackPanel : VirtualizingPanel
    {
        public Orientation Orientation { get; set; }
        public double VerticalOffset { get; internal set; }
        public double ViewportHeight { get { return ActualHeight; } }
    }

    public class WrapPanel : Panel
    {
        public Orientation Orientation { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }
    }

    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        UIElement m_child;
        public Border() { }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Thickness Padding { get; set; }
        public UIElement Child
        {
            get { return m_child; }
            set { DetachChild(m_child); m_child = value; AttachChild(value); }
        }
        internal override IEnumerable<UIElement> VisualChildren()
        {
            return m_child == null ? Enumerable.Empty<UIElement>() : new[] { m_child };
        }
    }

    public sealed class Image : FrameworkElement
    {
        ImageSource m_source;
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public Image() { }
        public Stretch Stretch { get; set; }
        public ImageSource Source
        {
            get { return m_source; }
            set
            {
                m_source = value;
                System.Windows.Media.Imaging.BitmapImage.WhenShown(value, () => m_source, ok =>
                {
                    if (ok && ImageOpened != null) ImageOpened(this, new RoutedEventArgs { OriginalSource = this });
                    if (!ok && ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs { OriginalSource = this });
                });
            }
        }
    }

    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        readonly InlineCollection m_inlines = new InlineCollection();
        string m_text;
        public TextBlock() { FontSize = 20; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public Brush Foreground { get; set; }
        public string Text
        {
            // Setting Text here leaves Inlines as they are and, once non-null, hides them from
            // Text; in Silverlight setting Text replaces the inlines with one Run. LineBreak
            // inlines add nothing to Text here.
            get { return m_text ?? string.Concat(m_inlines.OfType<Run>().Select(r => r.Text)); }
            set { m_text = value; }
        }
        public InlineCollection Inlines { get { return m_inlines; } }
        public TextAlignment TextAlignment { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public double LineHeight { get; set; }
        public Thickness Padding { get; set; }
    }

    public enum TextTrimming { None, WordEllipsis }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        string m_text = "";
        public event TextChangedEventHandler TextChanged;
        public event RoutedEventHandler SelectionChanged;
        public string Text
        {
            get { return m_text; }
            set
            {
                value = value ?? "";
                if (m_text == value) return;
                m_text = value;
                if (TextChanged != null) TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
            }
        }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public int MaxLength { get; set; }
        public bool AcceptsReturn { get; set; }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public System.Windows.Input.InputScope InputScope { get; set; }
        public void Select(int start, int length) { SelectionStart = start; SelectionLength = length; if (SelectionChanged != null) SelectionChanged(this, new RoutedEventArgs()); }
        public void SelectAll() { Select(0, m_text.Length); }
    }

    public sealed class PasswordBox : Control
    {
        string m_password = "";
        public event RoutedEventHandler PasswordChanged;
        public string Password
        {
            get { return m_password; }
            set
            {
                value = value ?? "";
                if (m_password == value) return;
                m_password = value;
                if (PasswordChanged != null) PasswordChanged(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
        public char PasswordChar { get; set; }
        public int MaxLength { get; set; }
    }

    [ContentProperty("Blocks")]
    public sealed class RichTextBox : Control
    {
        public RichTextBox() { Blocks = new BlockCollection(); }
        /// <summary>The elements shown inline in the paragraphs.</summary>
        internal override IEnumerable<UIElement> VisualChildren()
        {
            return Blocks.OfType<Paragraph>().SelectMany(p => p.Inlines.OfType<InlineUIContainer>()).Select(c => c.Child).Where(c => c != null);
        }
        public BlockCollection Blocks { get; private set; }
        string m_xaml;
        /// <summary>The content as a Section's markup: setting it replaces the blocks, and throws for markup that is not one.</summary>
        public string Xaml
        {
            // The getter gives back the last markup set, not markup built from the current Blocks
            // as Silverlight does, so blocks added in code do not show up in it.
            get { return m_xaml; }
            set
            {
                var section = (Section)System.Windows.Xaml.XamlLoader.Parse(value);
                Blocks.Clear();
                foreach (Block b in section.Blocks.ToList()) Blocks.Add(b);
                m_xaml = value;
            }
        }
        public TextWrapping TextWrapping { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class Button : ButtonBase
    {
        public Button() { }
    }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
    }

    public class CheckBox : ToggleButton
    {
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        internal override void Toggle()
        {
            if (IsChecked == true) return;
            IsChecked = true;
            // the others of its group (or of its parent) go off
            Panel parent = m_parent as Panel;
            if (parent == null) return;
            foreach (RadioButton other in parent.Children.OfType<RadioButton>())
                if (other != this && other.GroupName == GroupName) other.IsChecked = false;
        }
    }

    public class ProgressBar : RangeBase
    {
        public ProgressBar() { Maximum = 100; }
        public bool IsIndeterminate { get; set; }
    }

    public class Slider : RangeBase
    {
        public Orientation Orientation { get; set; }
    }

    [ContentProperty("Content")]
    public sealed class ScrollViewer : ContentControl
    {
        /// <summary>The vertical scroll bar of the viewer's template.</summary>
        internal readonly ScrollBar m_vertical = new ScrollBar { Orientation = Orientation.Vertical };
        public ScrollViewer() { AttachChild(m_vertical); }
        internal override IEnumerable<UIElement> VisualChildren() { return base.VisualChildren().Concat(new[] { m_vertical }); }
        public double VerticalOffset { get; private set; }
        public double HorizontalOffset { get; private set; }
        /// <summary>
        /// ScrollableHeight is always 0 here and the offsets are stored at once and unclamped;
        /// Silverlight limits the vertical offset to 0..ScrollableHeight, which depends on the
        /// content's size.
        /// </summary>
        public double ScrollableHeight { get { return 0; } }
        public double ViewportHeight { get { return ActualHeight; } }
        public double ExtentHeight { get { return ActualHeight; } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
        public void ScrollToHorizontalOffset(double offset) { HorizontalOffset = offset; }
    }

    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public sealed class ItemCollection : PresentationFrameworkCollection<object> { }

    public sealed class ItemContainerGenerator
    {
        readonly ItemsControl m_owner;
        internal ItemContainerGenerator(ItemsControl owner) { m_owner = owner; }
        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < m_owner.m_containers.Count ? m_owner.m_containers[index] : null;
        }
        public DependencyObject ContainerFromItem(object item)
        {
            int i = m_owner.View.IndexOf(item);
            return ContainerFromIndex(i);
        }
        public int IndexFromContainer(DependencyObject container) { return m_owner.m_containers.IndexOf(container as UIElement); }
        public object ItemFromContainer(DependencyObject container)
        {
            int i = IndexFromContainer(container);
            return i >= 0 ? m_owner.View[i] : null;
        }
    }

    /// <summary>Shows a list of items: each gets a container (the item itself when it is an element,
    /// else one built from ItemTemplate with the item as its DataContext).</summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        readonly ItemCollection m_items = new ItemCollection();
        IEnumerable m_source;
        DataTemplate m_template;
        internal List<UIElement> m_containers = new List<UIElement>();

        public ItemsControl()
        {
            m_items.ItemAdded = v => Regenerate();
            m_items.ItemRemoved = v => Regenerate();
            m_items.ItemReplaced = i => { if (m_lastView != null && i < m_lastView.Count) m_lastView[i] = null; Regenerate(); }; // a new container, bound again
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemContainerGenerator ItemContainerGenerator { get; private set; }
        public ItemCollection Items { get { return m_items; } }
        public ItemsPanelTemplate ItemsPanel { get; set; }
        public string DisplayMemberPath { get; set; }

        public DataTemplate ItemTemplate
        {
            get { return m_template; }
            set { m_template = value; m_containers.ForEach(DetachChild); m_containers.Clear(); Regenerate(); }
        }

        public IEnumerable ItemsSource
        {
            get { return m_source; }
            set
            {
                INotifyCollectionChanged old = m_source as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= SourceChanged;
                m_source = value;
                INotifyCollectionChanged now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += SourceChanged;
                Regenerate();
                // the layout pass reads a list that tells no changes again, with what was added since
                if (now == null && value != null) Dispatcher.BeginInvoke(() => { if (m_source == value) Regenerate(); });
            }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) { Regenerate(); }

        /// <summary>The items shown: ItemsSource when set, else Items.</summary>
        internal List<object> View { get { return m_source != null ? m_source.Cast<object>().ToList() : m_items.ToList(); } }

        internal virtual UIElement CreateContainer(object item)
        {
            if (item is UIElement) return (UIElement)item;
            ContentPresenterItem c = new ContentPresenterItem();
            Fill(c, item);
            return c;
        }

        internal void Fill(ContentControl c, object item)
        {
            c.DataContext = item;
            c.ContentTemplate = m_template;
            c.Content = item;
        }

        internal void Regenerate()
        {
            List<object> view = View;
            var old = new Dictionary<object, UIElement>(ReferenceEqualityComparer.Instance);
            List<object> oldView = m_lastView ?? new List<object>();
            for (int i = 0; i < m_containers.Count && i < oldView.Count; i++)
                if (oldView[i] != null && !old.ContainsKey(oldView[i])) old[oldView[i]] = m_containers[i];
            var containers = new List<UIElement>();
            foreach (object item in view)
            {
                UIElement c;
                if (item == null || !old.TryGetValue(item, out c)) c = CreateContainer(item);
                else old.Remove(item);
                containers.Add(c);
            }
            foreach (UIElement gone in m_containers.Except(containers).ToList()) DetachChild(gone);
            foreach (UIElement c in containers.Except(m_containers).ToList()) AttachChild(c);
            m_containers = containers;
            m_lastView = view;
            OnItemsChanged();
        }
        List<object> m_lastView;

        internal virtual void OnItemsChanged() { }

        internal override IEnumerable<UIElement> VisualChildren() { return m_containers; }
    }

    /// <summary>The container of one item of a plain ItemsControl.</summary>
    public class ContentPresenterItem : ContentControl
    {
    }

    public class ListBox : Selector
    {
        /// <summary>The vertical scroll bar of the list's template; its Maximum is the number of rows.</summary>
        internal readonly ScrollBar m_vertical = new ScrollBar { Orientation = Orientation.Vertical };
        public ListBox() { AttachChild(m_vertical); }
        internal override IEnumerable<UIElement> VisualChildren() { return base.VisualChildren().Concat(new[] { m_vertical }); }
        internal override void OnItemsChanged() { base.OnItemsChanged(); m_vertical.Maximum = m_containers.Count; }
        /// <summary>
        /// SelectionMode is only held: selection here stays single, with no SelectedItems.
        /// </summary>
        public SelectionMode SelectionMode { get; set; }
        /// <summary>
        /// Does nothing here; Silverlight scrolls the list to bring the item into view.
        /// </summary>
        public void ScrollIntoView(object item) { }

        internal override UIElement CreateContainer(object item)
        {
            if (item is ListBoxItem) return (UIElement)item;
            ListBoxItem c = new ListBoxItem();
            Fill(c, item);
            return c;
        }
    }

    public enum SelectionMode { Single, Multiple, Extended }

    public class ListBoxItem : ContentControl
    {
        public ListBoxItem() { }
        /// <summary>
        /// A plain property here: setting it does not change the ListBox's selection, as it does in
        /// Silverlight.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    public class Page : UserControl
    {
        public Page() { }
        protected virtual void OnNavigatedFrom(Navigation.NavigationEventArgs e) { }
        protected virtual void OnNavigatedTo(Navigation.NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(Navigation.NavigatingCancelEventArgs e) { }
        public Navigation.NavigationContext NavigationContext { get; internal set; }
        public Navigation.NavigationService NavigationService { get; internal set; }
        public string Title { get; set; }

        internal void CallNavigatedTo(Navigation.NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void CallNavigatedFrom(Navigation.NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void CallNavigatingFrom(Navigation.NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public enum ClickMode { Release, Press, Hover }

    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        public ClickMode ClickMode { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        /// <summary>What a touch on the button does: Click, and the command if one is bound.</summary>
        internal virtual void OnClick()
        {
            if (!IsEnabled) return;
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? m_checked = false;
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public bool? IsChecked
        {
            get { return m_checked; }
            set
            {
                if (m_checked == value) return;
                m_checked = value;
                // Setting null raises Unchecked here; Silverlight raises Indeterminate, an event
                // this stub lacks.
                RoutedEventHandler h = value == true ? Checked : Unchecked;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
        public bool IsThreeState { get; set; }

        /// <summary>
        /// IsThreeState is ignored: a tap goes from true to false and from false or null to true,
        /// never to null as a three-state Silverlight toggle does.
        /// </summary>
        internal virtual void Toggle() { IsChecked = IsChecked != true; }

        internal override void OnClick()
        {
            if (!IsEnabled) return;
            Toggle();
            base.OnClick();
        }
    }

    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        UIElement m_child;
        bool m_open;
        public event EventHandler Opened;
        public event EventHandler Closed;
        public Popup() { }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public UIElement Child
        {
            get { return m_child; }
            set { DetachChild(m_child); m_child = value; AttachChild(value); }
        }
        public bool IsOpen
        {
            get { return m_open; }
            set
            {
                if (m_open == value) return;
                m_open = value;
                if (value && m_child != null && !m_child.m_loaded) m_child.RaiseLoaded();
                EventHandler h = value ? Opened : Closed;
                if (h != null) h(this, EventArgs.Empty);
            }
        }
        internal override IEnumerable<UIElement> VisualChildren()
        {
            return m_child == null ? Enumerable.Empty<UIElement>() : new[] { m_child };
        }
    }

    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Clr("Maximum", typeof(RangeBase));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Clr("Minimum", typeof(RangeBase));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Clr("Value", typeof(RangeBase));
        double m_value;
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        /// <summary>
        /// Maximum starts at 0 here (Silverlight's RangeBase starts at 1), so until it is set every
        /// Value is clamped to 0; changing Minimum or Maximum later does not pull Value back into
        /// range as Silverlight does.
        /// </summary>
        public double Maximum { get; set; }
        public double Minimum { get; set; }
        public double SmallChange { get; set; }
        public double LargeChange { get; set; }
        public double Value
        {
            get { return m_value; }
            set
            {
                double old = m_value;
                m_value = Math.Max(Minimum, Math.Min(Maximum, value));
                if (old != m_value && ValueChanged != null) ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(old, m_value));
            }
        }
    }

    public sealed class ScrollBar : RangeBase
    {
        public Orientation Orientation { get; set; }
        public double ViewportSize { get; set; }
    }

    /// <summary>Keeps SelectedIndex and SelectedItem in step and raises SelectionChanged.</summary>
    public abstract class Selector : ItemsControl
    {
        int m_index = -1;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return m_index; }
            set { Select(value); }
        }

        public object SelectedItem
        {
            get { List<object> v = View; return m_index >= 0 && m_index < v.Count ? v[m_index] : null; }
            set { Select(View.IndexOf(value)); }
        }

        internal void Select(int index, bool raise = true)
        {
            if (index < -1 || index >= View.Count) throw new ArgumentOutOfRangeException("value");
            if (index == m_index) return;
            object old = SelectedItem;
            m_index = index;
            for (int i = 0; i < m_containers.Count; i++)
            {
                ListBoxItem li = m_containers[i] as ListBoxItem;
                if (li != null) li.IsSelected = i == index;
            }
            if (raise) RaiseSelectionChanged(old == null ? new object[0] : new[] { old }, index < 0 ? new object[0] : new[] { SelectedItem });
        }

        internal bool m_raised;

        internal void RaiseSelectionChanged(IList removed, IList added)
        {
            m_raised = true;
            if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        internal override void OnItemsChanged()
        {
            if (m_index >= View.Count) { m_index = -1; }
        }
    }
}

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
    }
    public abstract class Block : TextElement { }
    public abstract class Inline : TextElement { }
    public sealed class BlockCollection : PresentationFrameworkCollection<Block> { }
    public sealed class InlineCollection : PresentationFrameworkCollection<Inline> { }

    [ContentProperty("Text")]
    public sealed class Run : Inline
    {
        public string Text { get; set; }
    }

    public sealed class LineBreak : Inline { }

    [ContentProperty("Child")]
    public sealed class InlineUIContainer : Inline
    {
        public InlineUIContainer() { }
        public UIElement Child { get; set; }
    }

    [ContentProperty("Blocks")]
    public sealed class Section : Block
    {
        public Section() { Blocks = new BlockCollection(); }
        public BlockCollection Blocks { get; private set; }
    }

    [ContentProperty("Inlines")]
    public sealed class Paragraph : Block
    {
        public Paragraph() { Inlines = new InlineCollection(); }
        public InlineCollection Inlines { get; private set; }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public Stretch Stretch { get; set; }
    }
    public sealed class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
    public sealed class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }
    public sealed class Ellipse : Shape { }
    public sealed class Path : Shape
    {
        public Geometry Data { get; set; }
    }
}
