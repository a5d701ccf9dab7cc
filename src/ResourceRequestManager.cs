/*
 * Creates and starts a ResourceRequestInfo for each listing request and returns a numeric id that
 * the callback receives with the result, so a caller can match replies to requests. The single
 * instance keeps a running counter, and the first request gets id 1. One overload takes the
 * filters bundled in a RequestParam plus a set of ids to exclude. The other takes each filter
 * separately and excludes nothing.
 */
using System.Collections.Generic;

namespace AppMarket
{
    public class ResourceRequestManager
    {
        /// <summary>
        /// Created eagerly with the class, so GetInstance needs no null check.
        /// </summary>
        private static ResourceRequestManager s_manager =new ResourceRequestManager();
        /// <summary>
        /// Incremented before each request and shared by both overloads, so ids do not repeat
        /// across them.
        /// </summary>
        private ulong m_uRequestID = 0;
        public static ResourceRequestManager GetInstance()
        {
            return s_manager;
        }

        private ResourceRequestManager()
        {
        }

        public ulong RequestResource(bool bCache, string strVersion, int nOptType, int nIndex, int nCount, RequestParam param,
            Dictionary<ulong, bool> setExistsID, IRequestResourceCallback Callback)
        {
            ++m_uRequestID;
            ResourceRequestInfo requestInfo = new ResourceRequestInfo();
            requestInfo.strVersion = strVersion;
            requestInfo.nOptType = nOptType;
            requestInfo.nType = param.nType;
            requestInfo.nFree = param.nFree;
            requestInfo.nIndex = nIndex;
            requestInfo.nCount = nCount;
            requestInfo.strSearch = param.strSearch;
            requestInfo.strSystem = param.strSystem;
            requestInfo.nChinese = param.nChinese;
            requestInfo.nOriginal = param.nOriginal;
            requestInfo.nApp = param.nApp;
            requestInfo.nGame = param.nGame;
            requestInfo.Callback = Callback;
            requestInfo.uRequestID = m_uRequestID;
            requestInfo.bCache = bCache;
            // The caller's set is copied entry by entry, so later changes to it do not affect a
            // request already running on its own thread.
            requestInfo.setExistsID = new Dictionary<ulong, bool>();
            var enumerator = setExistsID.GetEnumerator();
            while (enumerator.MoveNext()) {
                requestInfo.setExistsID[enumerator.Current.Key] = enumerator.Current.Value;
            }
            requestInfo.StartRequest();

            // The returned id equals requestInfo.uRequestID, which is the id passed to the
            // callback.
            return m_uRequestID;
        }
        
		public ulong RequestResource(bool bCache, string strVersion, int nOptType, 
			int nType, int nFree, int nIndex, int nCount, string strSearch
            , string strSystem,int nChinese,int nOriginal,
            int nApp, int nGame, IRequestResourceCallback Callback)
		{
            ++m_uRequestID;
            ResourceRequestInfo requestInfo = new ResourceRequestInfo();
            requestInfo.strVersion = strVersion;
            requestInfo.nOptType = nOptType;
            requestInfo.nType = nType;
            requestInfo.nFree = nFree;
            requestInfo.nIndex = nIndex;
            requestInfo.nCount = nCount;
            requestInfo.strSearch = strSearch;
            requestInfo.strSystem = strSystem;
            requestInfo.nChinese = nChinese;
            requestInfo.nOriginal = nOriginal;
            requestInfo.nApp = nApp;
            requestInfo.nGame = nGame;
            requestInfo.Callback = Callback;
            requestInfo.uRequestID = m_uRequestID;
            requestInfo.bCache = bCache;
            // With an empty set, the duplicate filter keeps every entry.
            requestInfo.setExistsID = new Dictionary<ulong, bool>();
			requestInfo.StartRequest();

            return m_uRequestID;
		}

    }
}
