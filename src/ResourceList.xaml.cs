/*
 * Shows a scrolling list of resource entries and reports user actions through events. Selecting an
 * entry plays a fly-out animation on its name and then raises OnClicked, and an item's button
 * raises OnAddBtnClicked. Scrolling near the bottom while the loading row is shown raises
 * OnUpdateResource once. Items are added one at a time with AppendItem or in bulk with
 * SetItemsSource, and both record each app ID in a dictionary that ResetItemImage uses to refresh
 * an item's image once. ShowMore keeps the loading control at the end of the list. ModeName picks
 * the folder of level images and TextForeColor sets the text color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using AppMarket.Helpers;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace AppMarket
{
    public partial class ResourceList : UserControl
    {
        /// <summary>
        /// Defaults to "Day"; each accepted change redraws the level images of the generated item
        /// containers via ChangeLevelImage.
        /// </summary>
        public static readonly DependencyProperty ModeNameProperty =
            DependencyProperty.Register("ModeName",
            typeof(string), typeof(ResourceList),
            new PropertyMetadata("Day", new PropertyChangedCallback(OnModeChanged)));

        public string ModeName
        {
            get { return (string)GetValue(ModeNameProperty); }
            set { SetValue(ModeNameProperty, value); }
        }

        private static void OnModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Only non-null values are handled, so clearing ModeName leaves the current images in
            // place.
            if (args.Property == ModeNameProperty && args.NewValue != null)
            {
                ResourceList list = obj as ResourceList;
                list.OnModeChanged(args.NewValue.ToString());
            }
        }

        private void OnModeChanged(string modename)
        {
            ModeName = modename;
            ChangeLevelImage(modename);
        }

        /// <summary>
        /// Defaults to a black brush; each change is copied to the control's Foreground.
        /// </summary>
        public static readonly DependencyProperty TextForeColorProperty =
            DependencyProperty.Register("TextForeColor",
            typeof(SolidColorBrush), typeof(ResourceList),
            new PropertyMetadata(new SolidColorBrush(Colors.Black), new PropertyChangedCallback(OnTextForeColorChanged)));

        public SolidColorBrush TextForeColor
        {
            get { return (SolidColorBrush)GetValue(TextForeColorProperty); }
            set { SetValue(TextForeColorProperty, value); }
        }

        private static void OnTextForeColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The OldValue test is a reference comparison, so only a different brush object is
            // applied.
            if (args.Property == TextForeColorProperty && args.NewValue != null && args.NewValue != args.OldValue)
            {
                ResourceList list = obj as ResourceList;
                list.onTextForeColorChanged(args.NewValue as SolidColorBrush);
            }
        }

        private void onTextForeColorChanged(SolidColorBrush brush)
        {
            TextForeColor = brush;
            this.Foreground = brush;
        }

        public delegate void UpdateResourceHandler(object sender,EventArgs e);
        public delegate void ClickedHandler(object sender, ResourceListEventArgs e);
        public delegate void AddBtnClickedHandler(object sender, ResourceInstallEventArgs e);

        public event UpdateResourceHandler OnUpdateResource;
        public event ClickedHandler OnClicked;
        public event AddBtnClickedHandler OnAddBtnClicked;

        /// <summary>
        /// When false (set through LoadImage), ResetItemImage returns at once.
        /// </summary>
        private bool m_bLoadImage = true;
        /// <summary>
        /// True while the loading row is shown. ScrollBar_ValueChanged clears it before raising
        /// OnUpdateResource, so one scroll to the bottom asks for more only once until
        /// ShowMore(true) sets it again.
        /// </summary>
        private bool m_bShowLoading = false;
        private Views.UserControls.ResourceLoading m_loading = new Views.UserControls.ResourceLoading();
        /// <summary>
        /// App IDs of items added through AppendItem(ResourceViewItemData) or SetItemsSource whose
        /// images can still be refreshed; ResetItemImage removes an ID once it has refreshed it.
        /// </summary>
        private Dictionary<string, bool> m_dctResourceAppID = new Dictionary<string, bool>();

        public static ListBoxItem SelectItem;
        public static Dictionary<string, ListBoxItem> SelectItemDic;
        public bool IsResPreload;

        public ResourceList()
        {
            InitializeComponent();

            this.listBox.LayoutUpdated += new EventHandler(listBox_LayoutUpdated);
            listBox.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's direct parent must be a Grid; otherwise grid is null, the resulting
                // exception is caught below and no event is raised. If the Grid's DataContext is
                // not a ResourceViewItemData, the event still fires with a null item.
                ImageButton btn = sender as ImageButton;
                Grid grid = VisualTreeHelper.GetParent(btn) as Grid;
                ResourceViewItemData item = grid.DataContext as ResourceViewItemData;
                if (OnAddBtnClicked != null)
                {
                    OnAddBtnClicked(this, new ResourceInstallEventArgs(btn.ButtonId,item));
                }
           }
            catch (Exception)
            {
                
                
            }
           
        }

        private bool isbackfirst = true;
        private ItemFlyInAndOutAnimations _flyOutAnimation;
        void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only a selection of exactly one new item is acted on. Resetting SelectedIndex to
                // -1 in the callback fires this handler again with no added items, and this test
                // ignores that call.
                if (e.AddedItems != null && e.AddedItems.Count == 1)
                {
                    ListBox lb = sender as ListBox;
                    var text_item = ItemsControlEx.GetElementFromCurrItemTemplate<TextBlock>(lb, "appname");
                    // If the current item's template has no TextBlock named appname, nothing
                    // happens and the item stays selected.
                    if (text_item != null)
                    {
                        _flyOutAnimation = new ItemFlyInAndOutAnimations();
                        // The selection is cleared and OnClicked raised only after the fly-out
                        // finishes, so the same entry can be selected again later. The delegate
                        // captures e, so it reads the item selected when the handler ran.
                        _flyOutAnimation.ItemFlyOut(text_item, delegate
                        {
                            ResourceViewItemData item = (ResourceViewItemData)e.AddedItems[0];
                            listBox.SelectedIndex = -1;
                            if (OnClicked != null)
                            {
                                OnClicked(this, new ResourceListEventArgs(item));
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
                
                
            }
        }

        void listBox_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so the visual-tree search repeats until
            // a vertical scrollbar exists and stops once m_scrollBar is set. Each vertical
            // scrollbar found gets a ValueChanged handler, and the last one becomes m_scrollBar.
            if (m_scrollBar == null)
            {
                List<ScrollBar> scrollbar = listBox.GetVisualChildCollection<ScrollBar>();
                foreach (ScrollBar sb in scrollbar)
                {
                    if (sb.Orientation == Orientation.Vertical)
                    {
                        m_scrollBar = sb;
                        m_scrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScrollBar_ValueChanged);
                    }
                }
            }
        }

       public void ChangeLevelImage(string modename)
       {
           // Example: mode "Day" and an item whose m_nLevel is 4 give "/Images/Day/4fen.png". The
           // loop ends at the first index with no generated container, so later items keep their
           // old image until the mode changes again.
           for (int i = 0; i < this.listBox.Items.Count;i++)
           {
               ListBoxItem item = this.listBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
               if (item == null)
               {
                   return;
               }
               Image img_item = ItemsControlEx.GetElementFromSelector<Image>(this.listBox, item, "applevel");
               
               if (img_item != null)
               {
                   ResourceViewItemData data = item.Content as ResourceViewItemData;
                   string path = string.Format("/Images/{0}/{1}fen.png", modename, data.m_nLevel);
                   BitmapImage bitmap = new BitmapImage(new Uri(path, UriKind.Relative));
                   img_item.Source = bitmap;
               }
           }
       }

       private Image SearchVisualTree(DependencyObject targetElement)
       {
           // Checks the children of targetElement for an Image named applevel and returns it;
           // returns null when there are no children or none matches at this level.
           var count = VisualTreeHelper.GetChildrenCount(targetElement); 
           if(count == 0) 
               return null; 

           for(int i = 0; i < count; i++) 
           { 
              var child = VisualTreeHelper.GetChild(targetElement, i); 
              if(child is Image) 
              { 
                  Image image = (Image)child;
                  if (image.Name == "applevel")
                  {
                      return image;
                  }
              } 
              else 
              { 
                  SearchVisualTree(child); 
              } 
               
           } 

           return null; 
       } 

       private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
       {   
           if (m_bShowLoading)
           {
               ScrollBar sb = (ScrollBar)sender;
               object value = sb.GetValue(RangeBase.ValueProperty);
               object maximumValue = sb.GetValue(RangeBase.MaximumProperty);
               if (value != null && maximumValue != null)
               {
                   double current = (double)value;
                   double maximum = (double)maximumValue;

                   // Example: a Maximum of 120.6 floors to 120, so any Value of 118 or more counts
                   // as the bottom and triggers a load.
                   if (current >= Math.Floor(maximum) - 2)
                   {
                       m_bShowLoading = false;
                       OnUpdateResource(this, null);
                   }
               }
           }
       }

       private ScrollBar m_scrollBar;
       private double m_dbScrollPos = 0;

       private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
       {
           // Pins the list to the canvas origin and sizes it to the control, so the list fills the
           // control after each resize.
           Canvas.SetLeft(this.listBox, 0);
           Canvas.SetTop(this.listBox, 0);
           this.listBox.Width = e.NewSize.Width;
           this.listBox.Height = e.NewSize.Height;
       }

       private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
       {

       }

       public void LoadImage(bool bLoadImage)
       {
           m_bLoadImage = bLoadImage;
       }

       public void ResetItemImage(string strGuid)
       {
           if (!m_bLoadImage)
           {
               return;
           }

           bool bItem = false;

           // IDs not in the registry, whether never added or already refreshed, return at once.
           if (!m_dctResourceAppID.TryGetValue(strGuid, out bItem))
           {
               return;
           }

           try
           {
               int count = listBox.Items.Count;
               for (int i = 0; i < count; i++)
               {
                   object t = listBox.Items[i];
                   // Only entries whose ToString returns this text are treated as
                   // ResourceViewItemData; the loading control and the spacer Canvas give other
                   // text.
                   if (t.ToString() == "AppMarket.ResourceViewItemData")
                   {
                       ResourceViewItemData item = (ResourceViewItemData)listBox.Items[i];
                       if (item.m_strAppID == strGuid)
                       {
                           // Removing the ID stops later calls for it. The loop keeps going, so
                           // other entries with this ID are refreshed in the same pass.
                           m_dctResourceAppID.Remove(strGuid);
                           item.SourceChanged();                          
                       }
                   }
               }    
           } 
           catch (Exception)
           {
               
               
           }
          
       }
       private ResourceViewItemData temp = null;
       public bool AppendItem(ResourceViewItemData item)
       {
           // Registers the ID so ResetItemImage can refresh this item later; a repeated ID stays
           // registered.
           m_dctResourceAppID[item.m_strAppID] = true;
           if (temp == null)
           {
               temp = item;
           }
           listBox.Items.Add(item);
           return true;
       }

       public void SetItemsSource(ObservableCollection<ResourceViewItemData> items)
       {
           // A null or empty collection is ignored and the current list stays unchanged. Null
           // entries are skipped when registering IDs but remain in the list.
           if ((items != null) && (items.Count > 0))
           {
               for (int i = 0; i < items.Count; ++i)
               {
                   if ( items[i] != null )
                   {
                       m_dctResourceAppID[items[i].m_strAppID] = true;
                   }
               }
                
               listBox.ItemsSource = items;
           }
       }

       /// <summary>
       /// Adds any object without registering an app ID, so ResetItemImage never refreshes it.
       /// </summary>
       public bool AppendItem(object objItem)
       {
           listBox.Items.Add(objItem);
           return true;
       }

       public void SetMoreState(bool bAni)
       {
           // When bAni is true, the loading control's progress bar is shown and animated;
           // otherwise it is hidden and stopped.
           if (bAni)
           {
               m_loading.progressBar.Opacity = 1;
           }
           else
           {
               m_loading.progressBar.Opacity = 0;
           }
           
           m_loading.progressBar.IsIndeterminate = bAni;
       }

       public void ShowMore(bool bShow, bool bEnd)
       {
           m_bShowLoading = bShow;
           if (bShow)
           {
               // Removing and re-adding keeps the single loading control as the last entry after
               // more items were appended.
               int index = listBox.Items.IndexOf(m_loading);
               if (index != -1)
               {                   
                   listBox.Items.RemoveAt(index);
                   listBox.Items.Add(m_loading);
               }
               else
               {
                   listBox.Items.Add(m_loading);
               }
           }
           else
           {
               listBox.Items.Remove(m_loading);
               // With bEnd, an empty Canvas 72 units high takes the loading control's place after
               // the last entry.
               if (bEnd)
               {                  
                   Canvas can = new Canvas();
                   can.Height = 72;
                   listBox.Items.Add(can);
               }            
           }
       }

       public void ClearAllItems()
       {
           // Clearing the registry along with the items keeps ResetItemImage from matching IDs
           // that are no longer shown.
           m_dctResourceAppID.Clear();
           listBox.Items.Clear();
       }

       public ListBox GetLB
       {
           get { return listBox; }
       }
    }
}
