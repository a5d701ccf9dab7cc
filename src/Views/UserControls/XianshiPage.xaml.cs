/*
 * Lists resources from an AppCollects instance inside a ResourceList, and takes part in the host's
 * show and hide cycle through IPage. The constructor wires the list's item and add-button events
 * and the shared icon store's completion event, then fills the list once. Tapping an item reports
 * a stat key and navigates, through the hosting MainPage, to the resource detail page with the
 * item's fields in the query. The add button opens the Marketplace entry instead. Finished icon
 * downloads are passed to the UI thread to refresh that item's image.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using AppMarket.Helpers;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using Microsoft.Phone.Tasks;

namespace AppMarket.Views.UserControls
{
    public partial class XianshiPage : UserControl, IPage
    {
        /// <summary>
        /// A UserControl has no NavigationService of its own, so navigation goes through this
        /// hosting page.
        /// </summary>
        private MainPage m_mainPage;
        private AppCollects m_resourceApp;

        public XianshiPage(MainPage mainPage, AppCollects freeResource)
        {
            InitializeComponent();

            m_mainPage = mainPage;
            m_resourceApp = freeResource;

            list.OnClicked += new ResourceList.ClickedHandler(list_OnClicked);
            list.OnAddBtnClicked += new ResourceList.AddBtnClickedHandler(list_OnAddBtnClicked);

            // Subscribes to the shared IconStore instance, so this handler receives icon
            // completions raised for any requester.
            IconStore.GetInstance().OnSIconDownloadCompleted += new IconStore.SIconDownloadCompleteEventHandler(XianshiPage_OnSIconDownloadCompleted);
           
            ShowData();
        }

        void list_OnAddBtnClicked(object sender, ResourceInstallEventArgs e)
        {
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentIdentifier = e.AppID;
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.Show();
                // The stat is reported only after Show returns without throwing; for example,
                // AppID "abc" gives the key "xscladdabc".
                string strItemName = string.Format("xscladd{0}", e.AppID);
                StatReport.Instance().StatClick(strItemName);
            }
            catch
            {
            }
        }

        void list_OnClicked(object sender, ResourceListEventArgs e)
        {
            try
            {
                // This key uses the numeric resource ID rather than the app ID, prefixed with
                // "xscl".
                string strItemName = string.Format("xscl{0}", System.Convert.ToString(e.ItemData.m_uResourceID));
                StatReport.Instance().StatClick(strItemName);
                try
                {
                    // guid, level and free are inserted unescaped, while price, version and name
                    // go through EscapeDataString; for example, "$0.99" becomes "%240.99". A null
                    // value there throws, and the inner catch then skips navigation.
                    string strUri = "/Views/ResourceDetailPage.xaml?guid=" + e.ItemData.m_strAppID + "&level=" + e.ItemData.m_nLevel
                        + "&price=" + Uri.EscapeDataString(e.ItemData.m_strPrice) + "&free=" + e.ItemData.m_nFree.ToString();
                    strUri = strUri + "&version=" + Uri.EscapeDataString(e.ItemData.m_strVersion);
                    strUri = strUri + "&appname=" + Uri.EscapeDataString(e.ItemData.m_strApplicationNameValue);
                    m_mainPage.NavigationService.Navigate(new Uri(strUri, UriKind.Relative));

                }
                catch
                {
                }
            }
            catch
            {
            }
        }
        void XianshiPage_OnSIconDownloadCompleted(object sender, IconDownloadCompleteEventArgs e)
        {
            try
            {
                // The visibility check runs when the queued action runs on the UI thread, so a
                // hidden page skips the image reset.
                this.Dispatcher.BeginInvoke(() =>
                {
                    if (Visibility == System.Windows.Visibility.Visible)
                    {
                        list.ResetItemImage(e.strGuid);
                    }
                    
                });

            }
            catch
            {
            }
        }


        private void ShowData()
        {
            list.ClearAllItems();
            // When the collection or its infos is null, the list ends up holding only the trailing
            // spacer.
            if (m_resourceApp != null && m_resourceApp.infos != null)
            {
                for (int c = 0; c < m_resourceApp.infos.Count(); c++)
                {
                    ResourceInfo resourceInfo = m_resourceApp.infos[c];
                    ResourceViewItemData item = new ResourceViewItemData(false);
                    item.m_applicationName = resourceInfo.name;
                    item.m_uResourceID = resourceInfo.id;
                    item.m_strPublisher = resourceInfo.publisher;
                    item.m_strVersion = resourceInfo.version;
                    item.m_strFileSize = resourceInfo.size;
                    item.m_strPrice = resourceInfo.price;
                    item.System = resourceInfo.system;
                    item.m_nLanguage = resourceInfo.language;
                    item.m_bXianshi = true;
                    // The source free code is remapped: 0 becomes 1, 2 becomes 0, and any other
                    // value, such as 1 or 5, becomes 2.
                    if (resourceInfo.free == 0)
                    {
                        item.m_nFree = 1;
                    }
                    else if (resourceInfo.free == 2)
                    {
                        item.m_nFree = 0;
                    }
                    else
                    {
                        item.m_nFree = 2;
                    }
                    item.m_nLevel = resourceInfo.level;
                    item.m_strIcon = resourceInfo.picurl;
                    item.m_strAppID = resourceInfo.appid;

                    list.AppendItem(item);

                }
            }



            // A fixed 72 by 20 canvas is always appended after the items as trailing space, even
            // when no items were added.
            Canvas specialCanvas = new Canvas();
            specialCanvas.Width = 72d;
            specialCanvas.Height = 20d;
            list.AppendItem(specialCanvas);

        }


        #region IPage 成员

        public void OnShow()
        {
            // OnShow turns image loading on and OnHide turns it off, so images load only while the
            // page is shown.
            list.LoadImage(true);
        }

        public void OnHide()
        {
            list.LoadImage(false);
        }

        #endregion
    }
}
