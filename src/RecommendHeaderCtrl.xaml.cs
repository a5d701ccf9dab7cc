/*
 * Code-behind for a control that shows subjects in SubjectListBox, and every collection it binds
 * gets an extra "更多.." entry with id -1. The constructors load the item template and bind the
 * first subjects, RefreshSubjects rebinds later, and the manipulation handlers keep touch gestures
 * inside the list. Set IsAppsHeader before binding, since the extra entry copies it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using AppMarket.Views.UserControls;
using System.Collections.ObjectModel;
using AppMarket.Model;

namespace AppMarket
{
    public partial class RecommendHeaderCtrl : UserControl
    {
        public static NavigateArgs ClickedItem;

        public List<SubjectCtrl> Sctrls;

        public bool IsAppsHeader = true;
        public RecommendHeaderCtrl()
        {
            InitializeComponent();
            // The template is read before the control's resources are cleared and dropped on the
            // next lines, so this lookup has to come first.
            SubjectListBox.ItemTemplate = Resources["SubjectItemStyle"] as DataTemplate;
            Resources.Clear();
            Resources = null;
        }

        public RecommendHeaderCtrl(ObservableCollection<Subject> subs, ObservableCollection<ShouFaItemData> lists)
            : this()
        {
            AppendShouFaSubjectItem(subs);
        }


        private void SubjectListBox_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Marking the manipulation handled stops it from routing to ancestors' ordinary
            // handlers, so a swipe on the list is not handled again by a containing control.
            e.Handled = true;
        }

        private void SubjectListBox_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
        }

        private void SubjectListBox_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
        }

        public SolidColorBrush NameForeground
        {
            set
            {
                SubjectListBox.Foreground = value;
            }
        }

        public void AppendShouFaSubjectItem(ObservableCollection<Subject> subs)
        {
            SubjectListBox.Items.Clear();
            // The caller's collection is changed in place: each call appends one more "更多.."
            // entry, so binding the same collection twice leaves two of them.
            subs.Add(new Subject()
            {
                name = "更多..",
                imgUrl = "/Images/otherspng.png",
                date = null,
                id = -1,
                info = null,
                viewnum = -1,
                IsAppSubject = IsAppsHeader,
            });
            SubjectListBox.ItemsSource = subs;
        }

        public void RefreshSubjects(ObservableCollection<Subject> subs)
        {
            // Nothing happens until a first bind has set ItemsSource, and clearing it before
            // reassigning makes the list rebind even when the same collection is passed.
            if (SubjectListBox.ItemsSource != null)
            {
                SubjectListBox.ItemsSource = null;
                subs.Add(new Subject()
                {
                    name = "更多..",
                    imgUrl = "/Images/otherspng.png",
                    date = null,
                    id = -1,
                    info = null,
                    viewnum = -1,
                    IsAppSubject = IsAppsHeader,
                });
                SubjectListBox.ItemsSource = subs;
            }
        }
    }
}
