/*
 * Hosts a SwitchControl, built from the main page and the app and game collections, as the whole
 * content of this page. It keeps the control sized to the page and forwards IPage show and hide to
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace AppMarket.Views.UserControls
{
    public partial class NewPage : UserControl, IPage
    {
        public SwitchControl m_SwitchControl;

        public NewPage(MainPage mainPage, AppCollects app, AppCollects game)
        {
            InitializeComponent();

            m_SwitchControl = new SwitchControl(mainPage, app, game, 2, "", "nr", null, null);

            SizeChanged += new SizeChangedEventHandler(NewPage_SizeChanged);

            Content = m_SwitchControl;

            m_SwitchControl.PreDisplay();
        }

        /// <summary>
        /// Copies the page's new size onto the control on every change, so the control always
        /// matches the page.
        /// </summary>
        private void NewPage_SizeChanged(object sender, SizeChangedEventArgs e)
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
