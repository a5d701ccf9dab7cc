/*
 * A user control whose button navigates the app's root frame to SubjectPage with
 * pivotItemSelectIndex=1 in the query string; InitializeComponent loads its XAML layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;


namespace AppMarket.Views.UserControls
{
    public partial class OtherItemCtrl : UserControl
    {
        public OtherItemCtrl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/SubjectPage.xaml?pivotItemSelectIndex=1", UriKind.Relative));
        }

    }
}
