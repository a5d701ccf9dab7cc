/*
 * Canvas base for pages that keeps the MainPage for subclasses; ShowPage and HidePage are empty
 * hooks for them to override.
 */
using System.Windows.Controls;

namespace AppMarket
{
    public class PageItem : Canvas
    {
        protected MainPage m_mainPage;

        public PageItem(string strText, MainPage mainPage)
        {
            m_mainPage = mainPage;
        }

        public virtual void ShowPage()
        {
           
        }

        public virtual void HidePage()
        {
        }
    }
}
