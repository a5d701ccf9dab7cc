/*
 * Fetches one page of resource listings from the market server and keeps a disk cache of the first
 * page in isolated storage. StartRequest derives a cache file name from the filter fields and
 * starts a thread. That thread delivers the cached first page to Callback at once if one exists,
 * then issues the network request carrying the cached update value. OnRequestCompleted drops
 * entries whose id is already in setExistsID, forwards the result unless the cache already
 * answered, and rewrites the cache file for first pages. The filter fields must be set before
 * StartRequest, because both the cache name and the query are built from them.
 */
using System;
using System.Threading;
using System.IO.IsolatedStorage;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;


namespace AppMarket
{
    /// <summary>
    /// One instance serves one request; the caller fills the public fields before calling
    /// StartRequest.
    /// </summary>
    public class ResourceRequestInfo : IRequestCallback
    {
        public string strVersion;
        public int nOptType;
        public int nType;
        public int nFree;
        public int nIndex;
        public int nCount;
        public string strSearch;
        public string strSystem;
        public int nChinese;
        public int nOriginal;
        public int nApp;
        public int nGame;

        public IRequestResourceCallback Callback;
        public ulong uRequestID;
        public bool bCache;

        /// <summary>
        /// Set once the cached page has been delivered. After that, network results and errors are
        /// no longer forwarded to Callback, although a network result still refreshes the cache.
        /// </summary>
        private bool bFired = false;
        private string m_strQuery;
        private string m_strCacheFile;

        /// <summary>
        /// Ids the caller already has; only key presence matters and the bool values are ignored.
        /// </summary>
        public Dictionary<ulong, bool> setExistsID;

        private ResourceResponse m_response = null;

        /// <summary>
        /// Static, so cache writes from every instance are serialized, including different requests
        /// that use the same file name.
        /// </summary>
        private static object s_objLock = new object();
        
		public void OnRequestError(string strURL,Exception e)
		{
			// A failure is reported only if no cached page was already delivered.
			if (bFired == false) {
				Callback.OnRequestError( uRequestID );
			}
		}
		
		public void OnRequestCompleted(string strURL,object obj)
		{
            ResourceResponse response = (ResourceResponse)obj;
            if (bFired == false) {
                if (response != null && response.errcode == 0 ) {
                    //去重
                    List<ResourceInfo> list = new List<ResourceInfo>();
                    // Example: with incoming ids 5, 7 and 9 and id 7 already known, the list
                    // becomes 5 and 9.
                    for (int i = 0; i < response.resourceinfo.GetLength(0); ++i) {
                        bool bExist;
                        if (setExistsID.TryGetValue(response.resourceinfo[i].id,out bExist) == false) {
                            list.Add(response.resourceinfo[i]);
                        }
                    }
                    // If every entry was a duplicate, the first one is kept so a non-empty
                    // response never reaches the callback empty. For example, ids 5 and 7 that are
                    // both known yield just 5.
                    if (list.Count == 0 && response.resourceinfo.GetLength(0) != 0) {
                        list.Add(response.resourceinfo[0]);
                    }
                    response.resourceinfo = list.ToArray();
                }
                Callback.OnRequestCompleted( uRequestID,response );
            }

            // Caching runs even when bFired suppressed the callback; a null or empty result leaves
            // the existing file as it was.
            if (bCache && response != null && response.resourceinfo != null && response.resourceinfo.Length != 0) {
                IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
                try {
                    lock (s_objLock) {
                        // Only the first page is stored, and it replaces any earlier file, so the
                        // cache holds a single record.
                        if (response.index == 0) {
                            if (iso.FileExists(m_strCacheFile)) {
                                iso.DeleteFile(m_strCacheFile);
                            }
                            using IsolatedStorageFileStream file = iso.CreateFile(m_strCacheFile);
                            file.Seek(0, SeekOrigin.End);

                            // The response is serialized into memory only to measure its length.
                            // It is then serialized again into the file after a 4-byte length
                            // prefix in the platform's byte order, and GetResponseFromFile reads
                            // back this length-prefixed layout.
                            var memoryStream = new MemoryStream();
                            Helper.ObjectToJsonStream(response, memoryStream);

                            int nLength = (int)memoryStream.Length;
                            byte[] head = BitConverter.GetBytes(nLength);

                            file.Write(head, 0, 4);
                  
                            Helper.ObjectToJsonStream(response, file);

                            file.Close();
                        }
                    }
                }  catch (Exception e) {
                }
            }
		}

