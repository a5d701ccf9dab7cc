/*
 * Wraps one DependencyObject to expose its visual tree parent and children through ILinqTree,
 * reading them from VisualTreeHelper on each access.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace AppMarket.Helpers
{
    public class VisualTreeExtensions : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;
        public VisualTreeExtensions(DependencyObject item)
        {
            _item = item;
        }

        /// <summary>
        /// Enumerated lazily; the child count is read when enumeration starts and each child is
        /// fetched by index.
        /// </summary>
        public IEnumerable<DependencyObject> Children()
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(_item);
            for (int i = 0; i < childrenCount; i++)
            {
                yield return VisualTreeHelper.GetChild(_item, i);
            }
        }

        public DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
