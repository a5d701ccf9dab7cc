/*
 * Fetches the category item list for each version and category ID. It serves a cached copy from
 * isolated storage first, then asks the server for updates. Callers register through the public
 * RequestCategory, which keys a CategoryRequestInfo by version and ID, collects callbacks on it
 * and starts LoadData. The private RequestCategory then files the same info under the request URL,
 * so OnRequestCompleted and OnRequestError can find it. Each info moves through nState 0
 * (waiting), 1 (loading), 2 (done) and 3 (failed), and every state change happens under m_objLock,
 * while each info's own lock guards its callback list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ServiceModel.Web;
using System.IO.IsolatedStorage;
using System.IO;
using Newtonsoft.Json;
using AppMarket.Helpers;
using AppMarket.Views.UserControls;



namespace AppMarket
{
    /// <summary>
    /// Shared record for one version and category pair: Callback holds the listeners still owed a
    /// result and items holds the last list delivered.
    /// </summary>
    public class CategoryRequestInfo
    {
        public string strVersion;
        public int nCategoryID;
        public List<IRequestCategoryCallback> Callback;
        public int nState;
        public CategoryItem[] items;
        public object m_objLock = new object();
    }

    /// <summary>
    /// Single instance reached through GetInstance. Both maps hold the same CategoryRequestInfo
    /// objects, one keyed by "version=...&amp;catid=..." and the other keyed by the full request
    /// URL.
    /// </summary>
    public class CategoryRequestManager : IRequestCallback
    {
        object m_objLock = new object();
        Dictionary<string, CategoryRequestInfo> m_mapURLToInfo = new Dictionary<string, CategoryRequestInfo>();
        Dictionary<string, CategoryRequestInfo> m_mapRequestToInfo = new Dictionary<string, CategoryRequestInfo>();

        private CategoryRequestManager()
        {
        }

        private static CategoryRequestManager s_manager = new CategoryRequestManager();

        public static CategoryRequestManager GetInstance()
        {
            return s_manager;
        }

        /// <summary>
        /// strURL must be a URL registered by the private RequestCategory, because the dictionary
        /// indexer throws for unknown keys. Listeners are told only while the request is loading
        /// (state 1), so a request already served from the cache (state 2) ignores the error.
        /// </summary>
        public void OnRequestError(string strURL, Exception e)
        {
            CategoryRequestInfo requestInfo = null;
            lock (m_objLock)
            {
                requestInfo = m_mapURLToInfo[strURL];

                if (requestInfo != null && requestInfo.nState == 1)
                {
                    Fire_RequestError(requestInfo, e);
                }
            }
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            CategoryReqonse response = (CategoryReqonse)obj;
            // A nonzero errcode is routed to OnRequestError with a null exception, so listeners
            // can receive null.
            if (response.errcode != 0)
            {
                OnRequestError(strURL, null);
            }
            else
            {
                CategoryRequestInfo requestInfo = null;
                // Only update 1 is handled; any other value stores nothing and fires nothing, and
                // the listeners stay registered.
                if (response.update == 1)
                {
                    lock (m_objLock)
                    {
                        requestInfo = m_mapURLToInfo[strURL];
                        try
                        {
                            IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();
                            // Same name that LoadData reads; for example, version "2" and category
                            // 7 give "category_2_7".
                            string strFile = "category_" + requestInfo.strVersion + "_" + Convert.ToString(requestInfo.nCategoryID);
                            if (iSoFile.FileExists(strFile))
                                iSoFile.DeleteFile(strFile);
                            if (!iSoFile.FileExists(strFile))
                            {
                                IsolatedStorageFileStream writeFile = iSoFile.OpenFile(strFile, System.IO.FileMode.Create);
                                CategoryItem[] items = new CategoryItem[6];
                                // A four-item reply is widened to six: server items A, B, C, D
                                // become A, B, a fixed subject entry, D, C and the fixed shoufa
                                // entry. The widened list is what gets written to disk, so later
                                // cache loads already hold six items.
                                if (response.items.Length == 4)
                                {
                                    items[0] = response.items[0];
                                    items[1] = response.items[1];
                                    items[2] = new CategoryItem { name = "专题", id = (int)ImageListControl.CategoryImage.subject, icon = "/Images/subjectpng.png", search = "444" };
                                    items[3] = response.items[3];
                                    items[4] = response.items[2];
                                    items[5] = new CategoryItem { name = "首发", id = (int)ImageListControl.CategoryImage.shoufa, icon = "/Images/newesttilepng.png", search = "666" };
                                    response.items = items;
                                }
                                Helper.ObjectToJsonStream(response, writeFile);
                                writeFile.Close();
                            }
                        }
                        catch (Exception e)
                        {
                        }
                        // A request already answered from the cache is in state 2 here, so the
                        // fresh data only reaches disk, ready for the next LoadData.
                        if (requestInfo != null && requestInfo.nState == 1)
                        {
                            requestInfo.items = response.items;
                            Fire_RequestCompleted(requestInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Claims the first waiting (state 0) entry by moving it to state 1 under the lock, so no
        /// two callers load the same entry; returns null when none is waiting.
        /// </summary>
        private CategoryRequestInfo GetWaitRequest()
        {
            CategoryRequestInfo requestInfo = null;
            lock (m_objLock)
            {
                foreach (var pair in m_mapRequestToInfo)
                {
                    var req = pair.Value;
                    if (req.nState == 0)
                    {
                        req.nState = 1;
                        requestInfo = req;
                        break;
                    }
                }
            }
            return requestInfo;
        }

        /// <summary>
        /// Taking m_objLock again is allowed because C# locks are re-entrant on the same thread. An
        /// empty or null item list sends the state back to 1 and calls no listener, keeping the
        /// callback list so a later server reply can still deliver. Only a real delivery leaves
        /// state 2 and clears the list. Listeners run synchronously while both locks are held.
        /// </summary>
        private void Fire_RequestCompleted(CategoryRequestInfo requestInfo)
        {
            lock (m_objLock)
            {
                requestInfo.nState = 2;
                lock (requestInfo.m_objLock)
                {
                    int nCount = requestInfo.Callback.Count;
                    for (int index = 0; index < nCount; ++index)
                    {
                        IRequestCategoryCallback callback = requestInfo.Callback[index];
                        if (requestInfo.items == null || requestInfo.items.Length == 0)
                        {
                            requestInfo.nState = 1;
                        }
                        else
                        {
                            callback.OnRequestCompleted(requestInfo.strVersion, requestInfo.nCategoryID, requestInfo.items);
                        }
                    }
                    if (requestInfo.nState == 2)
                    {
                        requestInfo.Callback.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Marks the request failed (3), then notifies and drops every listener; the public
        /// RequestCategory resets state 3 to 0, so the next caller retries.
        /// </summary>
        private void Fire_RequestError(CategoryRequestInfo requestInfo, Exception e)
        {
            lock (m_objLock)
            {
                requestInfo.nState = 3;
                lock (requestInfo.m_objLock)
                {
                    int nCount = requestInfo.Callback.Count;
                    for (int index = 0; index < nCount; ++index)
                    {
                        IRequestCategoryCallback callback = requestInfo.Callback[index];
                        callback.OnRequestError(requestInfo.strVersion, requestInfo.nCategoryID, e);
                    }
                    requestInfo.Callback.Clear();
                }
            }
        }

        /// <summary>
        /// Runs the claimed request. A readable cache file is delivered at once and, when the
        /// network is up, followed by an update request carrying the cached servicedate; without a
        /// network only the cache is delivered. A missing or unreadable file throws into the catch,
        /// which requests the list with an empty date.
        /// </summary>
        private void LoadData()
        {
            CategoryRequestInfo requestInfo = GetWaitRequest();
            if (requestInfo == null)
            {
                return;
            }
            
            try
            {
                IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();
                string strFile = "category_" + requestInfo.strVersion + "_" + Convert.ToString(requestInfo.nCategoryID);

                IsolatedStorageFileStream readFile = iSoFile.OpenFile(strFile, System.IO.FileMode.Open);
                CategoryReqonse response = Helper.FromJsonTo<CategoryReqonse>(readFile);
                readFile.Close();

                if (!PhoneHelper.IsNetworkAvailable())
                {
                    requestInfo.items = response.items;
                    Fire_RequestCompleted(requestInfo);
                    return;
                }

                requestInfo.items = response.items;
                Fire_RequestCompleted(requestInfo);
                RequestCategory(requestInfo, response.servicedate);
            }
            catch (Exception)
            {
                RequestCategory(requestInfo, "");
            }
        }


        /// <summary>
        /// optype is fixed at 3 and catid is the numeric ID, and an empty strDate sends no cached
        /// date. The URL is recorded in m_mapURLToInfo before CommitRequest, because the reply
        /// handlers look the info up by that URL.
        /// </summary>
        private void RequestCategory(CategoryRequestInfo requestInfo, string strDate)
        {      
            string url = "http://catalog.example/myapp/api_getcategory_20.php?optype=";
            url += "3";
            url += "&version=";
            url += requestInfo.strVersion;
            url += "&update=";
            url += strDate;
            url += "&catid=" + Convert.ToString(requestInfo.nCategoryID);


            lock (m_objLock)
            {
                m_mapURLToInfo[url] = requestInfo;
            }

            Helper.CommitRequest<CategoryReqonse>(url, this);
        }

        /// <summary>
        /// Callers asking for the same version and ID share one info and one load. A finished
        /// request answers the new listener at once, synchronously and under the lock, with the
        /// stored items, and a failed one is reset to 0 and retried. Every entry set to 0 is
        /// followed by LoadData in the same locked section, so GetWaitRequest claims the entry that
        /// was just made waiting. Always returns true.
        /// </summary>
        public Boolean RequestCategory(string strVersion, int nCategoryID, IRequestCategoryCallback Callback)
        {
            string url = "version=" + strVersion;
            url += "&catid=" + Convert.ToString(nCategoryID);

            CategoryRequestInfo requestInfo;

            lock (m_objLock)
            {
                if (!m_mapRequestToInfo.TryGetValue(url, out requestInfo))
                {
                    requestInfo = new CategoryRequestInfo();
                    requestInfo.nCategoryID = nCategoryID;
                    requestInfo.nState = 0;
                    requestInfo.strVersion = strVersion;
                    requestInfo.Callback = new List<IRequestCategoryCallback>();
                    m_mapRequestToInfo[url] = requestInfo;
                }
                if (requestInfo.nState == 3)
                {
                    requestInfo.nState = 0;
                }
                if (requestInfo.nState == 2)
                {
                    Callback.OnRequestCompleted(strVersion, nCategoryID, requestInfo.items);
                    return true;
                }
                else
                {
                    lock (requestInfo.m_objLock)
                    {
                        requestInfo.Callback.Add(Callback);
                    }
                    if (requestInfo.nState == 0)
                    {
                        LoadData();
                    }
                }
            }
            return true;
        }
    }


}
