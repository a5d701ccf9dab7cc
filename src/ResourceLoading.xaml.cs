/*
 * Code-behind for a loading control; the constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace AppMarket
{
    public partial class ResourceLoading : UserControl
    {
        public ResourceLoading()
        {
            InitializeComponent();
        }
    }
}
