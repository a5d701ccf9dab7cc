/*
 * Header for a subject article showing a name, a date and a reader count. At construction,
 * ThemeSettings' day or night mode picks the colors and the divider image. The count is displayed
 * one higher than the supplied number, inside a fixed message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AppMarket.Helpers;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using System.Windows.Markup;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
namespace AppMarket.Views.UserControls
{
    public partial class SubjectHeaderCtrl : UserControl
    {
        /// <summary>
        /// Hides UserControl's inherited Name with a text accessor, so code that goes through
        /// FrameworkElement.Name still reaches the element name.
        /// </summary>
        public string Name
        {
            get { return this.name.Text; }
            set 
            {
                if (this.name.Text != value)
                {
                    this.name.Text = value;
                }
            }
        }
        public string Date
        {
            get { return this.date.Text; }
            set
            {
                if (this.date.Text != value)
                {
                    this.date.Text = value;
                }
            }
        }
        public string ViewNum
        {
            get { return this.viewnum.Text; }
            set
            {
                // The value must be an integer string, or Convert.ToInt32 throws; null converts to
                // 0 and displays as 1. The getter returns the full message, not the number.
                int i = Convert.ToInt32(value);
                i = i + 1;
                string str = i.ToString();

                if (this.viewnum.Text != str)
                {
                    this.viewnum.Text = "您是第" + str + "位阅读";
                }
            }
        }


        public SubjectHeaderCtrl()
        {
            InitializeComponent();
            // The mode is read once here, so a later theme change does not recolor an existing
            // header.
            if (ThemeSettings.IsDay() == "Day")
            {
                this.name.Foreground = ColorDef.HeaderNameColorInDay;
                this.date.Foreground = ColorDef.DateOrNumsColorInDay;
                this.viewnum.Foreground = ColorDef.DateOrNumsColorInDay;
                this.image2.Source = new BitmapImage(new Uri("/Images/Day/line.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                this.name.Foreground = ColorDef.HeaderNameColorInNight;
                this.date.Foreground = ColorDef.DateOrNumsColorInNight;
                this.viewnum.Foreground = ColorDef.DateOrNumsColorInNight; 
                this.image2.Source = new BitmapImage(new Uri("/Images/Night/line.png", UriKind.RelativeOrAbsolute));
            }
        }
        /// <summary>
        /// Same +1 rule as ViewNum, e.g. "9" displays as 10.
        /// </summary>
        public SubjectHeaderCtrl(string strName,string strDate,string strViewNum):this()
        {
            this.name.Text = strName;
            this.date.Text = strDate;
            strViewNum = (Convert.ToInt32(strViewNum) + 1).ToString();
            this.viewnum.Text = "您是第" + strViewNum + "位阅读";
        }
    }
}
