/*
 * A page with no logic beyond loading its XAML layout.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace AppMarket.Views
{
    public partial class StartView : PhoneApplicationPage
    {
        public StartView()
        {
            InitializeComponent();
        }
    }
}
