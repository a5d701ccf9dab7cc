// Stand-in for the Windows Phone 7.1 SDK: page navigation (System.Windows.Navigation, Frame).
// A URI names a XAML file embedded in the app; its x:Class is the page created. Navigation is
// queued on the UI thread as on the phone, keeps a back stack of page instances and calls the
// page callbacks (OnNavigatingFrom, OnNavigatedFrom, Navigated, OnNavigatedTo, Loaded).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    public sealed class FragmentNavigationEventArgs : EventArgs { }
    public delegate void FragmentNavigationEventHandler(object sender, FragmentNavigationEventArgs e);

    public sealed class JournalEntry : DependencyObject
    {
        internal Page Page;
        internal JournalEntry(Uri source, Page page) { Source = source; Page = page; }
        public Uri Source { get; private set; }
    }

    public sealed class JournalEntryRemovedEventArgs : EventArgs
    {
        internal JournalEntryRemovedEventArgs(JournalEntry e) { Entry = e; }
        public JournalEntry Entry { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public NavigationMode NavigationMode { get; private set; }
        public Uri Uri { get; private set; }
        /// <summary>
        /// Always true in this stub, whereas on the phone it is false for navigations that cannot
        /// be cancelled, such as leaving the app.
        /// </summary>
        public bool IsCancelable { get { return true; } }
    }
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri, NavigationMode mode) { Content = content; Uri = uri; NavigationMode = mode; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        /// <summary>
        /// Always true here, whereas on the phone it is false when the navigation was started from
        /// outside the app.
        /// </summary>
        public bool IsNavigationInitiator { get { return true; } }
    }

    public sealed class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception e) { Uri = uri; Exception = e; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public sealed class NavigationService
    {
        readonly Frame m_frame;
        internal NavigationService(Frame frame) { m_frame = frame; }

        public event EventHandler<JournalEntryRemovedEventArgs> JournalEntryRemoved;
        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        /// <summary>
        /// Never raised in this stub, because nothing in the class invokes it; Silverlight raises
        /// it when a URI fragment is navigated to.
        /// </summary>
        public event FragmentNavigationEventHandler FragmentNavigation;

        public bool CanGoBack { get { return m_frame.CanGoBack; } }
        public bool CanGoForward { get { return false; } }
        public Uri CurrentSource { get { return m_frame.CurrentSource; } }
        public Uri Source { get { return m_frame.CurrentSource; } set { Navigate(value); } }
        public IEnumerable<JournalEntry> BackStack { get { return m_frame.BackStack; } }

        public void GoBack() { m_frame.GoBack(); }
        public void GoForward() { throw new InvalidOperationException("No forward navigation on the phone"); }
        public bool Navigate(Uri source) { return m_frame.Navigate(source); }
        /// <summary>
        /// Does nothing in this stub, unlike Silverlight, where it stops a navigation that has not
        /// been processed yet; here a queued navigation still runs on its dispatch.
        /// </summary>
        public void StopLoading() { }
        public JournalEntry RemoveBackEntry() { return m_frame.RemoveBackEntry(); }

        internal bool RaiseNavigating(NavigatingCancelEventArgs e) { if (Navigating != null) Navigating(m_frame, e); return !e.Cancel; }
        internal void RaiseNavigated(NavigationEventArgs e) { if (Navigated != null) Navigated(m_frame, e); }
        internal bool RaiseFailed(NavigationFailedEventArgs e) { if (NavigationFailed != null) NavigationFailed(m_frame, e); return e.Handled; }
        internal void RaiseRemoved(JournalEntry j) { if (JournalEntryRemoved != null) JournalEntryRemoved(m_frame, new JournalEntryRemovedEventArgs(j)); }
    }
}

namespace System.Windows.Controls
{
    public class Frame : ContentControl
    {
        readonly List<JournalEntry> m_back = new List<JournalEntry>();
        readonly NavigationService m_service;
        Uri m_pending;

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<JournalEntryRemovedEventArgs> JournalEntryRemoved;

