/*
 * Shows a scrollable two-column grid of 160-pixel images with captions, each item keyed by a
 * string id. AppendItem puts an item's Image and TextBlock on the canvas and calls Reposition,
 * which places all the items again. SetItemData changes an existing item's picture and caption in
 * place. Tapping an image raises OnClickEvent with the item's id parsed as an integer. Resizing
 * the control resizes the scroll viewer and canvas before repositioning.
 */
namespace AppMarket
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;

    /// <summary>
    /// Ties an id to the two visuals created for it. strName and imageSource keep the values given
    /// at append time, because SetItemData changes only the visuals.
    /// </summary>
    public class ImageListItem
    {
        public string strId;
        public string strName;
        public ImageSource imageSource;
        public Image image;
        public TextBlock textBlock;
    }

    public partial class CategoryImageListControl : UserControl
    {
        public delegate void ClickEventHandler(object sender, ImageListClickEventArgs e);
        public event ClickEventHandler OnClickEvent;

        public CategoryImageListControl()
        {
            InitializeComponent();
            this.SizeChanged += new SizeChangedEventHandler(ImageListControl_SizeChanged);
        }

        List<ImageListItem> m_items = new List<ImageListItem>();

        /// <summary>
        /// Only the first item with a matching id is updated, and an unknown id changes nothing.
        /// </summary>
        public void SetItemData(string strId, string strName, ImageSource image)
        {
            int nCount = m_items.Count();
            for (int i = 0; i < nCount; i++)
            {
                ImageListItem item = m_items[i];
                if (item.strId == strId)
                {
                    item.textBlock.Text   = strName;
                    item.image.Source = image;
                    return;
                }
            }
        }

        public void AppendItem(string strId, string strName, ImageSource image)
        {
            ImageListItem item   = new ImageListItem();
            item.strId           = strId;
            item.strName         = strName;
            item.imageSource     = image;
            item.image           = new Image();
            item.image.Source    = image;
            item.textBlock       = new TextBlock();
            item.textBlock.Text  = strName;
            item.textBlock.FontSize = 28;

            m_items.Add(item);
            this.canvas.Children.Add(item.image);
            this.canvas.Children.Add(item.textBlock);

            item.textBlock.TextAlignment   = TextAlignment.Left;
            // Taps on the caption pass through to the image underneath, so only the image gets a
            // handler.
            item.textBlock.IsHitTestVisible = false;
            item.image.MouseLeftButtonUp   += Image_MouseLeftButtonUp;

            Reposition();
        }

        private void Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int nCount = m_items.Count();
            for (int i = 0; i < nCount; i++)
            {
                ImageListItem item = m_items[i];

                // int.Parse needs every id to be integer text; a non-numeric id throws
                // FormatException here.
                if (item.image.Equals(sender) || item.textBlock.Equals(sender))
                {
                    this.OnClickEvent(this, new ImageListClickEventArgs(int.Parse(item.strId)));
                    return;
                }
            }
        }

        private void ImageListControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetLeft(this.scrollViewer, 0);
            Canvas.SetTop(this.scrollViewer,  0);
            this.scrollViewer.Width  = e.NewSize.Width;
            this.scrollViewer.Height = e.NewSize.Height;

            Canvas.SetLeft(this.canvas, 0);
            Canvas.SetTop(this.canvas,  0);
            this.canvas.Width     = e.NewSize.Width;
            this.canvas.Height    = e.NewSize.Height;
            // MinHeight keeps the canvas at least as tall as the viewport even when Reposition
            // sets a smaller height.
            this.canvas.MinHeight = e.NewSize.Height;
            Reposition();
        }

        /// <summary>
        /// Lays items out in rows of two. The left edge is 30 for even indexes and 30 + 148 + 25 =
        /// 203 for odd ones. The top grows by 170 after each odd index, so items 0 and 1 sit at 0
        /// and items 2 and 3 at 170. Each caption sits 115 pixels below its image's top.
        /// </summary>
        private void Reposition()
        {
            int nCount = m_items.Count();
            int nHeight = 0, nTop = 0;
            for (int i = 0; i < nCount; i++)
            {
                var item   = m_items[i];
                int nLeft = 30 + (i % 2) * 148 + ((i % 2) * 25);

                Canvas.SetLeft(item.image, nLeft);
                Canvas.SetTop (item.image, nTop);
                item.image.Width  = 160;
                item.image.Height = 160;

                Canvas.SetLeft(item.textBlock, nLeft);
                Canvas.SetTop (item.textBlock, nTop + 160 - 45);
                item.textBlock.Width  = 160;
                item.textBlock.Height = 22;
                // The canvas height grows by 170 for each even index, that is for each row
                // started, so three or four items give 340.
                if (i % 2 == 0) nHeight += 170;
                else nTop += 170;
            }

            this.canvas.Height = nHeight;
        }
    }
}
