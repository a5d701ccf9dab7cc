/*
 * Holds the display data for one evaluation entry as a bindable object. Six properties keep their
 * values in private fields and raise PropertyChanged through PropertyChangedNotify only when the
 * new value differs from the stored one, so a bound view refreshes only on real changes. Four
 * public fields carry more data without any notification.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

namespace AppMarket.Model
{
    public class EvaluationModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string date;
        private string description;
        private SolidColorBrush backColor;
        private BitmapImage subjectImg;
        private string evaluateName;
        private string commentNumbers;

        /// <summary>
        /// These four are plain fields, not properties, so they raise no PropertyChanged, and
        /// data-binding paths, which resolve properties, cannot reach them.
        /// </summary>
        public ObservableCollection<ResourceInfo> ResourceInfos;
        public int ReadNumbers;
        public string Des;
        public string EvaluateID;

        public string CommentNumbers
        {
            get { return commentNumbers; }
            set
            {
                // Strings compare by value, so assigning an equal string, for example "12" again,
                // skips the notification.
                if (commentNumbers != value)
                {
                    commentNumbers = value;
                    PropertyChangedNotify("CommentNumbers");
                }
            }
        }
        public string EvaluateName
        {
            get { return evaluateName; }
            set
            {
                if (evaluateName != value)
                {
                    evaluateName = value;
                    PropertyChangedNotify("EvaluateName");
                }
            }
        }

        public BitmapImage SubjectImg
        {
            get { return subjectImg; }
            set
            {
                // BitmapImage has no equality operator, so this is a reference comparison: a
                // different BitmapImage object for the same picture still counts as a change and
                // notifies.
                if (subjectImg != value)
                {
                    subjectImg = value;
                    PropertyChangedNotify("SubjectImg");
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    PropertyChangedNotify("Description");
                }
            }
        }

        public string Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    PropertyChangedNotify("Date");
                }
            }
        }

        public SolidColorBrush BackColor
        {
            get { return backColor; }
            set
            {
                // Reference comparison again: a new SolidColorBrush with the same color replaces
                // the old one and notifies bindings.
                if (backColor != value)
                {
                    backColor = value;
                    PropertyChangedNotify("BackColor");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when there are no
        /// subscribers. Because it is public, other code can raise a notification for any name,
        /// including one that matches no property.
        /// </summary>
        public void PropertyChangedNotify(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
}
