/*
 * Walks only the direct visual children of an element and recolors a text block inside each Canvas
 * child for day or night mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AppMarket.Helpers
{
    public class DataTemplateExtention
    {
        public static void SearchVisualTree(DependencyObject targetElement, string isDay)
        {
            var count = VisualTreeHelper.GetChildrenCount(targetElement);
            if (count == 0)
                return;


            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(targetElement, i);
                if (child as Canvas != null)
                {
                    // Assumes every Canvas child has a Canvas as its first child, with a TextBlock
                    // at index 2 inside it; any isDay value other than "Day" selects white.
                    Canvas canvas = VisualTreeHelper.GetChild(child, 0) as Canvas;
               
                    TextBlock textBlock = VisualTreeHelper.GetChild(canvas, 2) as TextBlock;

                    if (isDay == "Day")
                    {
                        textBlock.Foreground = new SolidColorBrush(Colors.Black);
                    }
                    else
                    {
                        textBlock.Foreground = new SolidColorBrush(Colors.White);

                    }
                }
            }
        }
    }
}