        public Frame()
        {
            m_service = new NavigationService(this);
            m_loaded = true; // the frame is the phone's screen
        }

        public Uri CurrentSource { get; private set; }
        public Uri Source { get { return CurrentSource; } set { Navigate(value); } }
        public bool CanGoBack { get { return m_back.Count > 0; } }
        public bool CanGoForward { get { return false; } }
        public IEnumerable<JournalEntry> BackStack { get { return m_back.AsEnumerable().Reverse().ToList(); } }

        /// <summary>Queues a navigation to the page that the URI's XAML names.</summary>
        public bool Navigate(Uri source)
        {
            // a newer request replaces one that has not started yet
            bool queued = m_pending != null;
            m_pending = source;
            if (!queued) Dispatcher.BeginInvoke(() => { Uri target = m_pending; m_pending = null; NavigateNow(target); });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            Dispatcher.BeginInvoke(() =>
            {
                if (!CanGoBack) return;
                JournalEntry target = m_back[m_back.Count - 1];
                if (!Leave(target.Source, NavigationMode.Back)) return;
                m_back.RemoveAt(m_back.Count - 1);
                Show(target.Page, target.Source, NavigationMode.Back);
            });
        }

        public void GoForward() { throw new InvalidOperationException(); }

        public JournalEntry RemoveBackEntry()
        {
            if (m_back.Count == 0) return null;
            JournalEntry j = m_back[m_back.Count - 1];
            m_back.RemoveAt(m_back.Count - 1);
            if (JournalEntryRemoved != null) JournalEntryRemoved(this, new JournalEntryRemovedEventArgs(j));
            m_service.RaiseRemoved(j);
            return j;
        }

        void NavigateNow(Uri source)
        {
            if (!Leave(source, NavigationMode.New)) return;
            Page page;
            try
            {
                page = Xaml.XamlLoader.CreatePage(source);
            }
            catch (Exception ex)
            {
                Exception inner = ex is Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                var failed = new NavigationFailedEventArgs(source, inner);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (!m_service.RaiseFailed(failed) && !failed.Handled) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(inner).Throw();
                return;
            }
            Page old = Content as Page;
            if (old != null) m_back.Add(new JournalEntry(CurrentSource, old));
            Show(page, source, NavigationMode.New);
        }

        /// <summary>Asks the current page whether it may be left.</summary>
        bool Leave(Uri target, NavigationMode mode)
        {
            var e = new NavigatingCancelEventArgs(target, mode);
            if (Navigating != null) Navigating(this, e);
            if (e.Cancel || !m_service.RaiseNavigating(e)) return false;
            Page old = Content as Page;
            if (old != null) old.CallNavigatingFrom(e);
            return !e.Cancel;
        }

        /// <summary>Tells the page left that it is left for page (the new content), then shows page.</summary>
        void Show(Page page, Uri source, NavigationMode mode)
        {
            Page old = Content as Page;
            if (old != null) old.CallNavigatedFrom(new NavigationEventArgs(page, source, mode));
            CurrentSource = source;
            page.NavigationService = m_service;
            page.NavigationContext = new NavigationContext(ParseQuery(source));
            Content = page; // the old page leaves the tree (Unloaded), the new one is loaded after
            var e = new NavigationEventArgs(page, source, mode);
            if (Navigated != null) Navigated(this, e);
            m_service.RaiseNavigated(e);
            page.CallNavigatedTo(e);
        }

        /// <summary>The page's own query keys, unescaped as the phone does.</summary>
        internal static IDictionary<string, string> ParseQuery(Uri uri)
        {
            var q = new Dictionary<string, string>();
            string s = uri.OriginalString;
            int i = s.IndexOf('?');
            if (i < 0) return q;
            foreach (string pair in s.Substring(i + 1).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string v = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
                q[k] = v;
            }
            return q;
        }
    }
}
