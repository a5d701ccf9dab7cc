/*
 * A tab page holding a single SwitchControl that it sizes to fill itself, prepares at construction
 * and shows on each ShowPage; HidePage is empty.
 */
using System;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AppMarket
{
    public class NewResourcePage : PageItem
    {
        SwitchControl m_switch = null;
        public NewResourcePage(string strText, MainPage mainPage )
            : base(strText, mainPage)
        {
            // Created with the main page and its own arguments; PreDisplay follows once it is a
            // child of this page.
            m_switch = new SwitchControl(mainPage, null, null, 2, "", "nr");
            this.SizeChanged += new SizeChangedEventHandler(NewResourcePage_SizeChanged);
            this.Children.Add(m_switch);
            m_switch.PreDisplay();
            

        }

        void Res_OnClickApplication(object sender, EventArgs e)
        {
            m_mainPage.ClickApplication.Begin();
        }

        void NewResourcePage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Pinned to the origin and resized to the page's new size on every size change.
            Canvas.SetTop(m_switch, 0);
            Canvas.SetLeft(m_switch, 0);
            m_switch.Width = e.NewSize.Width;
            m_switch.Height = e.NewSize.Height;
        }
        public override void ShowPage()
        {
            m_switch.ShowControl(false);
        }

        public override void HidePage()
        {

        }
    }
}
