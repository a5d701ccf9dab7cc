/*
 * Hosts a single SwitchControl as this control's whole content, built from the main page and the
 * app and game collections, and prepares it with PreDisplay during construction. Each resize
 * passes the new size on to it, and IPage show and hide calls go straight through.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace AppMarket.Views.UserControls
{
    public partial class HotPage : UserControl, IPage
    {
        public SwitchControl m_SwitchControl;
        public HotPage(MainPage mainPage, AppCollects app, AppCollects game)
        {
            InitializeComponent();
            m_SwitchControl = new SwitchControl(mainPage, app, game, 3, "", "ta",null,null);
            this.SizeChanged += new SizeChangedEventHandler(HotPage_SizeChanged);
            this.Content = m_SwitchControl;

            m_SwitchControl.PreDisplay();
        }

        private void HotPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_SwitchControl.Width = e.NewSize.Width;
            m_SwitchControl.Height = e.NewSize.Height;
        }

        #region IPage Members

        public void OnShow()
        {
            m_SwitchControl.ShowControl(false);
        }

        public void OnHide()
        {
            m_SwitchControl.HideControl();
        }
        #endregion
    }
}
