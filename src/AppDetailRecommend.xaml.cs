/*
 * Hosts a ResourceView that lists resources tied to one app id inside ContentPanel; the view is
 * created and displayed in the constructor and resized along with the control. It also declares
 * the event args type that carries a category icon's id.
 */
namespace AppMarket
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;

    public class CategoryIconDownloadCompleteEventArgs : EventArgs
    {
        public CategoryIconDownloadCompleteEventArgs(string id) { strID = id; }
        public string           strID { get; private set; }
    }

    public partial class AppDetailRecommend : UserControl
    {
        private ResourceView m_resView;

        public AppDetailRecommend(PhoneApplicationPage page, ResourceViewItemData data)
        {
            InitializeComponent();
            if(m_resView==null)
            {
                // Initialize runs before the first Display, and UserControl_SizeChanged needs
                // m_resView to be set by this point.
                m_resView = new ResourceView(true, null, page, ContentPanel, false, 11, data.m_strAppID, true, true, "rs");
                m_resView.Initialize();
            }
            m_resView.Display();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutRoot.Width  = e.NewSize.Width;
            LayoutRoot.Height = e.NewSize.Height;
            ContentPanel.Width  = e.NewSize.Width;
            ContentPanel.Height = e.NewSize.Height;
            // The new size is forwarded so the view can lay out its items to fit it.
            m_resView.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
        }
    }
}
