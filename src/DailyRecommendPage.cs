/*
 * A tab page that fills itself with one SwitchControl and keeps it sized to the page. It asks the
 * control to show its content each time the page is shown, and hiding does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AppMarket
{
    public  class DailyRecommendPage : PageItem
    {
        SwitchControl m_switch = null;
        public DailyRecommendPage(string strText, MainPage mainPage)
            : base(strText, mainPage)
        {
            m_switch = new SwitchControl(mainPage, null, null, 8, "", "dr");
            this.SizeChanged += new SizeChangedEventHandler(DailyRecommend_SizeChanged);
            this.Children.Add(m_switch);
            // Called once at construction, before any ShowPage.
            m_switch.PreDisplay();

        }

        void Res_OnClickApplication(object sender, EventArgs e)
        {
            m_mainPage.ClickApplication.Begin();
        }

        void DailyRecommend_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetTop(m_switch, 0);
            Canvas.SetLeft(m_switch, 0);
            m_switch.Width = e.NewSize.Width;
            m_switch.Height = e.NewSize.Height;
        }
        public override void ShowPage()
        {
            // Runs on every show, not only the first.
            m_switch.ShowControl(false);
        }

        public override void HidePage()
        {

        }
    }
}
