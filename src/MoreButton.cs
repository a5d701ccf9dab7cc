/*
 * A fixed 460 by 28 canvas that shows an indeterminate progress bar while something loads and is
 * otherwise empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Automation;
using System.Windows.Interop;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

namespace AppMarket
{
    public class MoreButton : Canvas
    {
        private PerformanceProgressBar m_progBar;

        public MoreButton()
        {
            Width = 460;
            Height = 28;

            // The bar sits at the canvas origin and takes the canvas size, so it fills the whole
            // strip; it starts collapsed.
            m_progBar = new PerformanceProgressBar();
            Children.Add(m_progBar);
            m_progBar.SetValue(Canvas.LeftProperty, 0.0);
            m_progBar.SetValue(Canvas.TopProperty, 0.0);
            m_progBar.Width = Width;
            m_progBar.Height = Height;
            m_progBar.Visibility = Visibility.Collapsed;
        }

        public void Loading(bool bLoad)
        {
            if (bLoad)
            {
                m_progBar.Visibility = Visibility.Visible;
                m_progBar.IsIndeterminate = true;
                return;
            }
            // Turning IsIndeterminate off along with hiding the bar stops its animation while it
            // is not shown.
            m_progBar.Visibility = Visibility.Collapsed;
            m_progBar.IsIndeterminate = false;
        }
    }
}
