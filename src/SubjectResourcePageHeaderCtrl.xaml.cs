/*
 * Builds a subject resource page header from a name, date, view count and description. It sizes
 * itself to the description text and takes its day or night colors and divider image from
 * App.Mode. The second constructor can hide the description.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace AppMarket
{
    public partial class SubjectResourcePageHeaderCtrl : UserControl
    {
        public SubjectResourcePageHeaderCtrl(string strName, string strDate, string strViewNum, string strDesc)
        {
            InitializeComponent();
            this.name.Text = strName;
            this.date.Text = strDate;
            // Shows the count plus one as the reader's position, so "41" yields 42;
            // Convert.ToInt32 maps null to 0 and throws FormatException for non-numeric text.
            this.viewnum.Text = "您是第" + (System.Convert.ToInt32(strViewNum) + 1) + "位阅读";
            textDesc.Text = strDesc;
            this.textDesc.Height = this.textDesc.ActualHeight;
            // The description starts at 80 and the divider sits 15 below it. With a description 40
            // high, the image top is 135 and the control height is 147.
            System.Windows.Controls.Canvas.SetTop(this.image, 80 + textDesc.ActualHeight + 15);
            this.Height = 80 + this.textDesc.ActualHeight + 27;
            if (App.Mode == Mode.DAY)
            {
                this.textDesc.Foreground = ColorDef.SubNameInDay;
                this.name.Foreground = ColorDef.SubNameInDay;
                this.viewnum.Foreground = ColorDef.SubDescInDay;
                this.date.Foreground = ColorDef.SubDescInDay;
                this.image2.Source = new BitmapImage(new Uri("./Images/Day/line.png", System.UriKind.Relative));
                this.image.Source = this.image2.Source;
            }
            else
            {
                this.textDesc.Foreground = ColorDef.SubNameInNight;
                this.name.Foreground = ColorDef.SubNameInNight;
                this.viewnum.Foreground = ColorDef.SubDescInNight;
                this.date.Foreground = ColorDef.SubDescInNight;
                this.image2.Source = new BitmapImage(new Uri("./Images/Night/line.png", System.UriKind.Relative));
                this.image.Source = this.image2.Source;
            }
        }

        /// <summary>
        /// Collapsing the description leaves the Height set by the other constructor unchanged, and
        /// Width is set to 100 whether or not the description is shown.
        /// </summary>
        public SubjectResourcePageHeaderCtrl(string strName, string strDate, string strViewNum, string strDesc, bool bShowDesc) : this(strName,strDate,strViewNum,strDesc)
        {
            if (bShowDesc == false)
            {
                this.image.Visibility = Visibility.Collapsed;
                this.textDesc.Visibility = Visibility.Collapsed;
            }
            this.Width = 100;
        }
    }
}
