/*
 * Hosts a list of resource item controls and forwards item selection to listeners through
 * OnClicked. When an item's add button is pressed, it opens the Marketplace detail page for that
 * app. AppendItem records each app id in a dictionary so ResetItemImage can return early for ids
 * that were never added. Each item's foreground and add icon are styled from the current theme
 * foreground color. After each pick the selection is cleared so the same item can be chosen again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;

namespace AppMarket
{
    public partial class SubjectResourceList : UserControl
    {
        public delegate void ClickedHandler(object sender, ResourceListEventArgs e);
        public event ClickedHandler OnClicked;

        public delegate void AddBtnClickedHandler(object sender, ResourceInstallEventArgs e);
        public event AddBtnClickedHandler OnAddBtnClicked;
        public SubjectResourceList()
        {
            InitializeComponent();
        }

        public void RemoveAll()
        {
            this.listBox.Items.Clear();
            m_dctResourceAppID.Clear();
        }
        /// <summary>
        /// App ids that may still need an image refresh. ResetItemImage removes an entry once it
        /// has handled it, and RemoveAll clears them all.
        /// </summary>
        Dictionary<string, bool> m_dctResourceAppID = new Dictionary<string, bool>();
        public bool AppendItem(ResourceViewItemData item)
        {
            // Indexer assignment, so a duplicate app id overwrites its entry instead of throwing.
            m_dctResourceAppID[item.m_strAppID] = true;
            SubjectResourceItemCtrl ctrl = new SubjectResourceItemCtrl(item);
            ctrl.user.Foreground = new SolidColorBrush(Helpers.ThemeSettings.GetForegroundColor());
            // A black foreground is treated as the day theme; any other color picks the night
            // icon.
            if (Helpers.ThemeSettings.GetForegroundColor() == Colors.Black)
            {
                ctrl.user.Tag = @"/Images/Day/add.png";
            }
            else
            {
                ctrl.user.Tag = @"/Images/Night/add.png";
            }
            ctrl.OnAddBtnClicked += new SubjectResourceItemCtrl.AddBtnClickedHandler(Ctrl_OnAddBtnClicked);
            
            this.listBox.Items.Add(ctrl); 

            return true;
        }
        void Ctrl_OnAddBtnClicked(object sender, ResourceInstallEventArgs e)
        {
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.ContentIdentifier = e.AppID;
                marketplaceDetailTask.Show();

                // The statistic name is srlcladd followed by the app id and is sent after the
                // Marketplace task is shown.
                string strStat = string.Format("srlcladd{0}", e.AppID);
                StatReport.Instance().StatClick(strStat);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Adds an object without registering an app id, so ResetItemImage returns early for it.
        /// </summary>
        public bool AppendItem(object objItem)
        {
            this.listBox.Items.Add(objItem);

            return true;
        }


        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems != null)
                {
                    if (e.AddedItems.Count == 1)
                    {
                        // Assumes the selected item is a SubjectResourceItemCtrl. Any other item
                        // type throws on this cast, the exception is caught below, and OnClicked
                        // is not raised.
                        SubjectResourceItemCtrl ctrl = (SubjectResourceItemCtrl)e.AddedItems[0];
                        ResourceViewItemData data = ctrl.GetData();

                        if (OnClicked != null)
                        {
                            OnClicked(this, new ResourceListEventArgs(data));
                        }
                    }

                    this.listBox.SelectedItem = null;
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            listBox.Height = e.NewSize.Height;
        }

        /// <summary>
        /// Returns at once for ids not in the dictionary. Otherwise it scans every list item,
        /// matches item controls by comparing ToString() with their full type name, and calls
        /// SourceChanged on those whose app id equals strGuid. The id is removed on the first
        /// match, so a later call with the same id returns early.
        /// </summary>
        public void ResetItemImage(string strGuid)
        {
            bool bTmp = false;
            if (!m_dctResourceAppID.TryGetValue(strGuid, out bTmp))
            {
                return;
            }
            try
            {
                int nCount = this.listBox.Items.Count;
                
                for (int i = 0; i < nCount; i++)
                {
                    object obj = this.listBox.Items[i];
                    if (obj.ToString() == "AppMarket.SubjectResourceItemCtrl")
                    {
                        ResourceViewItemData item = ((SubjectResourceItemCtrl)this.listBox.Items[i]).GetData();
                        if (item.m_strAppID == strGuid)
                        {
                            m_dctResourceAppID.Remove(strGuid);

                            item.SourceChanged();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }
    }
}
