/*
 * Carries the results of icon downloads back to the shared icon store. DownloadInfo pairs a URL
 * and target file with the callback to be told the outcome. The two callback classes remember
 * which app (by string guid) or which category (by numeric id) a file belongs to. On success they
 * hand that key and the file name to the IconStore singleton's matching Fire_ method. On failure
 * they call one shared error method that carries no key. The two event-argument classes carry the
 * same two kinds of key.
 */
using System;


namespace AppMarket
{
    internal class ListBox<T>
    {
        public ListBox()
        {
        }
    }


   public class IconDownloadCompleteEventArgs : EventArgs
    {
        public IconDownloadCompleteEventArgs(string strGuid)
        {
            this.strGuid = strGuid;
        }

        public string strGuid
        {
            get;
            private set;
        }
    }


    /// <summary>
    /// Same role as IconDownloadCompleteEventArgs, but keyed by a numeric category id instead of a
    /// string guid.
    /// </summary>
    public class IconDownloadCategoryCompleteEventArgs : EventArgs
    {
        public IconDownloadCategoryCompleteEventArgs(ulong uid)
        {
            this.uid = uid;
        }

        public ulong uid
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Tracks one category icon download; uID is the only value taken from construction that is
    /// passed on.
    /// </summary>
    public class DownCategoryIconCallback : IDownloadFileCallback
    {
        public DownCategoryIconCallback(ulong uid, string strFileName)
        {
            this.uID = uid;
            this.strFileName = strFileName;
        }

        public ulong uID
        {
            get;
            private set;
        }

        public string strFileName
        {
            get;
            private set;
        }

        /// <summary>
        /// Forwards the file name reported by the downloader, not the strFileName stored at
        /// construction.
        /// </summary>
        public void OnDownloadComplete(string strURL, string strFileName)
        {
            IconStore.GetInstance().Fire_OnCategoryIconDownloadCompleted(uID, strFileName);

        }

        /// <summary>
        /// The error call takes no id, so listeners cannot tell which category icon failed.
        /// </summary>
        public void OnDownloadFailed(string strURL, string strFileName)
        {
            IconStore.GetInstance().Fire_OnDownloadError();
        }
    }


    public class DownIconCallback : IDownloadFileCallback
    {
        public DownIconCallback(string strGuid, string strFileName)
        {
            this.strGuid = strGuid;
            this.strFileName = strFileName;
        }
        public string strGuid
        {
            get;
            private set;
        }

        public string strFileName
        {
            get;
            private set;
        }

        /// <summary>
        /// Reports success for the app identified by strGuid, using the downloader's file name
        /// argument.
        /// </summary>
        public void OnDownloadComplete(string strURL, string strFileName)
        {
             IconStore.GetInstance().Fire_OnSIconDownloadCompleted(strGuid, strFileName);       
            
        }

        /// <summary>
        /// Shares the same keyless error path as category downloads.
        /// </summary>
        public void OnDownloadFailed(string strURL, string strFileName)
        {
           IconStore.GetInstance().Fire_OnDownloadError();        
        }

    }

    public class DownloadInfo
    {
        public DownloadInfo()
        { }

        public string strURL;
        public string strFileName;
        /// <summary>
        /// Receives OnDownloadComplete or OnDownloadFailed for strURL.
        /// </summary>
        public IDownloadFileCallback objCallback;
    }

    public class RequestInfo
    {
        public RequestInfo()
        { }

        public string m_strGuid;
        public string m_strFileName;
    }
}
