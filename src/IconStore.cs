/*
 * Supplies bitmaps for small app icons keyed by GUID and for category icons keyed by ID, returning
 * a default image at once and loading the real one in the background. GetSmallIcon queues a
 * request that LoadImageThread either serves from the "image" folder in isolated storage or turns
 * into a download entry. GetCategoryIcon tries its "category_image" file directly and queues a
 * download otherwise. A timer starts queued downloads while free slots remain, and the Fire_On...
 * methods hand slots back, decode files on the dispatcher thread and raise the completion events.
 * SetDispatcher must be called before any image is decoded, since all decoding goes through
 * m_Dispatcher.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AppMarket.Helpers;


namespace AppMarket
{    
    // note : A Bitmap's pixel data should be loaded in the thread where the bitmap was created.
    //        A LocalFileStream should not be shared across threads.

    public class IconStore
    {

        public delegate void SIconDownloadCompleteEventHandler(object sender, IconDownloadCompleteEventArgs e);
        public delegate void CategoryIconDownloadCompletedEventHandler(object sender, IconDownloadCategoryCompleteEventArgs e);

        public event SIconDownloadCompleteEventHandler OnSIconDownloadCompleted;
        public event CategoryIconDownloadCompletedEventHandler OnCategoryIconDownloadCompleted;

        System.Threading.Timer m_timer;
        Dispatcher m_Dispatcher = null;
        /// <summary>
        /// Free download slots, five at the start. timerCall takes one slot per entry it dequeues,
        /// and each Fire_On... method gives one back.
        /// </summary>
        int m_nDownMax = 5;

        /// <summary>
        /// Downloads waiting for a free slot; the loader thread, GetCategoryIcon and the timer all
        /// reach this list under m_objLock.
        /// </summary>
        List<DownloadInfo> m_listDownload = new List<DownloadInfo>();
        object m_objLock = new object();
        
        /* small icon */

        Dictionary<string, BitmapImage> m_IDToImage = new Dictionary<string, BitmapImage>();
        object m_objIDToImage = new object();
        public static Dictionary<string, BitmapImage> m_shoufaTmpImage = new Dictionary<string, BitmapImage>();
        BitmapImage m_defaultBmp = new BitmapImage(new Uri("/Images/default.png", UriKind.Relative));
        /// <summary>
        /// GUIDs already queued. Nothing in this class removes an entry, so each GUID is queued at
        /// most once per instance, even if its download fails.
        /// </summary>
        Dictionary<string, Boolean> m_IDToDown = new Dictionary<string, Boolean>();

        /* Category icon */

        Dictionary<UInt64, BitmapImage> m_CategoryIDToImage = new Dictionary<UInt64, BitmapImage>();
        BitmapImage m_defaultCategoryBmp = new BitmapImage(new Uri("/Images/default.png", UriKind.Relative));
        /// <summary>
        /// Same role as m_IDToDown, for category IDs.
        /// </summary>
        Dictionary<UInt64, Boolean> m_CategoryIDToDown = new Dictionary<UInt64, Boolean>();


        /// <summary>
        /// First-in, first-out queue of small-icon requests passed from GetSmallIcon to
        /// LoadImageThread, guarded by m_objRequestList.
        /// </summary>
        List<RequestInfo> m_requestInfo = new List<RequestInfo>();
        object m_objRequestList = new object();

        public IconStore()
        {
            IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();
            iSoFile.CreateDirectory("image");
            iSoFile.CreateDirectory("category_image");

            // First tick after 5 seconds, then every 2 seconds, on a thread-pool thread.
            m_timer = new System.Threading.Timer(new TimerCallback(timerCall), null, 5000, 2000);

            // LoadImageThread marks itself as a background thread, so it does not keep the process
            // alive.
            System.Threading.Thread t = new Thread(new ThreadStart(LoadImageThread));
            t.Start();
        }

        private void timerCall(object obj)
        {
            try
            {

                List<DownloadInfo> listDownload = new List<DownloadInfo>();
                lock (m_objLock)
                {
                    // Takes from the front while slots remain. With 7 queued and 5 free slots, 5
                    // move to the local list, 2 stay queued and the slot count drops to 0.
                    while (m_nDownMax != 0 && m_listDownload.Count != 0)
                    {
                        m_nDownMax--;
                        listDownload.Add(m_listDownload[0]);
                        m_listDownload.RemoveAt(0);
                    }
                }

                IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();

                for (int i = 0; i < listDownload.Count; i++)
                {
                    // If the file is already on disk, no download starts and the slot taken for it
                    // is given back.
                    if (!iSoFile.FileExists(listDownload[i].strFileName))
                    {
                        Helper.DownloadFile(listDownload[i].strURL, listDownload[i].strFileName, listDownload[i].objCallback);
                    }
                    else
                    {
                        Fire_OnDownloadError();
                    }
                }

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Created during type initialization, so the first use of IconStore also creates the
        /// folders and starts the timer and the loader thread.
        /// </summary>
        private static IconStore s_iconStore = new IconStore();

        public static IconStore GetInstance()
        {
            return s_iconStore;
        }

        public void SetDispatcher(Dispatcher dispatcher)
        {
            m_Dispatcher = dispatcher;
        }

        public void Fire_OnDownloadError()
        {
            lock (m_objLock)
            {
                m_nDownMax++;
            }
        }

        public void Fire_OnSIconDownloadCompleted(string strGuid, string strFileName)
        {
            lock (m_objLock)
            {
                m_nDownMax++;
            }
            try
            {
                // The file is copied into memory on this thread, and only the MemoryStream crosses
                // to the dispatcher, so the file stream stays on one thread as the note above
                // requires. If the file is missing, PreReadFile returns null, decoding fails and
                // stream.Close throws into the inner catch, so no event is raised.
                Stream stream = PreReadFile(strFileName);
                m_Dispatcher.BeginInvoke(delegate()
                {
                    try
                    {
                        BitmapImage image;
                        if (LoadImageFromStream(stream, out image))
                        {
                            lock (m_objIDToImage)
                            {
                                m_IDToImage[strGuid] = image;
                            }
                        }
                        stream.Close();
                        OnSIconDownloadCompleted(this, new IconDownloadCompleteEventArgs(strGuid));
                    }
                    catch (Exception e)
                    {
                    }
                });
            }
            catch (Exception e)
            {
            }
        }

        public void Fire_OnCategoryIconDownloadCompleted(UInt64 uID, string strFileName)
        {
            lock (m_objLock)
            {
                m_nDownMax++;
            }
            // Unlike small icons, the file is opened and decoded directly on the dispatcher
            // thread. A file that fails to decode is deleted by LoadImageFromFile, while
            // m_CategoryIDToDown keeps the ID marked, so it is not queued again.
            m_Dispatcher.BeginInvoke(delegate()
            {
                BitmapImage image;
                if (LoadImageFromFile(strFileName, out image))
                {
                    m_CategoryIDToImage[uID] = image;
                }
                if (OnCategoryIconDownloadCompleted != null)
                {
                    OnCategoryIconDownloadCompleted(this, new IconDownloadCategoryCompleteEventArgs(uID));
                }
            });
        }

        /// <summary>
        /// Serves one request about every 300 ms while work is queued, and polls every 2 seconds
        /// when idle. An exception drops the request it was serving, and the loop goes on.
        /// </summary>
        private void LoadImageThread()
        {
            Thread.CurrentThread.IsBackground = true;
            while (true)
            try
            {

                {
                    RequestInfo info = null;
                    lock (m_objRequestList)
                    {

                        if (m_requestInfo.Count > 0)
                        {
                            info = m_requestInfo[0];
                            m_requestInfo.RemoveAt(0);
                        }
                    }
                    if (info != null)
                    {
                        // Cached icons live under "image/" with the name the caller passed, and
                        // the same path is the download target.
                        string strFileName = "image/" + info.m_strFileName;
                        IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();

                        // Remote address for the icon.
                        string strURL = "http://catalog-img.example/myapp/softimg/" + info.m_strFileName;

                        if (iSoFile.FileExists(strFileName))
                        {
                            // Read on this thread and decoded on the dispatcher, the same way as
                            // in Fire_OnSIconDownloadCompleted.
                            Stream stream = PreReadFile(strFileName);
                            m_Dispatcher.BeginInvoke(delegate()
                            {
                                BitmapImage image;
                                try
                                {
                                    if (LoadImageFromStream(stream, out image))
                                    {
                                        lock (m_objIDToImage)
                                        {
                                            m_IDToImage[info.m_strGuid] = image;
                                        }
                                    }
                                    stream.Close();
                                    OnSIconDownloadCompleted(this, new IconDownloadCompleteEventArgs(info.m_strGuid));
                                }
                                catch (Exception e)
                                {
                                }
                            });
                        }
                        else
                        {
                            lock (m_objLock)
                            {
                                // The timer starts this entry once a slot is free;
                                // DownIconCallback carries the GUID and path for the completion
                                // report.
                                DownloadInfo downloadInfo = new DownloadInfo();
                                downloadInfo.strFileName = strFileName;
                                downloadInfo.strURL = strURL;
                                downloadInfo.objCallback = new DownIconCallback(info.m_strGuid, strFileName);

                                m_listDownload.Add(downloadInfo);
                            }
                        }

                        Thread.Sleep(300);
                    }
                    else
                    {
                        Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the decoded image once it is present. Otherwise it returns the shared default
        /// and queues a load, but only on the first call for that GUID. For example, the first call
        /// for GUID "a" queues a request and gets the default; after OnSIconDownloadCompleted fires
        /// for "a", the next call returns the real bitmap.
        /// </summary>
        public BitmapImage GetSmallIcon(string strGuid, string strFileName)
        {
            lock (m_objIDToImage)
            {
                BitmapImage bitmapImage;
                if (m_IDToImage.TryGetValue(strGuid, out bitmapImage))
                {
                    return bitmapImage;
                }
            }

            Boolean bQueued;
            if (!m_IDToDown.TryGetValue(strGuid, out bQueued))
            {
                m_IDToDown[strGuid] = true;

                RequestInfo info = new RequestInfo();
                info.m_strFileName = strFileName;
                info.m_strGuid = strGuid;
                lock (m_objRequestList)
                {
                    m_requestInfo.Add(info);
                }
            }
            return m_defaultBmp;
        }

        /// <summary>
        /// Tries the map first. On the first call for an ID, it then decodes the file on disk
        /// synchronously on the calling thread, and queues a download only if that fails. Calls
        /// made before the download completes get the default image.
        /// </summary>
        public BitmapImage GetCategoryIcon(UInt64 uID, String strIcon)
        {
            BitmapImage bitmapImage;
            if (m_CategoryIDToImage.TryGetValue(uID, out bitmapImage))
            {
                return bitmapImage;
            }
            Boolean bQueued;
            string strFilePath = "category_image/" + strIcon;
            if (!m_CategoryIDToDown.TryGetValue(uID, out bQueued))
            {
                // LoadImageFromFile deletes a file that decodes to zero size, so the download
                // below writes a fresh copy.
                if (LoadImageFromFile(strFilePath, out bitmapImage))
                {
                    m_CategoryIDToImage[uID] = bitmapImage;
                    return bitmapImage;
                }
                m_CategoryIDToDown[uID] = true;
                IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();

                string strURL = "http://catalog.example/myapp/cateimg/" + strIcon;
                lock (m_objLock)
                {
                    DownloadInfo downloadInfo = new DownloadInfo();
                    downloadInfo.strFileName = strFilePath;
                    downloadInfo.strURL = strURL;
                    downloadInfo.objCallback = new DownCategoryIconCallback(uID, strFilePath);

                    m_listDownload.Add(downloadInfo);
                }
            }

            return m_defaultCategoryBmp;
        }

        /// <summary>
        /// Copies the whole file into a MemoryStream; the loop is needed because Read may return
        /// fewer bytes than asked. Returns null when the file does not exist.
        /// </summary>
        private Stream PreReadFile(string strFileName)
        {
            MemoryStream memoryStream = null;
            IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (iSoFile.FileExists(strFileName))
            {
                FileStream fileStream = iSoFile.OpenFile(strFileName, FileMode.Open);
                byte[] buf = new byte[fileStream.Length];
                int nReadSize = 0;
                while (nReadSize < fileStream.Length)
                {
                    int nSize = fileStream.Read(buf, nReadSize, (int)fileStream.Length - nReadSize);
                    nReadSize += nSize;
                }
                fileStream.Close();

                memoryStream = new MemoryStream(buf);
            }
            return memoryStream;
        }

        /// <summary>
        /// A decoded image with zero width or height counts as a failure, as does any exception; on
        /// failure, image is null.
        /// </summary>
        private Boolean LoadImageFromStream(Stream stream, out BitmapImage image)
        {
            Boolean bRet = false;
            image = null;

            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.SetSource(stream);
                if (bitmapImage.PixelHeight != 0 && bitmapImage.PixelWidth != 0)
                {
                    image = bitmapImage;
                    bRet = true;
                }
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the decoded image on success. A zero-size result or a decode exception deletes
        /// the file, so the next attempt downloads it again. Returns false without touching
        /// anything when the file does not exist.
        /// </summary>
        private Boolean LoadImageFromFile(string strFilePath, out BitmapImage image)
        {
            Boolean bRet = false;
            image = null;

            IsolatedStorageFile iSoFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (iSoFile.FileExists(strFilePath))
            {
                try
                {
                    using FileStream fileStream = iSoFile.OpenFile(strFilePath, FileMode.Open);
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.SetSource(fileStream);
                    if (bitmapImage.PixelHeight != 0 && bitmapImage.PixelWidth != 0)
                    {
                        image = bitmapImage;
                        bRet = true;
                        fileStream.Close();
                    }
                    else
                    {
                        // Closed before DeleteFile, so the delete does not run against an open
                        // stream.
                        fileStream.Close();
                        iSoFile.DeleteFile(strFilePath);
                    }
                }
                catch (Exception)
                {
                    // A file that cannot be decoded is deleted too, so it is downloaded again.
                    try
                    {
                        // The using declaration is scoped to the try block, so the stream is
                        // already disposed when this delete runs.
                        iSoFile.DeleteFile(strFilePath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return bRet;
        }
    }
}
