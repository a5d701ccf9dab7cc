/*
 * Drives one paged list of market resources. It builds request parameters from the global Config
 * and its own flags, asks the request manager for pages of ten, and fills a ResourceList with item
 * data. Display chooses the current parameter set and moves the previous response into a cache
 * keyed by parameters, so switching back reuses it. Request callbacks are marshalled through the
 * canvas dispatcher and ignored unless their ID matches the current parameters. SetState switches
 * between the progress bar, the list and a message text, and tapping an item navigates to a detail
 * page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Runtime.Serialization.Json;
using AppMarket.Views.UserControls;
using AppMarket.Helpers;
using System.Threading;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Resources;
namespace AppMarket
{
    public class ResourceView : IRequestResourceCallback
    {
        private bool isonce = true;

        public delegate void ClickApplicationHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised with null EventArgs before each item tap is reported and navigated.
        /// </summary>
        public event ClickApplicationHandler OnClickApplication;

        /// <summary>
        /// Clears the host canvas, then adds the list, the message text and the progress bar in
        /// that order, so the later children draw over the list. A non-null res marks the list as
        /// preloaded, and ShowResource then shows res.infos instead of sending a request. When
        /// objHeader is set, it is re-added as the first item on every ShowResource.
        /// </summary>
        public ResourceView(bool bOffset, AppCollects res,
            PhoneApplicationPage mainPage, Canvas canvas, bool bCache,
            int nType, string strSearch, bool bApp, bool bGame,string strStatHeader, object objHeader = null)
        {
            m_objHeader = objHeader;
            m_bOffset = bOffset;

            m_StatHeader = strStatHeader;
            m_PhoneAppPage = mainPage;

            m_resPreload = res;

            m_nType = nType;
            m_strSearch = strSearch;
            m_bApp = bApp;
            m_bGame = bGame;
            m_bCache = bCache;
            m_appList = new ResourceList();
            if (m_resPreload != null)
            {
                m_appList.IsResPreload = true;
            }
            // The add-button icon follows the theme: only black or white foregrounds set an image
            // path, and any other color leaves Tag unset.
            m_appList.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            if (ThemeSettings.GetForegroundColor() == Colors.Black)
            {
                m_appList.user.Tag = "/Images/Day/add.png";
            }
            else if (ThemeSettings.GetForegroundColor() == Colors.White)
            {
                m_appList.user.Tag = "/Images/Night/add.png";
            }

            m_appList.Margin = new Thickness(0, 0, 0, 0);
            m_appList.OnAddBtnClicked += new ResourceList.AddBtnClickedHandler(AppList_OnAddBtnClicked);
            m_appList.OnClicked += new ResourceList.ClickedHandler(AppList_OnClickEvent);
            m_appList.OnUpdateResource += new ResourceList.UpdateResourceHandler(AppList_OnUpdateResource);

            m_canvas = canvas;
            try
            {
                // Exceptions from clearing or adding the list are swallowed, but the message text
                // and progress bar are still added after it.
                m_canvas.Children.Clear();
                m_canvas.Children.Add(m_appList);
            }
            catch (Exception ex)
            {

            }
            m_canvas.Children.Add(m_text);
            m_canvas.Children.Add(m_progBar);
            Canvas.SetLeft(m_text, 10.0f);
            Canvas.SetTop(m_text, 0);
            m_text.HorizontalAlignment = HorizontalAlignment.Center;

            m_text.FontSize = 30;
            m_text.MinWidth = 420;

            // SetState animates Children[0] of this group, so the ScaleTransform must stay at
            // index 0.
            TransformGroup transformGroup = new TransformGroup();
            m_text.RenderTransform = transformGroup;
            ScaleTransform scaleTransform = new ScaleTransform();
            transformGroup.Children.Add(scaleTransform);

            // Each finished download from the shared icon store resets the image of the list item
            // with that guid.
            IconStore.GetInstance().OnSIconDownloadCompleted += new IconStore.SIconDownloadCompleteEventHandler(ResourceView_IconDownload);

            
        }

        object m_objLock = new object();

        /// <summary>
        /// HideControl and ShowControl only toggle image loading in the list; the request state and
        /// cached responses are kept.
        /// </summary>
        public void HideControl()
        {
            m_appList.LoadImage(false);
        }

        public void ShowControl()
        {
            m_appList.LoadImage(true);
        }

        /// <summary>
        /// The argument must be a ResourceListEventArgs; a wrong type fails in the cast, and that
        /// failure is swallowed along with any other.
        /// </summary>
        void ClickThread(object obj)
        {
            try
            {
                ResourceListEventArgs ra = (ResourceListEventArgs)obj;
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentIdentifier = ra.ItemData.m_strAppID;
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.Show();
            }
            catch (System.Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Opens the store detail page for the app, then reports a click stat whose ID is the stat
        /// header, "cladd" and the app ID, e.g. "ad" + "cladd" + "123" gives "adcladd123". If Show
        /// throws, no stat is reported.
        /// </summary>
        void AppList_OnAddBtnClicked(object sender, ResourceInstallEventArgs e)
        {
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentIdentifier = e.AppID;
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.Show();
                {

                    string strID = m_StatHeader + "cladd" + e.AppID;
                    StatReport.Instance().StatClick(strID);
                }
            }

            catch (System.Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Notifies OnClickApplication first, then reports a stat built from the header, "cl" and
        /// the resource ID, then navigates. Items whose IsShouFa is Visible open the newest-app
        /// page by app ID. All others open the detail page with level, price, free flag, version,
        /// name, size and language in the query string.
        /// </summary>
        void AppList_OnClickEvent(object sender, ResourceListEventArgs e)
        {
            try
            {
                if (OnClickApplication != null)
                {
                    OnClickApplication(this, null);
                }

                string strID = m_StatHeader + "cl" + System.Convert.ToString(e.ItemData.m_uResourceID);
                StatReport.Instance().StatClick(strID);

                // Navigation failures are caught here, after the stat above has already been
                // reported.
                try
                {
                    if (e.ItemData.IsShouFa == Visibility.Visible)
                    {
                       


                       string url = "/Views/NewestAppPageView.xaml?biaoshi=true&id=" + e.ItemData.m_strAppID;

                       m_PhoneAppPage.NavigationService.Navigate(new Uri(url, UriKind.Relative));

                     


                    }
                    else
                    {

                        // The texts are escaped, so a name holding '&' or '#' stays one parameter.
                        string strUrl = "/Views/ResourceDetailPage.xaml?guid=" + e.ItemData.m_strAppID
                        + "&level=" + e.ItemData.m_nLevel + "&price=" + Uri.EscapeDataString(e.ItemData.m_strPrice)
                        + "&free=" + e.ItemData.m_nFree;


                        strUrl = strUrl + "&version=" + Uri.EscapeDataString(e.ItemData.m_strVersion);
                        strUrl = strUrl + "&appname=" + Uri.EscapeDataString(e.ItemData.m_strApplicationNameValue);
                        strUrl = strUrl + "&size=" + Uri.EscapeDataString(e.ItemData.TextFileSize);

                        strUrl = strUrl + "&language=" + Uri.EscapeDataString(e.ItemData.TextLanguage);


                        m_PhoneAppPage.NavigationService.Navigate(new Uri(strUrl, UriKind.Relative));
                    }






                }
                catch (System.Exception ex)
                {
                 
                }
                
                
            }
            catch (System.Exception ex)
            {
                
            }
        }
        bool m_bFirstData;

        Timer m_timer;

        /// <summary>
        /// Initialize only sets the flag that IsInitialize reports; it loads nothing, and Display
        /// does not check it.
        /// </summary>
        public bool IsInitialize()
        {
            return m_bInit;
        }

        public void Initialize()
        {
            m_bInit = true;
        }

        public ResourceList m_appList;

        /// <summary>
        /// Builds a new parameter set on every call. Each boolean becomes 1 or 0, except ShowAll,
        /// which maps the other way round: true gives nFree 0. Display compares the result with
        /// IsEqual, so a changed setting produces a different parameter set and a reload.
        /// </summary>
        public RequestParam GetRequestParam()
        {
            RequestParam param = new RequestParam();
            param.nType = m_nType;
            if (Config.Instance().ShowAll == true)
            {
                param.nFree = 0;
            }
            else
            {
                param.nFree = 1;
            }
            param.strSearch = m_strSearch;
            if (Config.Instance().PriorityChinese == true)
            {
                param.nChinese = 1;
            }
            else
            {
                param.nChinese = 0;
            }

            if (Config.Instance().ShowOriginal == true)
            {
                param.nOriginal = 1;
            }
            else
            {
                param.nOriginal = 0;
            }
            if (m_bApp == true)
            {
                param.nApp = 1;
            }
            else
            {
                param.nApp = 0;
            }
            if (m_bGame == true)
            {
                param.nGame = 1;
            }
            else
            {
                param.nGame = 0;
            }

            if (Config.Instance().OnlyEnabled == true)
            {
                param.strSystem = Config.Instance().GetSystem();
            }
            else
            {
                param.strSystem = "";
            }
            param.uRequestID = 0;
            return param;
        }

        RequestEnum m_enum;

        /// <summary>
        /// Searches linearly with IsEqual instead of the dictionary's key lookup, so a freshly
        /// built but equal parameter set still finds its cached entry. The stored key is returned
        /// through newParam because Display takes that key's setExistsID.
        /// </summary>
        public ResourceResponse GetResponseByParam(RequestParam param, out RequestParam newParam)
        {
            var it = m_mapParamToResponse.GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.Key.IsEqual(param))
                {
                    newParam = it.Current.Key;
                    return it.Current.Value;
                }
            }
            newParam = null;
            return null;
        }

        /// <summary>
        /// When the parameters differ from the current ones, the current response is cached under
        /// the current parameters. A cached response for the new parameters is then taken out of
        /// the cache and shown; without one, the new parameters start from scratch, which sends a
        /// request. When the parameters are unchanged, Display only retries after an error or
        /// unknown state and leaves a loaded or loading list alone.
        /// </summary>
        public void Display()
        {
            RequestParam param = GetRequestParam();
            ResourceResponse responseTemp = null;
            if ((m_curRequestParam == null || !(param.IsEqual(m_curRequestParam))))
            {
                RequestParam newParam;
                responseTemp = GetResponseByParam(param, out newParam);
                if (m_curResResponse != null)
                {
                    // The old entry is stored before the new one is removed, so the displayed
                    // response is never also held in the cache.
                    m_mapParamToResponse[m_curRequestParam] = m_curResResponse;
                }
                if (responseTemp != null)
                {
                    m_mapParamToResponse.Remove(newParam);
                    m_curRequestParam = newParam;

                    m_curResResponse = responseTemp;
                    m_setExistsID = newParam.setExistsID;
                    ShowResource();
                }
                else
                {
                    m_setExistsID = param.setExistsID;
                    m_curRequestParam = param;
                    m_curResResponse = null;
                    ShowResource();
                }
            }
            else
            {
                if (m_enum == RequestEnum.RequestEnum_Error
                    || m_enum == RequestEnum.RequestEnum_Unkown)
                {
                    // Clearing the response makes ShowResource request the first page again.
                    m_curResResponse = null;
                    ShowResource();
                }
            }
        }


        /// <summary>
        /// Requests the next page of ten, starting right after the items already held; e.g. index 0
        /// with 20 items held asks from offset 20. The new request ID is stored on the current
        /// parameters, and the callbacks compare incoming IDs against it.
        /// </summary>
        void AppList_OnUpdateResource(object sender, EventArgs e)
        {
            // Set to true here and set back to false by OnRequestCompleted or OnRequestError.
            m_appList.SetMoreState(true);
            int offset = m_curResResponse.index + m_curResResponse.resourceinfo.Length;
            m_curRequestParam.uRequestID = ResourceRequestManager.GetInstance().RequestResource(m_bCache,
                "2.0", 1, offset, 10, m_curRequestParam, m_setExistsID, this);

        }

        int m_curAdd ;
        int m_nType;
        string m_strSearch;
        bool m_bApp;
        bool m_bGame;
        bool m_bCache;
        bool m_bOffset;
        /// <summary>
        /// IDs of resources already shown for the current parameters. DisplayData and RefreshData
        /// fill it, each request carries it, and Display swaps it along with the parameter set.
        /// </summary>
        Dictionary<ulong, bool> m_setExistsID = new Dictionary<ulong, bool>();
        AppCollects m_resPreload;

        RequestParam m_curRequestParam;
        ResourceResponse m_curResResponse;


        /// <summary>
        /// Holds the responses of earlier parameter sets; the response being displayed is kept out
        /// of it.
        /// </summary>
        Dictionary<RequestParam, ResourceResponse> m_mapParamToResponse = new Dictionary<RequestParam, ResourceResponse>();

        public void ResourceView_IconDownload(object sender, IconDownloadCompleteEventArgs e)
        {
            m_appList.ResetItemImage(e.strGuid);
        }

        /// <summary>
        /// Integer division truncates, so 1536 bytes gives "1 KB" and 3,000,000 bytes gives "2 MB".
        /// </summary>
        private string FormatFileSize(int nFileSize)
        {
            string strFileSize="";
            if (nFileSize < 1024)
            {
                strFileSize = string.Format("{0} byte", nFileSize);
            }
            else if (nFileSize < 1024 * 1024)
            {
                strFileSize = string.Format("{0} KB", nFileSize / 1024);
            }
            else
            {
                strFileSize = string.Format("{0} MB", nFileSize / (1024 * 1024));
            }
            return strFileSize;
        }

        /// <summary>
        /// Handles the error on the UI thread, and only for the current request. If the first load
        /// was in progress, it shows the error state. If a later page was being fetched, it clears
        /// the more state and calls ShowMore(false, true), the same call used when maxcount is
        /// reached.
        /// </summary>
        public void OnRequestError(ulong uRequestID)
        {
            m_canvas.Dispatcher.BeginInvoke(delegate()
               {

                   if (m_curRequestParam.IsEqual(uRequestID) == true)
                   {
                       if (m_enum == RequestEnum.RequestEnum_Loading)
                       {
                           SetState(RequestEnum.RequestEnum_Error);
                       }
                       else
                       {
                           m_appList.SetMoreState(false);
                           m_appList.ShowMore(false, true);
                       }
                   }
               });
        }
        /// <summary>
        /// Merges a page into the current response by copying both arrays into a new one, old items
        /// first; e.g. 20 held plus 10 new gives 30. index keeps the first page's value, so index
        /// plus length stays the next offset. An empty page caps maxcount at the number held, which
        /// makes DisplayData end paging.
        /// </summary>
        private void AppendResourceItem(ResourceResponse resResponse)
        {
            if (m_curResResponse == null)
            {
                m_curResResponse = resResponse;
            }
            else
            {
                ResourceInfo[] resourceInfos = m_curResResponse.resourceinfo;
                m_curResResponse.maxcount = resResponse.maxcount;
                m_curResResponse.resourceinfo = new ResourceInfo[resResponse.resourceinfo.Length + resourceInfos.Length];
                for (int i = 0; i < resourceInfos.Length; i++)
                {
                    m_curResResponse.resourceinfo[i] = resourceInfos[i];
                }
                for (int i = 0; i < resResponse.resourceinfo.Length; ++i)
                {
                    m_curResResponse.resourceinfo[i + resourceInfos.Length] = resResponse.resourceinfo[i];
                }
                if (resResponse.resourceinfo.Length == 0)
                {
                    m_curResResponse.maxcount = m_curResResponse.resourceinfo.Length;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread and ignores responses whose ID is not the current one. Before the
        /// first page has completed, an empty or missing page shows the no-result state. Otherwise
        /// the page is appended, only its new items are displayed, and the state becomes complete.
        /// </summary>
        public void OnRequestCompleted(ulong uRequestID, ResourceResponse resResponse)
        {
            m_canvas.Dispatcher.BeginInvoke(delegate()
               {
                   if (m_curRequestParam.IsEqual(uRequestID) == true)
                   {
                       // Before the first page completes, a null resourceinfo stops here; after
                       // completion, a null page counts as an empty one, which ends paging.
                       if (resResponse.resourceinfo == null && m_enum == RequestEnum.RequestEnum_Complete)
                       {
                           resResponse.resourceinfo = new ResourceInfo[0];
                       }
                       if (m_enum != RequestEnum.RequestEnum_Complete)
                       {
                           if (resResponse.resourceinfo == null || resResponse.resourceinfo.Length == 0)
                           {
                               SetState(RequestEnum.RequestEnum_NoResult);
                               return;
                           }
                       }
                       m_appList.SetMoreState(false);
                       AppendResourceItem(resResponse);
                       // Only the new page is passed, because earlier items are already in the
                       // list; the merged response lets DisplayData's count check see the full
                       // total.
                       DisplayData(resResponse.resourceinfo);
                       if (m_enum != RequestEnum.RequestEnum_Complete)
                       {
                           SetState(RequestEnum.RequestEnum_Complete);
                       }
                   }
               });
        }

        /// <summary>
        /// Rebuilds the list from scratch. With no response, it either shows the preloaded infos as
        /// a complete response or starts a first-page request of ten at offset 0. With a held
        /// response, it shows those items, or the no-result state if the response is empty.
        /// </summary>
        void ShowResource()
        {
            m_appList.ClearAllItems();
            if (m_objHeader != null)
            {
                m_appList.AppendItem(m_objHeader);
            }
            if (m_curResResponse == null)
            {
                if (m_resPreload != null)
                {
                    SetState(RequestEnum.RequestEnum_Complete);
                    m_appList.SetMoreState(false);
                    m_curResResponse = new ResourceResponse();
                    m_curResResponse.errcode = 0;
                    m_curResResponse.index = 0;
                    // With index 0 and maxcount 20, DisplayData ends paging when 20 or more items
                    // are preloaded; with fewer, it offers more, and paging then requests from
                    // just after them.
                    m_curResResponse.maxcount = 20;
                    m_curResResponse.update = "";                    
                    m_curResResponse.resourceinfo = m_resPreload.infos;
                    DisplayData(m_resPreload.infos);
                }
                else
                {
                    SetState(RequestEnum.RequestEnum_Loading);
                    // Callbacks are queued to the dispatcher, so this assignment on the UI thread
                    // happens before any callback checks the ID.
                    m_curRequestParam.uRequestID = ResourceRequestManager.GetInstance().RequestResource(m_bCache,
                        "2.0", 1, 0, 10, m_curRequestParam, m_setExistsID, this);
                }
            }
            else
            {

                {
                    if (m_curResResponse.resourceinfo.Length == 0) SetState(RequestEnum.RequestEnum_NoResult);
                    else
                    {
                        SetState(RequestEnum.RequestEnum_Complete);
                        m_appList.SetMoreState(false);
                        DisplayData(m_curResResponse.resourceinfo);
                    }
                        
                }
            }
        }

        /// <summary>
        /// Same mapping as DisplayData, but it replaces ItemsSource in one step. It only does so if
        /// a source is already bound; otherwise the built list is dropped. It does not reset
        /// isFirst.
        /// </summary>
        public void RefreshData(ResourceInfo[] resourceInfo)
        {
            ObservableCollection<ResourceViewItemData> listData = new ObservableCollection<ResourceViewItemData>();
            for (int i = 0; i < resourceInfo.Length; ++i)
            {
                ResourceInfo info = resourceInfo[i];
                ResourceViewItemData data = new ResourceViewItemData(m_bOffset);
                data.m_applicationName = info.name;
                data.m_uResourceID = info.id;
                data.m_strPublisher = info.publisher;
                data.m_strVersion = info.version;
                data.m_strFileSize = info.size;
                data.m_strPrice = info.price;
                data.System = info.system;
                data.m_nLanguage = info.language;
                // For the "re" header, only the first item ever mapped keeps its IsShouFa flag,
                // because isFirst is never reset, not even across reloads.
                if (m_StatHeader == "re")
                {
                    if (isFirst == true)
                    {
                        data.IsShouFa = info.IsShouFa;
                        isFirst = false;
                    }
                    else 
                    {
                        data.IsShouFa = Visibility.Collapsed;
                            
                    }


                }
                if (m_StatHeader != "re")
                {
                    data.IsShouFa = Visibility.Collapsed;
                }

                if (info.free == 0)
                {
                    data.m_nFree = 1;
                }
                else if (info.free == 2)
                {
                    data.m_nFree = 0;
                }
                else
                {
                    data.m_nFree = 2;
                }
                data.m_nLevel = info.level;
                data.m_strIcon = info.picurl;
                data.m_strAppID = info.appid;
                m_setExistsID[data.m_uResourceID] = true;
                listData.Add(data);
            }

            if (m_appList.listBox.ItemsSource != null)
            {
                m_appList.listBox.ItemsSource = null;
                m_appList.SetItemsSource(listData);
            }
        }

        bool isFirst = true;

        /// <summary>
        /// Appends one list item per resource and records each ID in m_setExistsID. It then offers
        /// more items unless index plus the number held reaches maxcount; e.g. index 0, 30 held and
        /// maxcount 30 ends paging. Finally it picks one random item from this page and, for search
        /// "60" or "61" or header "gl", stores its icon in ImageListControl.RandomImageDic.
        /// </summary>
        void DisplayData(ResourceInfo[] resourceInfo)
        {
            // The more control is reset with (false, false) while items are appended, and the
            // count check below sets its final state.
            m_appList.ShowMore(false, false);
            for (int i = 0; i < resourceInfo.Length; ++i)
            {
                ResourceInfo info = resourceInfo[i];
                ResourceViewItemData data = new ResourceViewItemData(m_bOffset);
                data.m_applicationName = info.name;
                data.m_uResourceID = info.id;
                data.m_strPublisher = info.publisher;
                data.m_strVersion = info.version;
                data.m_strFileSize = info.size;
                data.m_strPrice = info.price;
                data.System = info.system;
                data.m_nLanguage = info.language;
                if (m_StatHeader == "re")
                {
                    if (isFirst == true)
                    {
                        data.IsShouFa = info.IsShouFa;
                        isFirst = false;
                    }
                    else
                    {
                        data.IsShouFa = Visibility.Collapsed;

                    }


                }
                if (m_StatHeader != "re")
                {
                    data.IsShouFa =  Visibility.Collapsed;
                        }
                
                // Server free values are remapped: 0 becomes 1, 2 becomes 0 and any other value
                // becomes 2. The remapped m_nFree is what the detail-page URL passes as free.
                if (info.free == 0)
                {
                    data.m_nFree = 1;
                }
                else if (info.free == 2)
                {
                    data.m_nFree = 0;
                }
                else
                {
                    data.m_nFree = 2;
                }
                data.m_nLevel = info.level;
                data.m_strIcon = info.picurl;
                data.m_strAppID = info.appid;
                m_setExistsID[data.m_uResourceID] = true;
                m_appList.AppendItem(data);
            }
            // Uses the merged m_curResResponse rather than the page argument, so the count covers
            // every item held.
            if (m_curResResponse.index + m_curResResponse.resourceinfo.Length >= m_curResResponse.maxcount)
            {
                m_appList.ShowMore(false, true);
            }
            else
            {
                m_appList.ShowMore(true, false);
            }

            // Random.Next(0) returns 0, and indexing an empty array with it would throw.
            if (resourceInfo.Length == 0)
            {
                return;
            }
            Random rd = new Random();
            int index = rd.Next(resourceInfo.Length);
            if (m_strSearch == "60" || m_strSearch == "61")
            {
                BitmapImage img = new BitmapImage(new Uri("http://img.appstore.example/myapp/softimg/" + resourceInfo[index].picurl, UriKind.Absolute));

                // The branch admits only "60" or "61", so the dictionary key is 60 or 61.
                ImageListControl.RandomImageDic[int.Parse(m_strSearch)] = img;
            }
            else if (m_StatHeader == "gl")
            {
                BitmapImage img = new BitmapImage(new Uri("http://img.appstore.example/myapp/softimg/" + resourceInfo[index].picurl, UriKind.Absolute));

                ImageListControl.RandomImageDic[(int)ImageListControl.CategoryImage.faves] = img;
            }

        }

        /// <summary>
        /// On the UI thread, an unknown or error state moves to loading, the loading state does
        /// nothing, and any other state sets the list's more state to true.
        /// </summary>
        void Control_OnUpdateBegin(object sender, EventArgs e)
        {
            m_canvas.Dispatcher.BeginInvoke(delegate()
                {
                    if (m_enum == RequestEnum.RequestEnum_Unkown
                        || m_enum == RequestEnum.RequestEnum_Error)
                    {
                        SetState(RequestEnum.RequestEnum_Loading);
                    }
                    else if (m_enum == RequestEnum.RequestEnum_Loading)
                    {
                        return;
                    }
                    else
                    {
                        m_appList.SetMoreState(true);
                    }
                });

        }

        /// <summary>
        /// Resizes the list only when its width or height differs from the new values; the progress
        /// bar is then placed as a 480 by 20 strip near the top. Exceptions are swallowed.
        /// </summary>
        public void UpdateLayout(double dbWidth, double dbHeight)
        {
            try
            {
                if (m_appList.Height != dbHeight || m_appList.Width != dbWidth)
                {
                    Canvas.SetLeft(m_progBar, 0.0f);
                    Canvas.SetTop(m_progBar, 10.0f);
                    m_progBar.Width = 480;
                    m_progBar.Height = 20;
                    m_appList.Height = dbHeight;
                    m_appList.Width = dbWidth;
                    Canvas.SetLeft(m_appList, 0.0f);
                    Canvas.SetTop(m_appList, 0.0f);
                }
            }
            catch (System.Exception ex)
            {
                
            }
        }

        public bool IsRequestError()
        {
            if (m_enum == RequestEnum.RequestEnum_Error)
            {
                return true;
            }
            return false;
        }

        

        /// <summary>
        /// Records the state and updates visibility. Loading shows an indeterminate progress bar
        /// and hides the list and text. Complete shows the list. Unknown, no-result and every other
        /// state, including the error case, hide the list and show a matching message. Message
        /// states also play a 400 ms scale-up of the text from 0 to 1 on both axes.
        /// </summary>
        void SetState(RequestEnum value)
        {
            bool bError = false;
            if (value == RequestEnum.RequestEnum_Loading)
            {
                m_progBar.IsIndeterminate = true;
                m_progBar.Visibility = Visibility.Visible;
            }
            else
            {
                m_progBar.IsIndeterminate = false;
                m_progBar.Visibility = Visibility.Collapsed;
            }
            m_text.Visibility = Visibility.Collapsed;
            if (value == RequestEnum.RequestEnum_Loading)
            {
                m_appList.Visibility = Visibility.Collapsed;
                m_text.Visibility = Visibility.Collapsed;
            }
            else if (value == RequestEnum.RequestEnum_Complete)
            {
                m_text.Visibility = Visibility.Collapsed;
                m_appList.Visibility = Visibility.Visible;
            }
            else if (value == RequestEnum.RequestEnum_Unkown)
            {
                m_appList.Visibility = Visibility.Collapsed;
                m_text.Text = "未知错误";
                bError = true;
            }
            else if (value == RequestEnum.RequestEnum_NoResult)
            {
                m_appList.Visibility = Visibility.Collapsed;
                m_text.Text = "没有找到应用";
                bError = true;
            }
            else
            {
                m_appList.Visibility = Visibility.Collapsed;
                m_text.Text = "连接服务器错误";
                bError = true;
            }
            // Display, the callbacks and IsRequestError read m_enum to decide on retries and
            // paging.
            m_enum = value;
            if (bError)
            {
                m_text.Visibility = Visibility.Visible;
               
                Storyboard story = new Storyboard();
                DoubleAnimation widthChange = new DoubleAnimation();
                DoubleAnimation heightChange = new DoubleAnimation();
                widthChange.From = 0;
                widthChange.To = 1;
                heightChange.From = 0;
                heightChange.To = 1;
                widthChange.Duration = TimeSpan.FromMilliseconds(400);
                heightChange.Duration = TimeSpan.FromMilliseconds(400);
                ScaleTransform scale = (ScaleTransform)((TransformGroup)m_text.RenderTransform).Children[0];
                Storyboard.SetTarget(widthChange, scale);
                Storyboard.SetTarget(heightChange, scale);

                Storyboard.SetTargetProperty(widthChange, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(heightChange, new PropertyPath(ScaleTransform.ScaleYProperty));
                story.Children.Add(widthChange);
                story.Children.Add(heightChange);
                story.Begin();
                // Stop removes the animated value, which leaves the ScaleTransform at its base
                // scale of 1, the same as the animation's end value.
                story.Completed += new EventHandler((object s, EventArgs e1) =>
                    {
                        story.Stop();
                    });
            }
        }
        object m_objHeader;
        public ResourceInfo[] ResInfo
        {
            get { return m_resInfo; }
            set { m_resInfo = value; }
        }
        ResourceInfo[] m_resInfo;
        bool m_bInit;
        Canvas m_canvas;
        private ulong m_ulNumber;
        private static ulong s_ulNumber = 0;
        TextBlock m_text = new TextBlock();
        PerformanceProgressBar m_progBar = new PerformanceProgressBar();
        PhoneApplicationPage m_PhoneAppPage;
        string m_StatHeader;
    }
}
