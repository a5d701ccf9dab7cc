/*
 * Loads a paged list of resources from a web service and hands it to the UI in batches through
 * events. Loading runs in two steps. PreRequestResourceInfo fetches the next page into a local
 * cache. RequestResourceInfo raises OnUpdateBegin, then gives out up to the asked number of cached
 * items through OnUpdateComplete; when the cache holds no undelivered items, it marks a waiting
 * request, and the page that arrives in OnRequestCompleted is passed on directly. A failed request
 * sets an error flag and raises OnUpdateError, either for the waiting request or for the next one.
 * The shared counters and flags are guarded by one lock object.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Automation;
using System.Windows.Interop;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Info;

namespace AppMarket
{
    /// <summary>
    /// Carries the batch of items delivered by one OnUpdateComplete event.
    /// </summary>
    public class UpdateCompleteEventArgs : EventArgs
    {
        public ResourceInfo[] info
        {
            get;
            private set;
        }

        public UpdateCompleteEventArgs(ResourceInfo[] info)
        {
            this.info = info;
        }
    }

    public class ResourceControl : IRequestCallback
    {
        public delegate void UpdateBeginHandler(Object sender, EventArgs e);
        public delegate void UpdateCompleteHandler(Object sender, UpdateCompleteEventArgs e);
        public delegate void UpdateErrorHandler(Object sender, EventArgs e);

        private UpdateBeginHandler m_updateBeginHandler;
        /// <summary>
        /// The add and remove accessors swap the delegate field with Interlocked.CompareExchange
        /// and retry until no other thread has changed it in between, so concurrent subscriptions
        /// are not lost and no lock is needed.
        /// </summary>
        public event UpdateBeginHandler OnUpdateBegin
        {
            add
            {
                UpdateBeginHandler oldHandler;
                UpdateBeginHandler assumed;
                oldHandler = this.m_updateBeginHandler;
                do
                {
                    assumed = oldHandler;
                    UpdateBeginHandler newHandler = (UpdateBeginHandler)Delegate.Combine(assumed, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<UpdateBeginHandler>(ref this.m_updateBeginHandler, newHandler, assumed);
                } while (oldHandler != assumed);
            }

            remove
            {
                UpdateBeginHandler oldHandler;
                UpdateBeginHandler assumed;
                oldHandler = this.m_updateBeginHandler;
                do
                {
                    assumed = oldHandler;
                    UpdateBeginHandler newHandler = (UpdateBeginHandler)Delegate.Remove(assumed, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<UpdateBeginHandler>(ref this.m_updateBeginHandler, newHandler, assumed);
                } while (oldHandler != assumed);
            }
        }

        private UpdateErrorHandler m_updateErrorHandler;
        public event UpdateErrorHandler OnUpdateError 
        {
            add
            {
                UpdateErrorHandler oldHandler;
                UpdateErrorHandler assumed;
                oldHandler = this.m_updateErrorHandler;
                do
                {
                    assumed = oldHandler;
                    UpdateErrorHandler newHandler = (UpdateErrorHandler)Delegate.Combine(assumed, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<UpdateErrorHandler>(ref this.m_updateErrorHandler, newHandler, assumed);
                } while (oldHandler != assumed);
            }

            remove
            {
                UpdateErrorHandler oldHandler;
                UpdateErrorHandler assumed;
                oldHandler = this.m_updateErrorHandler;
                do
                {
                    assumed = oldHandler;
                    UpdateErrorHandler newHandler = (UpdateErrorHandler)Delegate.Remove(assumed, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<UpdateErrorHandler>(ref this.m_updateErrorHandler, newHandler, assumed);
                } while (oldHandler != assumed);
            }
        }

        private UpdateCompleteHandler m_updateCompleteHandler;
        public event UpdateCompleteHandler OnUpdateComplete
        {
            add
            {
                UpdateCompleteHandler oldHandler;
                UpdateCompleteHandler assumed;
                oldHandler = this.m_updateCompleteHandler;
                do
                {
                    assumed = oldHandler;
                    UpdateCompleteHandler newHandler = (UpdateCompleteHandler)Delegate.Combine(assumed, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<UpdateCompleteHandler>(ref this.m_updateCompleteHandler, newHandler, assumed);
                } while (oldHandler != assumed);
            }

            remove
            {
                UpdateCompleteHandler oldHandler;
                UpdateCompleteHandler assumed;
                oldHandler = this.m_updateCompleteHandler;
                do
                {
                    assumed = oldHandler;
                    UpdateCompleteHandler newHandler = (UpdateCompleteHandler)Delegate.Remove(assumed, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<UpdateCompleteHandler>(ref this.m_updateCompleteHandler, newHandler, assumed);
                } while (oldHandler != assumed);
            }
        }       

        /// <summary>
        /// The constructor is private, so instances come only from this factory; each one starts
        /// with an empty cache and its indexes at 0.
        /// </summary>
        public static ResourceControl CreateResourceControl(int nType, String strSearch, bool bShowAll)
        {
            return new ResourceControl(nType, strSearch, bShowAll);
        }

       
        /// <summary>
        /// Holds every item received from the server, in arrival order; items are never removed.
        /// </summary>
        private List<ResourceInfo> m_arrayResInfo = new List<ResourceInfo>();
        /// <summary>
        /// Total count reported by the server. It starts at int.MaxValue, so IsEnd stays false
        /// until the first page arrives.
        /// </summary>
        private int m_nMaxCount = int.MaxValue;
        private object m_objLock = new object();

        private int m_nType;
        /// <summary>
        /// Offset sent as index in the next server request; it advances by the number of items each
        /// successful page carried.
        /// </summary>
        private int m_nCurIndex;
        private String m_strSearch;
        private bool m_bShowAll;
        /// <summary>
        /// Set when a caller has asked for items and is waiting for the pending page.
        /// </summary>
        private bool m_bRequest;
        /// <summary>
        /// Set while a page request is in flight; only one may be outstanding at a time.
        /// </summary>
        private bool m_bPreRequest;
        private bool m_bRequestError;
        /// <summary>
        /// Number of cached items already delivered to callers.
        /// </summary>
        private int m_nRequestIndex;

        private ResourceControl(int nType, String strSearch, bool bShowAll)
        {
            m_bPreRequest = false;
            m_bRequest = false;

            m_nType = nType;
            m_strSearch = strSearch;
            m_bShowAll = bShowAll;
            m_nRequestIndex = 0;
        }

        public int GetMaxCount()
        {
            int nMax;
            lock(m_objLock)
            {
                nMax = m_nMaxCount;
            }
            return nMax;
        }

        public int GetCount()
        {
            return m_arrayResInfo.Count;
        }

        /// <summary>
        /// An index outside the cache yields null, because the exception from the list is caught
        /// and discarded.
        /// </summary>
        public ResourceInfo GetResourceInfo(int nIndex)
        {
            ResourceInfo info = null;
            try
            {

                info = m_arrayResInfo[nIndex];
            }
            catch(Exception)
            {

            }
            return info;
        }

        public void PreRequestResourceInfo(int nCount)
        {
            String strRequestURL;
            lock (m_objLock)
            {
                // A second prefetch while one is in flight throws, so a caller must wait for
                // completion or error before asking again.
                if (m_bPreRequest)
                {
                    throw new Exception("requestresourceinfo");
                }
                m_bPreRequest = true;
                // Starting a new page clears an earlier error, so RequestResourceInfo waits for
                // this page instead of reporting the old failure.
                m_bRequestError = false;
            }

            lock (m_objLock)
            {
                // free is sent as 0 when all resources are shown and 1 otherwise. A null search is
                // sent as an empty string, and any other search text is escaped for the query.
                strRequestURL = String.Format("{0}?optype=1&version=1&index={1}&count={2}&type={3}&free={4}&search={5}&uid={6}",
                        "http://resource.example/myapp/api_getresource_30.php",
                        Convert.ToString(m_nCurIndex),
                        Convert.ToString(nCount),
                        Convert.ToString(m_nType),
                        Convert.ToString(m_bShowAll ? 0 : 1),
                        Uri.EscapeDataString(m_strSearch ?? ""),
                        Config.Instance().GetUserID());
            }
            // The result arrives later in OnRequestCompleted or OnRequestError; the lock is not
            // held across the request.
            Helper.CommitRequest<ResourceResponse>(strRequestURL, this);
        }

        //ResponeCallBackInterface 回掉
        public void OnRequestError(string strURL, Exception e)
        {
            // A waiting caller is told at once. Otherwise the error flag makes the next
            // RequestResourceInfo report the failure once the cache is used up.
            lock (m_objLock)
            {
                m_bPreRequest = false;
                m_bRequestError = true;
                if (m_bRequest)
                {
                    m_bRequest = false;
                    m_updateErrorHandler(this, null);
                }
            }
        }

        public void OnRequestCompleted(String strURL, Object obj)
        {
            lock (m_objLock)
            {
                m_bPreRequest = false;
            }

            // The result is cast without a check, so only ResourceResponse objects are expected
            // here.
            ResourceResponse response = (ResourceResponse)obj;
            if (response.errcode == 0)
            {
                lock (m_objLock)
                {
                    m_nMaxCount = response.maxcount;
                    // A page with maxcount 0 adds no items to the cache. Example: with an empty
                    // cache, a page of 20 items and maxcount 45 sets m_nCurIndex to 20 and leaves
                    // 20 items cached.
                    if (m_nMaxCount != 0)
                    {
                        m_nCurIndex += response.resourceinfo.GetLength(0);
                        int nLength = response.resourceinfo.GetLength(0);
                        for (int i = 0; i < nLength; i++)
                        {
                            m_arrayResInfo.Add(response.resourceinfo[i]);
                        }
                    }

                    // A caller waits only after every cached item has been delivered, so the new
                    // page is exactly what is undelivered. Advancing m_nRequestIndex by its length
                    // keeps the index in step with the cache.
                    if (m_bRequest)
                    {
                        m_bRequest = false;
                        m_nRequestIndex += response.resourceinfo.GetLength(0);
                        m_updateCompleteHandler(this, new UpdateCompleteEventArgs(response.resourceinfo));
                    }
                }             
            }
            else
            {
                // The lock is re-entrant for the same thread, so OnRequestError can take it again
                // inside this block.
                lock (m_objLock)
                {
                    // Handled as a failed request: the error flag is set, and a waiting caller
                    // hears of it.
                    OnRequestError(strURL, null);
                }
            }
        }

        public void RequestResourceInfo(int nCount)
        {
            // OnUpdateBegin fires before any check, on every call, even when the call then throws.
            m_updateBeginHandler(this, null);
            lock (m_objLock)
            {
                // Example: with 30 items cached, 20 delivered and nCount 15, nUpdateNum is 10,
                // items 20 to 29 are delivered and m_nRequestIndex becomes 30.
                if (m_arrayResInfo.Count > m_nRequestIndex)
                {
                    int nUpdateNum = m_arrayResInfo.Count - m_nRequestIndex;
                    if(nUpdateNum > nCount)
                    {
                        nUpdateNum = nCount;
                    }

                    ResourceInfo[] arrayResInfo = new ResourceInfo[nUpdateNum];
                    for (int i = 0; i < nUpdateNum; ++i)
                    {
                        arrayResInfo[i] = m_arrayResInfo[i + m_nRequestIndex];
                    }
                    m_nRequestIndex += nUpdateNum;

                    // The complete and error handlers run while the lock is held, so subscriber
                    // code runs inside the lock too.
                    m_updateCompleteHandler(this, new UpdateCompleteEventArgs(arrayResInfo));
                   
                    return;
                }

                if (m_bRequestError)
                {
                    m_updateErrorHandler(this, null);
                    return;
                }

                // With nothing cached to give, no error and no page in flight, there is nothing to
                // wait for, so the call throws; PreRequestResourceInfo must come first.
                if (!m_bPreRequest)
                {
                    throw new Exception("prequest");
                }

                // OnRequestCompleted or OnRequestError answers this waiting request.
                m_bRequest = true;
            }
        }

        public bool IsRequestError()
        {
            return m_bRequestError;
        }

        /// <summary>
        /// Clears the error flag without taking the lock and without starting a new request.
        /// </summary>
        public void ResetRequest()
        {
            m_bRequestError = false;
        }

        public bool IsEnd()
        {
            bool bEnd = false;
            lock (m_objLock)
            {
                // Example: maxcount 45 with 45 items delivered gives true. Before any page
                // arrives, the int.MaxValue default keeps the result false.
                if (m_nRequestIndex >= m_nMaxCount)
                {
                    bEnd = true;
                }
            }
            return bEnd;
        }
    }



}
