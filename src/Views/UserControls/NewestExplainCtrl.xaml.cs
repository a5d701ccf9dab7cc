/*
 * Displays notes on new features as a column of paragraphs in the control's RichTextBox. AppendDes
 * adds one centred, wrapping text paragraph coloured for the theme current at the time of the
 * call. AppendImage adds one uniformly scaled image paragraph. Content is only appended, in call
 * order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace AppMarket.Views.UserControls
{
    public partial class NewestExplainCtrl : UserControl
    {
        public NewestExplainCtrl()
        {
            InitializeComponent();
            this.LayoutUpdated += new EventHandler(NewestExplainCtrl_LayoutUpdated);
        }


        void NewestExplainCtrl_LayoutUpdated(object sender, EventArgs e)
        {

        }

        // 设置
        public double DesFontSize
        {
            get;
            set;
        }

        // 设置这个控件的可视性
        public void SetVisi(Visibility val)
        {
            this.Visibility = val;
        }

        // 添加对新增功能的描述
        public void AppendDes(string des)
        {
            Paragraph paragraph = new Paragraph();
            InlineUIContainer container = new InlineUIContainer();
            TextBlock text = new TextBlock();
            #region 根据模式来判定文本的前景色
            // The colour is chosen when the text is added; switching theme later does not recolour
            // paragraphs already shown.
            if (App.Mode == Mode.DAY)
            {
                text.Foreground = ColorDef.EvaluateContentColorInDay;
            }
            else
            {
                text.Foreground = ColorDef.EvaluateContentColorInNight;
            }
            #endregion
            text.Margin = new Thickness(0, 12, 0, 0);
            text.VerticalAlignment = VerticalAlignment.Top;
            text.TextAlignment = TextAlignment.Center;
            text.FontSize = 20;
            text.TextWrapping = TextWrapping.Wrap;
            text.Text = des;
            // The TextBlock sits in an InlineUIContainer so it can be placed inside a Paragraph of
            // the RichTextBox.
            container.Child = text;
            paragraph.Inlines.Add(container);
            RichTextBox.Blocks.Add(paragraph);
        }

        // 添加新增功能的图片
        public void AppendImage(System.Windows.Media.Imaging.BitmapImage image, Action action)
        {
            Paragraph paragraph = new Paragraph();
            InlineUIContainer container = new InlineUIContainer();
            // Stretch.Uniform scales the image to fit while keeping its aspect ratio.
            Image img = new Image()
            {
                Source = image,
                Stretch = Stretch.Uniform,
            };
            container.Child = img;
            paragraph.Inlines.Add(container);
            RichTextBox.Blocks.Add(paragraph);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size size = e.NewSize;
            // Copies the new size into explicit Width and Height whenever it differs from the
            // previous one, fixing the control at its latest laid-out size.
            if (e.PreviousSize != size)
            {
                this.Height = size.Height;
                this.Width = size.Width;
            }
        }

        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void RichTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
