/*
 * Shows category entries in a list box inside a user control and reports taps through
 * OnClickEvent. Callers fill it with AppendItem and may close it with SetEnd's spacer, so the list
 * can hold CategoryPageItemData entries followed by plain Canvas spacers. Selecting an entry
 * raises the event with that entry's title, IDs, search key and subcategory count, then clears the
 * selection. CategoryPageItemData supplies the bound title, count text and icon, and the icon is
 * fetched through IconStore by resource ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using AppMarket.Helpers;

namespace AppMarket
{
    public partial class CategoryList : UserControl
    {
        public delegate void ClickEventHandler(object sender, CategoryClickEventArgs e);
        public event ClickEventHandler OnClickEvent;

        /// <summary>
        /// Registered without metadata, so its value is null until the constructor sets it.
        /// </summary>
        public static readonly DependencyProperty TextForeColorProperty = DependencyProperty.Register("TextForeColor",
                                                                                 typeof(SolidColorBrush),
                                                                                 typeof(CategoryList), null);

        public SolidColorBrush TextForeColor
        {
            get { return (SolidColorBrush)GetValue(TextForeColorProperty); }
            set { SetValue(TextForeColorProperty, value); }
        }

      

        public CategoryList()
        {
            InitializeComponent();

            

            // Day mode gets a darker grey text brush and any other mode a lighter grey; both are
            // fully opaque.
            if (App.Mode == Mode.DAY)
            {
                this.TextForeColor = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x33, 0x33));
            }
            else
            {
                this.TextForeColor = new SolidColorBrush(Color.FromArgb(0xff, 0x66, 0x66, 0x66));
            }
        }

        /// <summary>
        /// Keeps the list box at the canvas origin and sized to the whole control whenever the
        /// control resizes.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetLeft(listBox, 0);
            Canvas.SetTop(listBox, 0);
            listBox.Width = e.NewSize.Width;
            listBox.Height = e.NewSize.Height;
        }



        #region 事件


        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only single additions are handled; clearing the selection below raises this handler
            // again with no added item, and this check ignores that call.
            if (e.AddedItems.Count == 1)
            {
                CategoryPageItemData data = (CategoryPageItemData)e.AddedItems[0];
                // The selection is cleared before the event is raised, so tapping the same entry
                // again still counts as a selection change.
                listBox.SelectedItem = null;
                this.OnClickEvent(this, new CategoryClickEventArgs(data.TextTitle, data.m_nResourceID, data.m_uAppNum, data.m_searchKey, data.m_nSubCatNum));
            }
        }

        /// <summary>
        /// Finds the first CategoryPageItemData with the given resource ID and writes it back into
        /// its own slot, which replaces the list entry so its bindings, such as Source, are read
        /// again; with no match the list is left unchanged.
        /// </summary>
        public void ResetItemImage(int nID)
        {
            var enumerator = listBox.Items.GetEnumerator();
            enumerator.Reset();

            // The index counts every item, spacers included, so it stays aligned with
            // listBox.Items.
            int i = 0;
            while (enumerator.MoveNext())
            {
                string strType = enumerator.Current.GetType().ToString();
                // Comparing the full type name skips spacer canvases and any other item type.
                if (strType == "AppMarket.CategoryPageItemData")
                {
                    CategoryPageItemData data = (CategoryPageItemData)enumerator.Current;
                    if (data.m_nResourceID == nID)
                    {
                        listBox.Items[i] = data;
                        return;
                    }   
                }
                i++;
            }
            
        }
        #endregion

        public void AppendItem(CategoryPageItemData data)
        {
            listBox.Items.Add(data);
        }


        /// <summary>
        /// Adds a Canvas of height 20 as a trailing spacer only when true; each true call adds
        /// another one.
        /// </summary>
        public void SetEnd(bool bEnd)
        {
            if (bEnd)
            {
                Canvas cs = new Canvas();
                cs.Height = 20;
                listBox.Items.Add(cs);
            }
        }

        public void ClearAllItem()
        {
            listBox.Items.Clear();
        }

        public ItemCollection GetItems()
        {
            return listBox.Items;
        }

        public object GetItem(int index)
        {
            return listBox.Items[index];
        }

        public int ItemCount()
        {
            return listBox.Items.Count;
        }
    }

    [DataContract]
    public class CategoryPageItemData
    {
        public int m_nResourceID = 0;
        public int m_uAppNum = 0;       // 应用个数
        public string m_searchKey;
        public string m_strIcon;        // App图标
        public int m_nSubCatNum = 0;

        public BitmapImage ItemImage
        {
            get
            {
                // Builds a new BitmapImage on every read.
                return new BitmapImage(IconUri);
            }
        }

        public Uri IconUri
        {
            get
            {
                // The icon name is appended to the small-icon download prefix, and the result must
                // be an absolute URI or the Uri constructor throws.
                return new Uri(UrlDefine.Download_SMall_Icon + m_strIcon, UriKind.Absolute);
            }
        }

        [DataMember]
        public BitmapSource Source
        {
            get
            {
                // Each read asks the IconStore instance for the category icon, keyed by the
                // resource ID cast to ulong and by the icon name.
                return IconStore.GetInstance().GetCategoryIcon((ulong)m_nResourceID, m_strIcon);
            }
        }
        public String TextTitle { get; set; }       //分类标题
        public String TextInfo
        {
            get
            {
                // Rebuilt from m_uAppNum on each read.
                return "有 " + m_uAppNum + " 个应用";
            }
        }
    }
}