        /// <summary>
        /// Reads length-prefixed JSON records until the end of the file, keeping the last record
        /// seen for each index. It returns the index-0 record only when this request is for index 0
        /// and that record has entries, and returns null otherwise. A read error stops reading but
        /// keeps the records already parsed.
        /// </summary>
        private ResourceResponse GetResponseFromFile(string strFileName) {

            ResourceResponse response = null;
            Dictionary<int, ResourceResponse> setResponse = new Dictionary<int, ResourceResponse>();

            IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream file = null;
            try
            {
                file = iso.OpenFile( strFileName, FileMode.Open );
                while (file.Position < file.Length) {
                    byte[] head = new byte[4];
                    int nOffset = 0;
                    // Fills the 4-byte length, stopping when the buffer is full or the stream
                    // ends.
                    while (true) {
                        int nSize = file.Read(head, nOffset, 4 - nOffset);
                        if (nSize == 0) {
                            break;
                        }
                        nOffset += nSize;
                    }
                    int nLength = BitConverter.ToInt32(head,0);
                    ResourceResponse result = Helper.FromJsonTo<ResourceResponse>(file, nLength);
                    setResponse[result.index] = result;
                }
            }
            catch (Exception e) { }
            if (file != null) {
                file.Close();
            }

            List<ResourceInfo> list = new List<ResourceInfo>();
            ResourceResponse zero;
            if (setResponse.TryGetValue(0, out zero) && zero.resourceinfo.Length != 0) {
                if ( nIndex == 0 ) {
                    response = zero;
                }
                for (int iEx = 0; iEx < zero.resourceinfo.Length; ++iEx) {
                    list.Add(zero.resourceinfo[iEx]);
                }
            }

            // Copies the entries into a fresh array on the same response object.
            if (list.Count != 0) {
                response.index = 0;
                response.resourceinfo = new ResourceInfo[list.Count];
                for (int i = 0; i < list.Count; ++i) {
                    response.resourceinfo[i] = list[i];
                }
            }
            return response;
        }

        /// <summary>
        /// Each filter field becomes one query parameter. The update parameter carries the cached
        /// response's update value, or stays empty when there is no cache.
        /// </summary>
        private void RequestResource(ResourceResponse response)
        {
            m_strQuery =  "?version=" + strVersion;
            m_strQuery += "&optype=" + Convert.ToString(nOptType);
            m_strQuery += "&type=" + Convert.ToString(nType);
            m_strQuery += "&free=" + Convert.ToString(nFree);
            m_strQuery += "&index=" + Convert.ToString(nIndex);
            m_strQuery += "&count=" + Convert.ToString(nCount);
            m_strQuery += "&search=" + strSearch;
            m_strQuery += "&system=" + strSystem;
            m_strQuery += "&chinese=" + Convert.ToString(nChinese);
            m_strQuery += "&original=" + Convert.ToString(nOriginal);
            m_strQuery += "&app=" + Convert.ToString(nApp);
            m_strQuery += "&game=" + Convert.ToString(nGame);

            string strRequestUrl 
                = "http://market.example/myapp/api_getresource_30.php" + m_strQuery + "&update=";
            if (response != null) {
                strRequestUrl += response.update;
            }
            
            // The reply comes back through OnRequestCompleted or OnRequestError on this instance.
            Helper.CommitRequest<ResourceResponse>(strRequestUrl, this); 
        }

        private void LoadDataThread() {
            try {
                ResourceResponse response = null;
                // The cache is consulted only for the first page; later pages go straight to the
                // network.
                if (bCache && nIndex == 0) {
					response = GetResponseFromFile(m_strCacheFile);
					m_response = response;
					if (response != null) {
						bFired = true;
						Callback.OnRequestCompleted(uRequestID,response);
					}
                }

                if (response != null) {
                    RequestResource(response);
                } else {
                    RequestResource(null);
                }
            } catch (Exception e) {
            }
        }

        /// <summary>
        /// The cache name leaves out index and count, so requests that differ only in paging share
        /// one file.
        /// </summary>
        public void StartRequest()
        {            
            m_strCacheFile
                = strVersion + "_" + Convert.ToString(nOptType) + "_"
                + Convert.ToString(nType) + "_" + Convert.ToString(nFree) + "_" 
                + strSearch + "_" + strSystem + "_" + Convert.ToString(nChinese) + "_"
                + Convert.ToString(nOriginal) + "_" + Convert.ToString(nApp) + "_"
                + Convert.ToString(nGame);

            // The work runs off the calling thread, so the cache-hit callback arrives on this new
            // thread.
            Thread thread = new Thread(LoadDataThread);
            thread.Start();
        }
    }
}
