/*
 * Counts keyed strings in memory and sends the counts saved by the previous run to a statistics
 * service. StatClick and Stat update the StatInfo of the single StatReport instance. Uninitialize
 * writes those counts as JSON to stat.dat in isolated storage. Initialize starts a thread that
 * waits five seconds, reads that file, deletes it and sends its counts as a query string with the
 * version and user ID. Counts are therefore sent on the start after they were recorded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO.IsolatedStorage;
using System.Threading;

namespace AppMarket
{
    /// <summary>
    /// Marked with data-contract attributes so Helper can write and read it as JSON; keys are the
    /// strings passed to StatClick or Stat.
    /// </summary>
    [DataContract]
    public class StatInfo
    {
        [DataMember]
        public Dictionary<String, int> m_dictinary = new Dictionary<string, int>();
    }

    [DataContract]
    public class StatInfoReponse
    {

    }

    public class StatReport : IRequestCallback
    {
        /// <summary>
        /// Created once when the class is first used; the private constructor makes Instance the
        /// only way to reach it.
        /// </summary>
        private static StatReport sm_StatReport = new StatReport();

        StatInfo m_StatInfo = new StatInfo();

        private StatReport()
        {


        }

        public static StatReport Instance()
        {
            return sm_StatReport;
        }

        #region IRequestCallback 成员

        public void OnRequestError(string strURL, Exception e)
        {

        }

        public void OnRequestCompleted(string strURL, object obj)
        {

        }

        #endregion

        private void ReportThread()
        {
            // The thread waits five seconds after Initialize before it touches storage.
            Thread.Sleep(5000);

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // If stat.dat does not exist, opening it throws, and the catch below ends the
                // thread without sending.
                IsolatedStorageFileStream fileStream = userStore.OpenFile("stat.dat", System.IO.FileMode.Open);

                StatInfo statInfo = Helper.FromJsonTo<StatInfo>(fileStream);
                fileStream.Close();

                // The file is deleted before the request is made, so its counts are sent at most
                // once even if the request fails.
                userStore.DeleteFile("stat.dat");

                if (statInfo.m_dictinary.Count == 0)
                {
                    return;
                }
                string strURL = "http://stats.example/myapp/clickapi.php?";
                


                Dictionary<String, int>.Enumerator enumerator = statInfo.m_dictinary.GetEnumerator();

                // Example: counts a=3 and b=1 append a=3&b=1 to the base address, followed by
                // &ver= and &uid= values.
                bool bFirst = true;

                while (enumerator.MoveNext())
                {
                    if (!bFirst)
                    {
                        strURL += "&";
                    }
                    else
                    {
                        bFirst = false;
                    }

                    String strKey = enumerator.Current.Key;
                    int value = enumerator.Current.Value;
                    string strSubURL = string.Format("{0}={1}", strKey, Convert.ToString(value));
                    strURL += strSubURL;
                }
                strURL += "&ver=" + Config.Instance().GetVersion();
                strURL += "&uid=" + Config.Instance().GetUserID();

                Helper.CommitRequest<StatInfoReponse>(strURL, this);
            }
            catch (Exception)
            {
                     
            }
        }

        public void Initialize()
        {

            Thread reportThread = new Thread(new ThreadStart(ReportThread));
            reportThread.Start();
 
        }

        public void Uninitialize()
        {
            try
            {
                IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
                if (userStore.FileExists("stat.dat"))
                {
                    // The old file is deleted first, so the check below finds no file and the
                    // current counts replace any unsent ones. Nothing is written when no counts
                    // were recorded.
                    userStore.DeleteFile("stat.dat");
                }
                if (!userStore.FileExists("stat.dat"))
                {
                    if (m_StatInfo.m_dictinary.Count != 0)
                    {
                        IsolatedStorageFileStream fileStream = userStore.OpenFile("stat.dat", System.IO.FileMode.Create);
                        Helper.ObjectToJsonStream(m_StatInfo, fileStream);
                        fileStream.Close();
                    }
                }
            }
            catch (Exception)
            {
                    
            }


        }

        public void StatClick(String strKey)
        {
            // Increments the count for strKey, starting at 1 for a new key.
            if (m_StatInfo.m_dictinary.ContainsKey(strKey))
            {
                m_StatInfo.m_dictinary[strKey] = m_StatInfo.m_dictinary[strKey] + 1;
            }
            else
            {
                m_StatInfo.m_dictinary[strKey] = 1;
            }
        }

        public void Stat(String strKey, int nValue)
        {
            // Overwrites any count for strKey, so a later StatClick continues from nValue.
            m_StatInfo.m_dictinary[strKey] = nValue;
        }

    }

}
