/*
 * Colors a Panorama's item headers through their Foreground. The item treated as current gets one
 * brush and the others get a second brush, both taken from ColorDef by whether
 * ThemeSettings.IsDay() returns "Day". Loaded stores the panorama, and the first load starts from
 * item 0 and records it in CurrentPanoramaItem, while later loads recolor around that stored item.
 * SelectionChanged colors added and removed items and keeps CurrentPanoramaItem in step with the
 * selection.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Interactivity;

using AppMarket.Helpers;

using Microsoft.Phone.Info;

namespace AppMarket.Views.Behaviors
{
	public class HomePanoramaBehavior : Behavior<Panorama>
	{
        /// <summary>
        /// These brushes are read from ColorDef once, when the behavior is created, and are used
        /// only when later loads recolor the items.
        /// </summary>
        private SolidColorBrush exititemcolorInDay = ColorDef.RightBrushInDay;
        private SolidColorBrush curitemcolorInDay = ColorDef.CurBrushInDay;

		private SolidColorBrush exititemcolorInNight = ColorDef.RightBrushInNight;
		private SolidColorBrush curitemcolorInNight = ColorDef.CurBrushInNight;

        private Panorama Panorama;

        /// <summary>
        /// This field is static, so every instance of the behavior shares it; it holds the item
        /// that later loads treat as current.
        /// </summary>
        public static PanoramaItem CurrentPanoramaItem;

        private bool isFirst = true;

		/// <summary>
		/// 加载
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            this.AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
		}

		/// <summary>
		/// 释放
		/// </summary>
		protected override void OnDetaching()
		{
			this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
			// A new delegate instance still removes the handler, because delegates compare equal
			// by target and method.
			this.AssociatedObject.Loaded -= new RoutedEventHandler(AssociatedObject_Loaded);
			base.OnDetaching();
		}


		private void SetItemForeColor(SolidColorBrush exititemcolor, SolidColorBrush curitemcolor)
		{
			PanoramaItem currentItem = CurrentPanoramaItem;
			currentItem.Foreground = curitemcolor;
			PanoramaItem selectedItem = Panorama.SelectedItem as PanoramaItem;
            selectedItem.Foreground = curitemcolor;
			// foreach casts each item, so an item that is not a PanoramaItem throws. If the
			// selected item differs from CurrentPanoramaItem, this loop overwrites the current
			// brush set on it above.
			foreach (PanoramaItem item in Panorama.Items)
			{
				if (item != CurrentPanoramaItem)
				{
					item.Foreground = exititemcolor;
				}
			}

		}

        private void SetPanoramaTitleColor(bool isDay, bool isInit = false)
        {
            // The init path needs at least one item, and every item must be a PanoramaItem. Index
            // 0 gets the current brush and every later index gets the other brush.
            PanoramaItem firstItem = Panorama.Items[0] as PanoramaItem;

            if (isInit)
            {
                if (isDay)
                {
                    firstItem.Foreground = ColorDef.CurBrushInDay;
                    for (int i = 1; i < Panorama.Items.Count; i++)
                    {
                        PanoramaItem item = Panorama.Items[i] as PanoramaItem;
                        item.Foreground = ColorDef.RightBrushInDay;
                    }
                }
                else
                {
                    firstItem.Foreground = ColorDef.CurBrushInNight;
                    for (int i = 1; i < Panorama.Items.Count; i++)
                    {
                        PanoramaItem item = Panorama.Items[i] as PanoramaItem;
                        item.Foreground = ColorDef.RightBrushInNight;
                    }
                }
            }
            else
            {
                if (isDay)
                {
                    SetItemForeColor(exititemcolorInDay, curitemcolorInDay);
                }
                else
                {
                    SetItemForeColor(exititemcolorInNight, curitemcolorInNight);
                }
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            bool isDay = true;

            Panorama = sender as Panorama;

            // Any result other than "Day" is treated as night.
            if (AppMarket.Helpers.ThemeSettings.IsDay() != "Day")
            {
                isDay = false;
            }

            // Only the first Loaded on this instance starts from item 0; later loads recolor from
            // the stored CurrentPanoramaItem.
            if (isFirst)
            {
                SetPanoramaTitleColor(isDay, true);
                CurrentPanoramaItem = Panorama.Items[0] as PanoramaItem;
                isFirst = false;
            }
            else
            {
                SetPanoramaTitleColor(isDay, false);
            }
        }


		/// <summary>
		/// 页面选择改变
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems != null)
            {
                for (int i = 0; i < e.AddedItems.Count; i++)
                {
                    PanoramaItem EnterItem = ((PanoramaItem)e.AddedItems[i]);

                    // 添加对Panorama控件不为空的判断
                    if (Panorama != null)
                    {
                        // CurrentPanoramaItem follows the panorama's selection, not the added
                        // item. Coloring is skipped until Loaded has stored the panorama.
                        CurrentPanoramaItem = Panorama.SelectedItem as PanoramaItem;
                        if (EnterItem != null && CurrentPanoramaItem != null)
                        {
							if (AppMarket.Helpers.ThemeSettings.IsDay() == "Day")
							{
								EnterItem.Foreground = ColorDef.CurBrushInDay;
							}
							else
							{
								EnterItem.Foreground = ColorDef.CurBrushInNight;
							}
                        }
                    }
                }
            }

            if (e.RemovedItems != null)
            {
                for (int i = 0; i < e.RemovedItems.Count; i++)
                {
                    // Removed items get the other brush even before Loaded has run, because this
                    // loop does not check the panorama field.
                    PanoramaItem RemoveItem = ((PanoramaItem)e.RemovedItems[i]);

                    if (RemoveItem != null)
                    {
						if (AppMarket.Helpers.ThemeSettings.IsDay() == "Day")
						{
							RemoveItem.Foreground = ColorDef.RightBrushInDay;
						}
						else
						{
							RemoveItem.Foreground = ColorDef.RightBrushInNight;
						}
                    }
                }
            }
		}

	}
}
