/*
 * Fetches the resource list of a subject by id, keeps it in memory and hands it to a callback. A
 * cached non-empty list is given back at once on the caller's thread. Otherwise a request is sent,
 * and its URL is mapped to the subject id and the callback, so that OnRequestCompleted and
 * OnRequestError know whom to answer. When a request fails, a copy kept in isolated storage is
 * read instead, if that copy can be parsed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Automation;
using System.Windows.Interop;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

using System.IO.IsolatedStorage;
using System.IO;

namespace AppMarket
{
    public class SubjectResourceHelper : IRequestCallback
    {
        /// <summary>
        /// One shared instance, created with the class; the constructor has no access modifier, so
        /// it is private.
        /// </summary>
        public static SubjectResourceHelper Instance
        {
            get
            {
                return sm_Instance;
            }
        }

        /// <summary>
        /// Maps a subject id to its last received list; a null or empty entry counts as missing and
        /// is fetched again.
        /// </summary>
        private Dictionary<int, ResourceInfo[]> m_mapIdToList = new Dictionary<int, ResourceInfo[]>();
        private Dictionary<String, RequestInfo> m_mapUrlToInfo = new Dictionary<string, RequestInfo>();
        private object m_objLock = new object();
        /// <summary>
        /// Appended to every request URL and raised each time, so two requests for the same subject
        /// get different URLs and separate map entries.
        /// </summary>
        private int m_nNum;

        private static SubjectResourceHelper sm_Instance = new SubjectResourceHelper();

        SubjectResourceHelper()
        {
        }

        class RequestInfo
        {
            public int nSubId;
            public IRequestSubjectResource iRequest;
        }

        public void RequestResource(int nSubId, IRequestSubjectResource iRequest)
        {
            ResourceInfo[] arrayResList = null;
            lock(m_objLock)
            {
                m_mapIdToList.TryGetValue(nSubId, out arrayResList);
            }

            if(arrayResList == null || arrayResList.Length == 0)
            {
                String strURL = "http://resource.example/myapp/request_subject_resource.php?subid="+nSubId.ToString()+"&num="+m_nNum.ToString();
                m_nNum++;

                lock(m_objLock)
                {
                    RequestInfo info = new RequestInfo();
                    info.iRequest = iRequest;
                    info.nSubId = nSubId;
                    m_mapUrlToInfo[strURL] = info;
                }
                Helper.CommitRequest<ResourceInfo[]>(strURL, this);
                return;
            }

            // On a cache hit, the callback runs synchronously, before RequestResource returns.
            iRequest.OnCompleted(nSubId, arrayResList);
        }

        public void OnRequestError(string strURL, Exception e)
        {
            RequestInfo info = null;
            lock(m_objLock)
            {
                // The entry is removed in every case, so each URL is answered at most once.
                m_mapUrlToInfo.TryGetValue(strURL, out info);
                m_mapUrlToInfo.Remove(strURL);
            }

            if(info != null)
            {
                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                try
                {
                    // Example: subject 7 is read from "subject_7.tmp". A missing or unreadable
                    // file ends in the catch and reports OnError.
                    IsolatedStorageFileStream stream = isolatedStorage.OpenFile("subject_" + info.nSubId.ToString()+".tmp", FileMode.Open);
                    ResourceInfo[] arrayInfo = Helper.FromJsonTo<ResourceInfo[]>(stream);
                    stream.Close();
                    if(arrayInfo != null)
                    {
                        lock (m_objLock)
                        {
                            // A list read from the file is cached like a downloaded one, so later
                            // requests for this subject skip the network.
                            m_mapIdToList[info.nSubId] = arrayInfo;
                        }

                        info.iRequest.OnCompleted(info.nSubId, arrayInfo);
                    }
                    else
                    {
                        info.iRequest.OnError(info.nSubId, null);
                    }

                }
                catch (Exception)
                {
                    info.iRequest.OnError(info.nSubId, null);
                }
            }
            // A URL not in the map has no caller to tell.
        }

        public void OnRequestCompleted(String strURL, object obj)
        {
            ResourceInfo[] arrayInfo = (ResourceInfo[])obj;

            RequestInfo info = null;

            lock (m_objLock)
            {
                m_mapUrlToInfo.TryGetValue(strURL, out info);
                m_mapUrlToInfo.Remove(strURL);
                // A URL not in the map has no caller to tell.
                if (info == null)
                {
                    return;
                }
                // The received list is stored even when it is null or empty; RequestResource then
                // treats it as missing and asks again.
                m_mapIdToList[info.nSubId] = arrayInfo;
            }

            info.iRequest.OnCompleted(info.nSubId, arrayInfo);
        }
    }
}
