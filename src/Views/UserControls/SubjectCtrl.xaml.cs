/*
 * Renders one Subject bound through DataContext and turns a button click into navigation. The
 * placeholder entry opens SubjectPage on its app or game tab, and a real subject opens
 * SubjectResourcePage with its fields in the query string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using BindableApplicationBar;
using Microsoft.Phone.Marketplace;
using Microsoft.Devices;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls.Data;
using AppMarket.Model;
using Microsoft.Phone.Controls;

namespace AppMarket.Views.UserControls
{
    public class SubjectCtrlEvent : EventArgs
    {
        public Subject Subject;
        public SubjectCtrlEvent(Subject sub)
        {
            Subject = sub;
        }
    }

    public partial class SubjectCtrl : UserControl
    {
        public SubjectCtrl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Subject sub = DataContext as Subject;
            // The entry with the placeholder name is not a real subject. IsAppSubject picks pivot
            // index 1 or 2, which are the app and game tabs that SubjectPage fills from its
            // SubjectList.
            if (sub.SubjectName == "更多..")
            {
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                if (sub.IsAppSubject)
                {
                    frame.Navigate(new Uri("/SubjectPage.xaml?pivotItemSelectIndex=1", UriKind.Relative));
                }
                else
                {
                    frame.Navigate(new Uri("/SubjectPage.xaml?pivotItemSelectIndex=2", UriKind.Relative));
                }
                return;
            }
            Navigate(sub.name, sub.date, sub.viewnum, sub.id.ToString(), sub.info);
        }

        private void Navigate(string strName, string strDate, int nViewNum, string strId, string strInfo)
        {
            try
            {
                // Values are concatenated into the query as they are, with id taken from the int
                // field and desc from info. Any navigation exception is caught and reported with a
                // message box instead of propagating.
                string url = "/SubjectResourcePage.xaml?name=" + strName
                    + "&date=" + strDate
                    + "&viewnum=" + nViewNum.ToString()
                    + "&id=" + strId
                    + "&desc=" + strInfo;
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                frame.Navigate(new Uri(url, UriKind.Relative));
            }
            catch (Exception)
            {
                MessageBox.Show("页面导航异常,请重试!");
            }
        }
    }
}
