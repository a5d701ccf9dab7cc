/*
 * A panel hosted inside a page that themes its text through a dependency property. It launches
 * phone tasks for a store review, a feedback mail, web pages and an about page. The control is its
 * own DataContext, so bindings read Info and its other members directly, and PropertyChanged fires
 * when Info changes. The hosting page is passed in to provide NavigationService.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using AppMarket.Model;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.ComponentModel;

namespace AppMarket.Views.UserControls
{
    public partial class MorePage : UserControl,IPage,INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        /// <summary>
        /// The default is one black brush shared by all instances; the callback copies each new
        /// brush onto four named text elements.
        /// </summary>
        public static readonly DependencyProperty TextForeColorProperty = DependencyProperty.Register("TextForeColor", typeof(SolidColorBrush), typeof(MorePage), new PropertyMetadata(new SolidColorBrush(Colors.Black), new PropertyChangedCallback(OnTextForeColorChanged)));

        public SolidColorBrush TextForeColor
        {
            get { return (SolidColorBrush)GetValue(TextForeColorProperty); }
            set { SetValue(TextForeColorProperty, value); }
        }

        private static void OnTextForeColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Ignores null. Brushes compare by reference, so assigning a new brush of the same
            // color still applies it.
            if (args.Property == TextForeColorProperty && args.NewValue != null && args.NewValue != args.OldValue)
            {
                (obj as MorePage).onTextForeColorChanged(args.NewValue as SolidColorBrush);
            }
        }
        private void onTextForeColorChanged(SolidColorBrush brush)
        {
            about.Foreground = brush;
            Sina.Foreground = brush;
            Tencent.Foreground = brush;
            sns.Foreground = brush;
        }



        public event PropertyChangedEventHandler PropertyChanged;
        public void PropertyChangedNotify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }




        #endregion

        private AboutInfo info;
        public AboutInfo Info
        {
            get { return info; }
            set
            {
                // Assigning the value already held raises no PropertyChanged.
                if (info != value)
                {
                    info = value;
                    PropertyChangedNotify("Info");
                }
            }
        }
        private PhoneApplicationPage m_mainPage;


        /// <summary>
        /// Setting DataContext to the control itself makes XAML bindings resolve against its own
        /// properties; the page reference is kept for AboutButton_Click.
        /// </summary>
        public MorePage(PhoneApplicationPage mainPage)
        {
            InitializeComponent();

            this.DataContext = this;
            m_mainPage = mainPage;
        }
        #region event
        /// <summary>
        /// Opens the store review task; any exception from Show is ignored.
        /// </summary>
        private void GradeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var task = new MarketplaceReviewTask();
                task.Show();
            }
            catch (Exception)
            { }
        }
        private void MailButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prefilled feedback mail with a fixed subject and recipient and an empty body.
                var task = new EmailComposeTask()
                {
                    Subject = "示例应用 意见反馈",
                    Body = "",
                    To = "feedback@appstore-sample.example"
                };
                task.Show();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Finds the label as visual child 1 of the button's Canvas content and chooses the web
        /// page by the label's Name. The XAML must therefore keep a Canvas as the content, the
        /// label at that index and those names. Only Show is inside the try block.
        /// </summary>
        private void SharedButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            Canvas content = button.Content as Canvas;
            TextBlock tb = VisualTreeHelper.GetChild(content, 1) as TextBlock;
           
            var task = new WebBrowserTask();
            if (tb.Name == "Sina")
            {
                task.Uri = new Uri("http://weibo.com/sampleaccount");
            }
            else if (tb.Name== "Tencent")
            {
                task.Uri = new Uri("http://t.qq.com/sampleaccount");
            }
            try
            {
                task.Show();
            }
            catch (Exception)
            { }
        }
        private void BbsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var task = new WebBrowserTask();
                task.Uri = new Uri("http://forum.example");
                task.Show();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Navigates through the NavigationService of the page passed to the constructor.
        /// </summary>
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_mainPage.NavigationService.Navigate(new Uri("/Views/AboutPage.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            { }
        }
        #endregion
        /// <summary>
        /// IPage hooks; showing or hiding the panel needs no work.
        /// </summary>
        public void OnShow() { }
        public void OnHide() { }
    }
}
