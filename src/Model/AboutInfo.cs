/*
 * Holds six image path strings for an about screen and raises PropertyChanged when any of them
 * changes, so bound views can refresh. Each property setter compares the new string with the
 * stored one and, only when they differ, stores it and calls PropertyChangedNotify with that
 * property's own name.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace AppMarket.Model
{
    public class AboutInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name. It is public, so outside code can also signal
        /// a refresh. The name string must match a property name exactly for a binding to react.
        /// </summary>
        public void PropertyChangedNotify(string propertyName)
        {
            // With no subscribers the event field is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string gradeImg;
        public string GradeImg
        {
            get { return gradeImg; }
            set
            {
                // Strings compare by value, so setting the same text again, or null over null,
                // raises no notification.
                if (gradeImg != value)
                {
                    gradeImg = value;
                    PropertyChangedNotify("GradeImg");
                }
            }
        }

        private string mailImg;
        public string MailImg
        {
            get { return mailImg; }
            set
            {
                if (mailImg != value)
                {
                    mailImg = value;
                    PropertyChangedNotify("MailImg");
                }
            }
        }

        private string sinaImg;
        public string SinaImg
        {
            get { return sinaImg; }
            set
            {
                if (sinaImg != value)
                {
                    sinaImg = value;
                    PropertyChangedNotify("SinaImg");
                }
            }
        }
        private string tencentImg;
        public string TencentImg
        {
            get { return tencentImg; }
            set
            {
                if (tencentImg != value)
                {
                    tencentImg = value;
                    PropertyChangedNotify("TencentImg");
                }
            }
        }
        private string bbsImg;
        public string BbsImg
        {
            get { return bbsImg; }
            set
            {
                if (bbsImg != value)
                {
                    bbsImg = value;
                    PropertyChangedNotify("BbsImg");
                }
            }
        }

        private string aboutImg;
        public string AboutImg
        {
            get { return aboutImg; }
            set
            {
                if (aboutImg != value)
                {
                    aboutImg = value;
                    PropertyChangedNotify("AboutImg");
                }
            }
        }
    }
}
