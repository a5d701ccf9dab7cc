/*
 * A Pivot behaviour that sets text colours from the selection and from the stored day or night
 * theme. When attached, it listens for Loaded and SelectionChanged. On Loaded, the whole Pivot
 * gets the theme's Cur brush from ColorDef. On each selection change, newly selected items get the
 * Cur brush and the items left behind get the Right brush. The theme is read through
 * ThemeSettings.IsDay, which stores a default theme first if none is set.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using AppMarket.Helpers;

namespace AppMarket.Views.Behaviors
{
    /// <summary>
    /// 用于切换时的文字颜色的行为
    /// </summary>
    public class PivotSwitchBehavior : Behavior<Pivot>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // 添加行为  
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            // The handlers are added here and removed in OnDetaching, so a detached behaviour no
            // longer changes the Pivot.
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// 初始化设置样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Any result other than "Day" is treated as night.
            if (ThemeSettings.IsDay() == "Day")
            {
                AssociatedObject.Foreground = ColorDef.CurBrushInDay;
            }
            else
            {
                AssociatedObject.Foreground = ColorDef.CurBrushInNight;
            }
        }

        /// <summary>
        /// Pivot 切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //加载项
            if (e.AddedItems != null)
            {
                for (int i = 0; i < e.AddedItems.Count; i++)
                {
                    // Each added item is cast to PivotItem, so the Pivot's items must be PivotItem
                    // objects rather than plain data items.
                    PivotItem pivotItem = (PivotItem)e.AddedItems[i];
                    if (pivotItem != null)
                    {
                        if (ThemeSettings.IsDay() == "Day")
                        {
                            pivotItem.Foreground = ColorDef.CurBrushInDay;
                        }
                        else
                        {
                            pivotItem.Foreground = ColorDef.CurBrushInNight;
                        }
                    } 
                }              
            }

            //卸载项
            if (e.RemovedItems != null)
            {
                for (int i = 0; i < e.RemovedItems.Count; i++)
                {
                    // Items that were selected before switch to the Right brush of the current
                    // theme.
                    PivotItem pivotItem = (PivotItem)e.RemovedItems[i];
                    if (pivotItem != null)
                    {
                        if (ThemeSettings.IsDay() == "Day")
                        {
                            pivotItem.Foreground = ColorDef.RightBrushInDay;
                        }
                        else
                        {
                            pivotItem.Foreground = ColorDef.RightBrushInNight;
                        }
                    }
                }          
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // 删除行为  
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }
    }
}
