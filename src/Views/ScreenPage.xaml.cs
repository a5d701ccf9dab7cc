/*
 * Shows up to eight screenshots as full-screen pivot items the user can swipe between. Other code
 * fills the static sources and the 1-based selection before navigating here. Because they are
 * static, they outlive each page instance and keep their values for later visits unless reset. The
 * Loaded handler builds one item for each non-null source, in order 1 to 8, then selects the
 * requested one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using AppMarket.Helpers;
using System.Windows.Media;

namespace AppMarket.Views
{
    public partial class ScreenPage : PhoneApplicationPage
    {
        /// <summary>
        /// A null entry adds no item, so the images after it move up one position.
        /// </summary>
        public static ImageSource sm_Source1 = null;
        public static ImageSource sm_Source2 = null;
        public static ImageSource sm_Source3 = null;
        public static ImageSource sm_Source4 = null;
        public static ImageSource sm_Source5 = null;
        public static ImageSource sm_Source6 = null;
        public static ImageSource sm_Source7 = null;
        public static ImageSource sm_Source8 = null;
        /// <summary>
        /// 1-based position of the image to open; Loaded selects index sm_nCurSel - 1 among the
        /// items actually added.
        /// </summary>
        public static int sm_nCurSel = 0;

        public ScreenPage()
        {
            InitializeComponent();

            Loaded += (s1, e1) =>
            {
                // Loaded comes again when the page is shown again; the images are added once.
                if (pivot.Items.Count != 0)
                {
                    return;
                }
                // Each block adds a fixed 480 by 800 item whose image keeps its aspect ratio
                // inside that size.
                if (sm_Source1 != null)
                {
                    PivotItem pivot1 = new PivotItem();
                    pivot1.Width = 480;
                    pivot1.Height = 800;
                    Image image1 = new Image();
                    image1.Stretch = Stretch.Uniform;
                    image1.Source = sm_Source1;
                    pivot1.Content = image1;
                    pivot.Items.Add(pivot1);
                }

                if (sm_Source2 != null)
                {
                    PivotItem pivot2 = new PivotItem();
                    pivot2.Width = 480;
                    pivot2.Height = 800;
                    Image image2 = new Image();
                    image2.Stretch = Stretch.Uniform;
                    image2.Source = sm_Source2;
                    pivot2.Content = image2;
                    pivot.Items.Add(pivot2);
                }

                if (sm_Source3 != null)
                {
                    PivotItem pivot3 = new PivotItem();
                    pivot3.Width = 480;
                    pivot3.Height = 800;
                    Image image3 = new Image();
                    image3.Stretch = Stretch.Uniform;
                    image3.Source = sm_Source3;
                    pivot3.Content = image3;
                    pivot.Items.Add(pivot3);
                }

                if (sm_Source4 != null)
                {
                    PivotItem pivot4 = new PivotItem();
                    pivot4.Width = 480;
                    pivot4.Height = 800;
                    Image image4 = new Image();
                    image4.Stretch = Stretch.Uniform;
                    image4.Source = sm_Source4;
                    pivot4.Content = image4;
                    pivot.Items.Add(pivot4);
                }

                if (sm_Source5 != null)
                {
                    PivotItem pivot5 = new PivotItem();
                    pivot5.Width = 480;
                    pivot5.Height = 800;
                    Image image5 = new Image();
                    image5.Stretch = Stretch.Uniform;
                    image5.Source = sm_Source5;
                    pivot5.Content = image5;
                    pivot.Items.Add(pivot5);
                }

                if (sm_Source6 != null)
                {
                    PivotItem pivot6 = new PivotItem();
                    pivot6.Width = 480;
                    pivot6.Height = 800;
                    Image image6 = new Image();
                    image6.Stretch = Stretch.Uniform;
                    image6.Source = sm_Source6;
                    pivot6.Content = image6;
                    pivot.Items.Add(pivot6);
                }

                if (sm_Source7 != null)
                {
                    PivotItem pivot7 = new PivotItem();
                    pivot7.Width = 480;
                    pivot7.Height = 800;
                    Image image7 = new Image();
                    image7.Stretch = Stretch.Uniform;
                    image7.Source = sm_Source7;
                    pivot7.Content = image7;
                    pivot.Items.Add(pivot7);
                }

                if (sm_Source8 != null)
                {
                    PivotItem pivot8 = new PivotItem();
                    pivot8.Width = 480;
                    pivot8.Height = 800;
                    Image image8 = new Image();
                    image8.Stretch = Stretch.Uniform;
                    image8.Source = sm_Source8;
                    pivot8.Content = image8;
                    pivot.Items.Add(pivot8);
                }

                // Example: with sources 1, 3 and 4 set and sm_nCurSel 3, SelectedIndex becomes 2,
                // which is the image from sm_Source4, because the null sm_Source2 added no item.
                pivot.SelectedIndex = sm_nCurSel - 1;
            };

            ThemeSettings.GetTheme(LayoutRoot, phone);
        }

        private void ApplicationBarMenuItem_Back(object sender, EventArgs e)
        {
            // GoBack throws when the journal is empty, so the check matters when this page was the
            // first one shown.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void pivot_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
