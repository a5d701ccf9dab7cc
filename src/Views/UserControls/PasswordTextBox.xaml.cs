/*
 * Wraps a password box with a hint text laid over it. The hint hides on focus and comes back on
 * losing focus only when no password was typed. The brush properties are write-only and go
 * straight to the inner box.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media;

namespace AppMarket.Views.UserControls
{
    public partial class PasswordTextBox : UserControl
    {
        public PasswordTextBox()
        {
            InitializeComponent();
        }

        public SolidColorBrush BorderColorBrush
        {
            set
            {
                this.passwordbox.BorderBrush = value;
            }
        }

        public SolidColorBrush BackgroundBrush
        {
            set
            {
                this.passwordbox.Background = value;
            }
        }       

        public SolidColorBrush ForeBrush
        {
            set
            {
                this.passwordbox.Foreground = value;
            }
        }

        /// <summary>
        /// Setting a password clears the hint's text rather than hiding it, so the hint stays blank
        /// even if the box is emptied later.
        /// </summary>
        public string PasswordText
        {
            get
            {
                return this.passwordbox.Password;
            }
            set
            {
                this.passwordbox.Password = value;
                this.Hint.Text = "";
            }
        }

        private void password_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Hint.Visibility = Visibility.Collapsed;
        }

        private void password_LostFocus(object sender, RoutedEventArgs e)
        {
            if (passwordbox.Password == "")
            {
                this.Hint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns an empty string while the inner box is not visible, even if it holds a password,
        /// whereas PasswordText returns the password regardless.
        /// </summary>
        public string GetPassword()
        {
            if (this.passwordbox.Visibility == Visibility.Visible)
            {
                return this.passwordbox.Password;
            }
            return string.Empty;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
