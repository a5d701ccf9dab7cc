/*
 * Walks the visual tree lazily: Descendants asks a new VisualTreeExtensions adapter for each
 * element's children and yields every child before that child's own descendants, giving
 * depth-first pre-order, and the other helpers filter, cast or measure on top of it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace AppMarket.Helpers
{
    /// <summary>
    /// LINQ over the visual tree, through the ILinqTree adapter VisualTreeExtensions
    /// </summary>
    public static class LinqToVisualTree
    {
        /// <summary>
        /// 所有子孙元素，深度优先
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject item)
        {
            ILinqTree<DependencyObject> adapter = new VisualTreeExtensions(item);
            foreach (var child in adapter.Children())
            {
                yield return child;
                foreach (var grandChild in child.Descendants())
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// Filters by T but still yields DependencyObject; GetVisualChildCollection casts and
        /// copies into a list instead.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants<T>(this DependencyObject item)
        {
            return item.Descendants().Where(i => i is T);
        }

        /// <summary>
        /// 某类型的所有子孙元素
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(this DependencyObject parent) where T : UIElement
        {
            return parent.Descendants().OfType<T>().ToList();
        }

        /// <summary>
        /// 元素左上角相对另一个元素的位置
        /// </summary>
        public static Point GetRelativePosition(this UIElement element, UIElement other)
        {
            // Maps the element's own origin (0,0) into the other element's coordinates.
            return element.TransformToVisual(other).Transform(new Point(0, 0));
        }
    }
}
