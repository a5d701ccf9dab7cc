// Stand-in for the phone itself (OS, screen, touch): starts an app from its install folder and
// runs its UI thread; takes the typed commands of the console phone (stubs/Phone) and the tests.
// What the phone shows on its own is printed as "[phone] ..." lines.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone.Host
{
    public sealed class Phone : IDisposable
    {
        readonly TextWriter m_out;
        Thread m_ui;
        volatile bool m_stop, m_closed;

        static int s_threadsWatched;

        public Phone(TextWriter output) { m_out = TextWriter.Synchronized(output); }

        /// <summary>The app has closed (Back on its first page, quit) or stopped on an exception.</summary>
        public bool Closed { get { return m_closed; } }

        PhoneApplicationFrame Frame { get { return PhoneApplicationFrame.Created; } }
        Page CurrentPage { get { return Frame == null ? null : Frame.Content as Page; } }

        /// <summary>Starts the app as the phone does: install folder current, App created, Launching, start page.</summary>
        public void Start(Func<Application> createApp, string installFolder)
        {
            Directory.SetCurrentDirectory(installFolder);
            string start = "/" + XDocument.Load(Path.Combine(installFolder, "WMAppManifest.xml")).Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            Device.Reset();
            Device.Output = m_out.WriteLine;
            Dispatcher.Reset();
            // an exception that leaves one of the app's own threads stops the app, as on the phone, not the phone
            if (Interlocked.Exchange(ref s_threadsWatched, 1) == 0)
                System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e =>
                {
                    Dispatcher.UI.BeginInvoke(() => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw());
                    return true;
                });
            Dispatcher.UI.Crashed = e => { Device.Print("the app stopped: " + e.GetType().Name + ": " + e.Message); Console.Error.WriteLine(e); m_closed = true; };
            IsolatedStorageSettings.Reset();
            PhoneApplicationFrame.Created = null;
            m_ui = new Thread(Loop) { IsBackground = true, Name = "UI" };
            m_ui.Start();
            Run(() =>
            {
                createApp();
                PhoneApplicationService.Current.RaiseLaunching();
                Frame.Navigate(new Uri(start, UriKind.Relative));
            });
        }

        void Loop()
        {
            Dispatcher ui = Dispatcher.UI;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(ui));
            while (!m_stop)
            {
                ui.WaitForWork(50);
                ui.RunPending();
            }
        }

        /// <summary>Runs a on the UI thread and waits until the app is idle or shows a message box.</summary>
        void Run(Action a)
        {
            if (m_closed) return;
            var done = new ManualResetEventSlim();
            Dispatcher.UI.BeginInvoke(() => { try { a(); } finally { done.Set(); } });
            DateTime limit = DateTime.Now.AddSeconds(10);
            while (!done.Wait(10) && !m_closed && Device.ShowingMessageBox == null && DateTime.Now < limit) { }
            Settle();
        }

        void Settle()
        {
            DateTime limit = DateTime.Now.AddSeconds(10);
            int quiet = 0;
            while (!m_closed && Device.ShowingMessageBox == null && quiet < 3 && DateTime.Now < limit)
            {
                Thread.Sleep(10);
                quiet = Dispatcher.UI.IsIdle ? quiet + 1 : 0;
            }
        }

        /// <summary>Runs one typed command (see README).</summary>
        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || m_closed) return;
            m_out.WriteLine("> " + line);
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen": Screen(); break;
                case "tap": Run(() => { UIElement e = Find(arg); if (e == null) Say("nothing to tap: " + arg); else Touch(Beneath(e)); }); break;
                case "type":
                    string[] nt = arg.Split(new[] { ' ' }, 2);
                    Run(() => Type(nt[0], nt.Length > 1 ? nt[1] : ""));
                    break;
                case "select":
                    string[] ni = arg.Split(' ');
                    Run(() => Select(ni[0], int.Parse(ni[1])));
                    break;
                case "scroll": Run(() => Scroll(arg)); break;
                case "hold": Run(() => Hold(arg)); break;
                case "flick": Run(() => Flick(arg)); break;
                case "menu": Run(() => Menu(arg)); break;
                case "enter": Run(() => { UIElement e = Find(arg); if (e == null) Say("nothing to type in: " + arg); else e.RaiseKey(System.Windows.Input.Key.Enter); }); break;
                case "appbar": Run(() => AppBar(arg)); break;
                case "back": Run(Back); break;
                case "go": Run(() => Frame.Navigate(new Uri(arg, UriKind.Relative))); break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)));
                    Settle();
                    break;
                case "ok": Answer(MessageBoxResult.OK); break;
                case "cancel": Answer(MessageBoxResult.Cancel); break;
                case "network": Device.NetworkOn = arg == "on"; break;
                case "away":
                    Run(() => { PhoneApplicationService.Current.RaiseDeactivated(); Device.Print("Start screen"); });
                    Run(() => PhoneApplicationService.Current.RaiseActivated(true));
                    break;
                case "quit": Close(); break;
                default: Say("unknown command: " + parts[0]); break;
            }
        }

        void Say(string text) { m_out.WriteLine(text); }

        void Answer(MessageBoxResult r)
        {
            if (Device.ShowingMessageBox == null) { Say("no message box is showing"); return; }
            Device.Answer(r);
            Settle();
        }

        /// <summary>The hardware Back key: the page may cancel it; on the first page the app closes.</summary>
        void Back()
        {
            var page = CurrentPage as PhoneApplicationPage;
            if (page != null && page.PressBack()) return;
            var e = new CancelEventArgs();
            Frame.RaiseBackKeyPress(e);
            if (e.Cancel) return;
            if (Frame.CanGoBack) Frame.GoBack();
            else Closing();
        }

        /// <summary>Closes the app (Closing), as Back on its first page or the end of input does.</summary>
        public void Close()
        {
            Run(Closing);
        }

        void Closing()
        {
            if (m_closed) return;
            PhoneApplicationService.Current.RaiseClosing();
            Device.Print("the app closed");
            m_closed = true;
        }

        public void Dispose()
        {
            if (Device.ShowingMessageBox != null) Answer(MessageBoxResult.Cancel);
            Close();
            m_stop = true;
            if (m_ui != null) m_ui.Join(2000);
        }

        // ---- touch and keyboard ----

        static void Touch(UIElement element)
        {
            element.RaiseMouseDown();
            UIElement pressed = Upward(element).FirstOrDefault(e => e is ButtonBase || e is ToggleSwitch);
            if (pressed is ButtonBase) ((ButtonBase)pressed).OnClick();
            else if (pressed != null) ((ToggleSwitch)pressed).Toggle();
            element.RaiseMouseUp();
            UIElement item = Upward(element).FirstOrDefault(e => e is ListBoxItem && e.m_parent is Selector);
            if (item != null) ((Selector)item.m_parent).Select(((Selector)item.m_parent).m_containers.IndexOf(item));
            element.RaiseTap();
            foreach (UIElement e in Upward(element).Where(e => ListenerOf(e) != null)) ListenerOf(e).RaiseTap(e);
        }

        /// <summary>What a touch on e reaches: e, or where e lets touches through (IsHitTestVisible false), the element
        /// of its canvas that lies under e's top left corner.</summary>
        static UIElement Beneath(UIElement e)
        {
            var canvas = e.m_parent as Canvas;
            if (e.IsHitTestVisible || canvas == null) return e;
            double x = Canvas.GetLeft(e), y = Canvas.GetTop(e);
            return canvas.Children.OfType<FrameworkElement>().LastOrDefault(c => c != e && c.IsHitTestVisible && Canvas.GetLeft(c) <= x && x < Canvas.GetLeft(c) + c.Width
                && Canvas.GetTop(c) <= y && y < Canvas.GetTop(c) + c.Height) ?? e;
        }

        /// <summary>The element and the elements holding it, innermost first.</summary>
        static IEnumerable<UIElement> Upward(UIElement element)
        {
            for (UIElement e = element; e != null; e = e.m_parent as UIElement) yield return e;
        }

        static GestureListener ListenerOf(UIElement e)
        {
            object listener;
            return e.Attached.TryGetValue("GestureService.GestureListener", out listener) ? (GestureListener)listener : null;
        }

        void Type(string name, string text)
        {
            UIElement e = Find(name);
            if (e != null && !(e is TextBox) && !(e is PasswordBox)) e = Visible(e).FirstOrDefault(c => c is TextBox || c is PasswordBox) ?? e; // a control that holds the box
            if (e is TextBox) { ((Control)e).Focus(); ((TextBox)e).Text = text; }
            else if (e is PasswordBox) { ((Control)e).Focus(); ((PasswordBox)e).Password = text; }
            else Say("no text box: " + name);
        }

        void Select(string name, int index)
        {
            UIElement e = Find(name);
            if (e is Selector) ((Selector)e).Select(index);
            else if (e is Panorama) ((Panorama)e).Select(index, true);
            else Say("no list: " + name);
        }

        /// <summary>"left [X]" or "right [X]": a horizontal flick on X, or on the first element that listens for flicks.</summary>
        void Flick(string arg)
        {
            string[] dx = arg.Split(new[] { ' ' }, 2);
            UIElement e = dx.Length > 1 ? Find(dx[1]) : Visible(CurrentPage).FirstOrDefault(v => ListenerOf(v) != null);
            UIElement flicked = Upward(e).FirstOrDefault(u => ListenerOf(u) != null && ListenerOf(u).HandlesFlick);
            if (flicked == null) Say("nothing to flick: " + arg);
            else ListenerOf(flicked).RaiseFlick(flicked, dx[0] == "left");
        }

        ContextMenu m_menu;

        /// <summary>Touch and hold on X: opens the context menu of X or of an element holding it, and lists its items.</summary>
        void Hold(string x)
        {
            UIElement e = Find(x);
            if (e == null) { Say("nothing to hold: " + x); return; }
            e.RaiseHold();
            UIElement holder = Upward(e).FirstOrDefault(u => u.Attached.ContainsKey("ContextMenuService.ContextMenu"));
            m_menu = holder == null ? null : holder.Attached["ContextMenuService.ContextMenu"] as ContextMenu;
            if (m_menu == null) return;
            m_menu.IsOpen = true;
            Device.Print("menu: " + string.Join(" | ", m_menu.Items.OfType<MenuItem>().Select(i => i.Header + (i.IsEnabled ? "" : " (off)"))));
        }

        /// <summary>Clicks the item of the open context menu with that header.</summary>
        void Menu(string header)
        {
            MenuItem item = m_menu == null || !m_menu.IsOpen ? null : m_menu.Items.OfType<MenuItem>().FirstOrDefault(i => i.Header as string == header);
            if (item == null) { Say("no menu item: " + header); return; }
            m_menu.IsOpen = false;
            item.OnClick();
        }

        /// <summary>Scrolls the list or scroll viewer named X, or the one that holds the element X, to its end.</summary>
        void Scroll(string x)
        {
            UIElement e = Upward(Find(x)).FirstOrDefault(u => u is ListBox || u is ScrollViewer);
            if (e == null) { Say("nothing to scroll: " + x); return; }
            ScrollBar bar = e is ListBox ? ((ListBox)e).m_vertical : ((ScrollViewer)e).m_vertical;
            if (e is ScrollViewer) // there is no layout here: the end lies below what was scrolled to before
            {
                var content = ((ScrollViewer)e).Content as FrameworkElement;
                bar.Maximum = Math.Max(bar.Value + 1, content == null || double.IsNaN(content.Height) ? 0 : content.Height);
            }
            bar.Value = bar.Maximum;
        }

        void AppBar(string text)
        {
            var item = BarItems().FirstOrDefault(i => i.Text == text) as ApplicationBarMenuItem;
            if (item == null) Say("no application bar item: " + text);
            else item.PerformClick();
        }

        /// <summary>The buttons and menu items of the page's application bar, when it shows.</summary>
        IEnumerable<IApplicationBarMenuItem> BarItems()
        {
            var page = CurrentPage as PhoneApplicationPage;
            IApplicationBar bar = page == null ? null : page.ApplicationBar;
            if (bar == null || !bar.IsVisible) return Enumerable.Empty<IApplicationBarMenuItem>();
            return bar.Buttons.Cast<IApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<IApplicationBarMenuItem>());
        }

        // ---- the screen ----

        static bool Shown(UIElement e) { return e.Visibility == Visibility.Visible && !(e is Popup && !((Popup)e).IsOpen); }

        /// <summary>The visible element named X, or else the first visible one whose text is X, or else of type X.</summary>
        UIElement Find(string x)
        {
            List<UIElement> all = Visible(CurrentPage).ToList();
            return all.FirstOrDefault(e => e is FrameworkElement && ((FrameworkElement)e).Name == x) ?? all.FirstOrDefault(e => TextOf(e) == x)
                ?? all.FirstOrDefault(e => e.GetType().Name == x);
        }

        static IEnumerable<UIElement> Visible(UIElement root)
        {
            if (root == null || !Shown(root)) yield break;
            yield return root;
            foreach (UIElement c in root.VisualChildren())
                foreach (UIElement e in Visible(c)) yield return e;
        }

        void Screen()
        {
            var sb = new StringBuilder();
            Action print = () =>
            {
                Page page = CurrentPage;
                if (page == null) { sb.AppendLine("(no page)"); return; }
                sb.AppendLine("page " + Frame.CurrentSource);
                Print(page, 1, sb);
                List<string> bar = BarItems().Select(i => i.Text).ToList();
                if (bar.Count > 0) sb.AppendLine("  application bar: " + string.Join(" | ", bar));
            };
            if (Device.ShowingMessageBox != null) { sb.AppendLine("MessageBox " + Device.ShowingMessageBox); print(); } // the UI thread waits for the answer
            else Run(print);
            m_out.Write(sb.ToString());
        }

        static void Print(UIElement e, int depth, StringBuilder sb)
        {
            if (!Shown(e) || e is ScrollBar) return;
            string name = e is FrameworkElement ? ((FrameworkElement)e).Name : null;
            string text = TextOf(e);
            bool shown = name != null || text != null || e is Control;
            if (shown)
            {
                sb.Append(' ', depth * 2).Append(e.GetType().Name);
                if (name != null) sb.Append(" #").Append(name);
                if (text != null) sb.Append(" \"").Append(text).Append('"');
                object inView = e.m_parent is Panorama ? ((Panorama)e.m_parent).SelectedItem : e.m_parent is Pivot ? ((Pivot)e.m_parent).SelectedItem : null;
                if (inView == e) sb.Append(" (in view)");
                sb.AppendLine();
            }
            foreach (UIElement c in e.VisualChildren()) Print(c, shown ? depth + 1 : depth, sb);
        }

        static string TextOf(UIElement e)
        {
            if (e is TextBlock) return ((TextBlock)e).Text;
            if (e is TextBox) return ((TextBox)e).Text;
            if (e is PasswordBox) return new string('*', (((PasswordBox)e).Password ?? "").Length);
            if (e is ToggleSwitch) return ((ToggleSwitch)e).Header + (((ToggleSwitch)e).IsChecked == true ? " [on]" : " [off]");
            if (e is RichTextBox) // its runs' text; the elements it shows inline are its children
            {
                string text = string.Join("\n", ((RichTextBox)e).Blocks.OfType<System.Windows.Documents.Paragraph>().Select(p => string.Concat(p.Inlines.OfType<System.Windows.Documents.Run>().Select(r => r.Text))));
                return text.Trim().Length == 0 ? null : text;
            }
            if (e is RadioButton || e is CheckBox) return ((ContentControl)e).Content + (((ToggleButton)e).IsChecked == true ? " [x]" : " [ ]");
            if (e is HubTile) return ((HubTile)e).Title;
            if (e is PanoramaItem) return ((PanoramaItem)e).Header as string;
            if (e is PivotItem) return ((PivotItem)e).Header as string;
            if (e is ContentControl && ((ContentControl)e).ContentTemplate == null) return ((ContentControl)e).Content as string; // else the template shows it
            var image = e is Image ? ((Image)e).Source as BitmapImage : null;
            if (image != null && image.UriSource == null) return "(a picture read from a stream)";
            return image != null && image.UriSource != null ? image.UriSource.OriginalString : null;
        }
    }
}
