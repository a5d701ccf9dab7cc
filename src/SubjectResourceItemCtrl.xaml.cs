/*
 * A list item for a subject page resource. It binds its data through DataContext and sizes itself
 * by whether a sub-description is present. Taps on an image button are forwarded to
 * OnAddBtnClicked subscribers as ResourceInstallEventArgs carrying the button's id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using AppMarket;

namespace AppMarket
{
    public partial class SubjectResourceItemCtrl : UserControl
    {
        public delegate void AddBtnClickedHandler(object sender, ResourceInstallEventArgs e);
        public event AddBtnClickedHandler OnAddBtnClicked;
        private ResourceViewItemData m_data;
        public SubjectResourceItemCtrl(ResourceViewItemData data)
        {
            InitializeComponent();
            m_data = data;
            this.DataContext = data;
           
            //专题界面显示专题的子描述
            if (data.m_strSubDesc == null || data.m_strSubDesc.Length == 0)
            {
                // With no sub-description, the text and its backing rectangle are collapsed and a
                // fixed layout applies: height 107, separator line at 92.
                subDesc.Visibility = Visibility.Collapsed;
                rectangle1.Visibility = Visibility.Collapsed;

                Canvas.SetTop(line, 92);
                canvas1.Height = 107;
                canvas2.Height = 107;
                this.Height = 107;
            }
            else
            {
                subDesc.Text = data.m_strSubDesc;
                // Heights follow the text's ActualHeight: a 40-pixel description gives a 54
                // rectangle, the line at 164 and a total height of 179.
                rectangle1.Height = subDesc.ActualHeight + 14;
                Canvas.SetTop(line, subDesc.ActualHeight + 124);
                canvas1.Height = subDesc.ActualHeight + 139;
                canvas2.Height = subDesc.ActualHeight + 139;

                this.Height = subDesc.ActualHeight + 139;
            }
        }

        public ResourceViewItemData GetData()
        {
            return m_data;
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnAddBtnClicked != null)
            {
                ImageButton btn = (ImageButton)sender;
                // The sender passed on is this control, so handlers can call GetData; the button
                // only supplies its ButtonId.
                OnAddBtnClicked(this, new ResourceInstallEventArgs(btn.ButtonId));
            }
        }
    }
}
