/*
 * Extension methods that find realized item containers in an ItemsControl or Selector, and
 * elements inside their item templates by x:Name. Each walks indexes or items through the
 * ItemContainerGenerator, so containers that virtualization has not created are skipped or
 * reported as null. They search the visual tree below a container with a Descendants helper.
 */
namespace AppMarket.Helpers {
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    public static class ItemsControlEx {
		public static IEnumerable<FrameworkElement> GetItemsInView(this ItemsControl itemsControl) {
			// First throws if the control's visual tree holds no VirtualizingStackPanel.
			var vsp = itemsControl.Descendants<VirtualizingStackPanel>().First() as VirtualizingStackPanel;
			int firstVisibleItem = (int)vsp.VerticalOffset;
			int visibleItemCount = (int)vsp.ViewportHeight;
			// The range runs two past the visible count: an offset of 3 and a viewport of 5 visit
			// indexes 3 through 9. Indexes without a container are skipped.
			for (int index = firstVisibleItem; index <= firstVisibleItem + visibleItemCount + 1; index++) {
				var item = itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement; if (item != null) {
					yield return item;
                }
			}
		}

        public static IEnumerable<FrameworkElement> GetItems(this ItemsControl itemsControl) {
            for (var index = 0; index < itemsControl.Items.Count; index++) {
                var listitem = itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                // Items with no realized container are skipped.
                if (listitem == null) {
                    continue;
                }
                // Only containers that are ListBoxItems are searched, and SingleOrDefault throws
                // if more than one descendant is named "name".
                var item = listitem.Descendants().OfType<FrameworkElement>().SingleOrDefault( e1 => e1.Name == "name");
                if (item != null) {
                    yield return item;
                }
            }
        }

        public static T GetElementFromCurrItemTemplate<T>
            (this Selector itemsControl, string elementXName)
            where T : FrameworkElement {
            // Only finds a container when the selected item has been realized; virtualized items
            // have none, and give null.
            var container = itemsControl.ItemContainerGenerator.ContainerFromItem(itemsControl.SelectedItem);
            if (container == null) {
                return null;
            }
            // Throws if more than one element of type T carries that name.
            var element = container.Descendants().OfType<T>()
                .SingleOrDefault(el => el.Name == elementXName);
            return element;
        }

        public static T GetElementFromSelector<T>
            (this Selector itemsControl,
            ListBoxItem SelectItem,
            string elementXName)
            where T : FrameworkElement {
            var itemList = itemsControl.Items;
            var ItemsProvider = itemList is System.Collections.IEnumerable ? (itemList).GetEnumerator() : null;
            while (ItemsProvider != null && ItemsProvider.MoveNext()) {
                // Compares by reference with SelectItem's content, so the loop only confirms that
                // the content is in Items. The element is then searched inside SelectItem itself,
                // and null comes back when no item matches.
                if (ItemsProvider.Current == SelectItem.Content) {
                    return SelectItem.Descendants().OfType<T>()
                        .SingleOrDefault(el => el.Name == elementXName);
                }
            }

            return null;
        }
        /// <summary>
        /// Enumerate the VisualTree in the ItemTemplates and finds the element based
        /// on the elementXName value.
        /// </summary>
        public static IEnumerable<T> GetAssignAllChridElement<T>
            (this Selector itemsControl, string elementXName)
            where T : FrameworkElement {
            // Yields one entry per item, including null where the template has no element with
            // that name or the item has no realized container.
            for (var index = 0; index < itemsControl.Items.Count; index++) {
                var container = itemsControl.ItemContainerGenerator.ContainerFromIndex(index);
                if (container == null) {
                    yield return null;
                    continue;
                }
                var element = container.Descendants().OfType<T>()
                    .SingleOrDefault(el => el.Name == elementXName);
                yield return element;
            }
        }
    }
}
