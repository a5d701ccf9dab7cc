/*
 * Shows news items in a scroll viewer, with an optional loading row at the end, and raises
 * OnUpdate when the user scrolls to the bottom while that row is shown. After each layout pass,
 * until a vertical scrollbar has been found, it searches the scroll viewer's visual tree and hooks
 * that bar's ValueChanged. ShowMore adds or removes the shared loading row and arms the bottom
 * check. Reaching the bottom disarms the check, so the host must call ShowMore(true) again to
 * allow the next OnUpdate. Taps that move at most 10 pixels raise OnClickEvent with the item's id
 * and title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

namespace AppMarket
{
    public partial class NewsList : UserControl
    {
        public NewsList()
        {
            InitializeComponent();
            listBox.LayoutUpdated += new EventHandler(listBox_LayoutUpdated);
        }

        /// <summary>
        /// The scrollbars may not exist yet, so the search repeats on each layout pass until one is
        /// found. If several vertical bars turn up, each is hooked and the last one is kept.
        /// </summary>
        private void listBox_LayoutUpdated(object sender, EventArgs e)
        {
            if (m_scrollBar == null)
            {
                List<ScrollBar> list = GetVisualChildCollection<ScrollBar>( scrollview ); 
                foreach (ScrollBar bar in list)
                {
                    if (bar.Orientation == System.Windows.Controls.Orientation.Vertical)
                    {
                        m_scrollBar = bar;
                        m_scrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScrollBar_ValueChanged);
                    }
                }          
            }
        }

        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            if (m_bShowLoading)
            {
                    // Find the threshold that triggers the "more content" request.
                    var value       = ((ScrollBar)sender).GetValue(RangeBase.ValueProperty);
                    var maximum     = ((ScrollBar)sender).GetValue(RangeBase.MaximumProperty);
                    if (value != null && maximum != null)
                    {
                        double dbValue = (double)value;
                        double dbMaximum = (double)maximum;

                        // Triggers within one unit of the floored maximum: for example, with
                        // Maximum 850.6 the threshold is 849, so Value 849.2 fires. Clearing the
                        // flag first stops further scroll events from raising OnUpdate again.
                        if (dbValue >= Math.Floor(dbMaximum) - 1)
                        {
                            m_bShowLoading = false;

                            OnUpdate(this, null);
                        }
                    }            
            }
        }

        #region 获取ItemControl中控件的VisualTreeHelper
        /// <summary>
        /// Passes the parent as DependencyObject, which is null for any other type, to the
        /// recursive collector on AppDetailComment.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            Views.UserControls.AppDetailComment.GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetLeft(scrollview, 0);
            Canvas.SetTop(scrollview, 0);

            // Keeps the scroll viewer the same size as the control, so the scrollbar's range
            // tracks the visible area.
            scrollview.Width = e.NewSize.Width;
            scrollview.Height = e.NewSize.Height;            
        }
        #endregion

        // Add item
        public bool AppendItem(News item)
        {
            listBox.Items.Add(item);
            return true;
        }

        /// <summary>
        /// Shows the loading row's progress bar and sets it spinning together, or hides it and
        /// stops it.
        /// </summary>
        public void SetMoreState(bool bAni)
        {
            if (bAni)
            {
                m_loading.progressBar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                m_loading.progressBar.Visibility = System.Windows.Visibility.Collapsed;
            }
            m_loading.progressBar.IsIndeterminate = bAni;
        }

        /// <summary>
        /// Keeps at most one loading row: if it is already present, it is written back at its
        /// current position instead of being added twice. UpdateLayout refreshes the scroll range
        /// right away, so the next scroll event sees the change.
        /// </summary>
        public void ShowMore(bool bShow)
        {
            m_bShowLoading = bShow;

            if (bShow)
            {
                int index = listBox.Items.IndexOf(m_loading);
                if (index != -1)
                {
                    listBox.Items[index] = m_loading;
                }
                else
                {
                    listBox.Items.Add(m_loading);
                }
            }
            else
            {
                listBox.Items.Remove(m_loading);
            }
            listBox.UpdateLayout();
        }

        private void OnLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Compares squared distance with 100: moving 6 right and 8 down gives 36 + 64 = 100
            // and counts as a tap, while moving 9 and 5 gives 106 and does not.
            Point pt = e.GetPosition(listBox);
            if ((pt.X - m_point.X) * (pt.X - m_point.X) + 
                (pt.Y - m_point.Y) * (pt.Y - m_point.Y) <= 100)
            {
                FrameworkElement item = sender as FrameworkElement;
                        
                // The sender's DataContext must be a News item, as added through AppendItem.
                News data = (News)item.DataContext;
                OnClickEvent(this, new ClickNewsEvents(data.id, data.title));
            }
        }

        private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_point = e.GetPosition(listBox);
        }

        public void ClearAllItems()
        {
            // Scrolls back to the top before clearing, so the next batch starts at offset 0;
            // clearing also removes the loading row.
            scrollview.ScrollToVerticalOffset(0);
            listBox.Items.Clear();
        }

        public event UpdateHandler OnUpdate;
        public delegate void UpdateHandler(object sender, EventArgs e);
        public event ClickEventHandler OnClickEvent;                                        // declare an event that takes a delegate as its type  
        public delegate void ClickEventHandler(object sender, ClickNewsEvents e);   // declare the delegate for a click event

        /// <summary>
        /// A single shared row instance, which ShowMore finds and removes by reference.
        /// </summary>
        private ResourceLoading m_loading = new ResourceLoading();
        private Point m_point;
        private ScrollBar m_scrollBar;
        /// <summary>
        /// Set by ShowMore and cleared when the bottom is reached; OnUpdate fires only while it is
        /// true.
        /// </summary>
        private bool m_bShowLoading = false;
    }

}
