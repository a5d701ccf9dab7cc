/*
 * A user control that only loads its XAML-defined content and adds no code-side behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace AppMarket.Views.UserControls
{
    public partial class ResourceLoading : UserControl
    {
        public ResourceLoading()
        {
            InitializeComponent();
        }
    }
}
