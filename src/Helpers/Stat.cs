/*
 * Collects usage statistics in memory for one session and uploads the statistics saved by earlier
 * sessions. Callers queue entries through the AddStat overloads on the single instance. A
 * background thread started by Init drains that queue into a tree of nested dictionaries keyed by
 * the dot-separated parts of each key, while a second thread posts each pending file from the
 * "Stat" directory and deletes it. Uninit stops the drain thread, then writes the whole tree in a
 * bracketed text form to a new file in that directory, which a later Init uploads. Init must run
 * before Uninit, and the queue is shared between callers and the drain thread under m_objLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Net;

namespace AppMarket.Helpers
{
    #region 基础类型定义
    //统计参数
    public class Stat
    {
        /// <summary>
        /// Construction time of the instance; Uninit replaces it with its argument and writes it
        /// out as "time".
        /// </summary>
        long startupTicks;
        //统计信息表
        List<StatParam> m_ListStat = new List<StatParam>();
        object m_objLock = new object();
        /// <summary>
        /// Set only by Uninit; the drain loop checks it at the top of each pass and returns.
        /// </summary>
        bool m_bExit = false;
        //待上传文件
        string[] m_strFiles;
        //当前上传文件下标
        int m_nIndex = -1;
        /// <summary>
        /// Private, so the only instance is sm_Stat, created by the static field initializer.
        /// </summary>
        Stat()
        {
            startupTicks = DateTime.Now.Ticks;
        }

        static Stat sm_Stat = new Stat();
        static public Stat Instance
        {
            get
            {
                return sm_Stat;
            }
        }
        //添加统计
        public void AddStat(string strKey)
        {
            // Each overload only appends under the lock, so callers on any thread never wait for
            // parsing; the drain thread folds entries in later, in arrival order.
            lock (m_objLock)
            {
                StatParam param = new StatParam(strKey);
                m_ListStat.Add(param);
            }
        }
        public void AddStat(string strKey, string strValue)
        {
            lock (m_objLock)
            {
                StatParam param = new StatParam(strKey, strValue);
                m_ListStat.Add(param);
            }
        }
        /// <summary>
        /// The int, and the float in the next overload, are boxed into the object value, which
        /// WriteArray later tells apart by type.
        /// </summary>
        public void AddStat(string strKey, int nValue)
        {
            lock (m_objLock)
            {
                StatParam param = new StatParam(strKey, nValue);
                m_ListStat.Add(param);
            }
        }
        public void AddStat(string strKey, float fValue)
        {
            lock (m_objLock)
            {
                StatParam param = new StatParam(strKey, fValue);
                m_ListStat.Add(param);

            }
        }
        //统计参数结构
        class StatParam
        {
            /// <summary>
            /// 1 marks a bare counter hit; 2 marks an entry carrying a value.
            /// </summary>
            internal int m_nType;
            internal object m_objValue;
            internal string m_strKey;
            public StatParam(string strKey)
            {
                m_nType = 1;
                m_strKey = strKey;
            }
            public StatParam(string strKey, Object objValue)
            {
                m_nType = 2;
                m_strKey = strKey;
                m_objValue = objValue;
            }
        }
        //统计线程
        void StatThread()
        {
            //启动IO线程
            string strTargetPath = m_strConfigPath;

            // The file list is taken once, before this session writes its own file in Uninit, so
            // only files left by earlier sessions are uploaded.
            m_strFiles = IsolatedStorageExtention.Instance().GetFilesFromDirectory(strTargetPath);
            // Uploads run on their own thread, so a slow network does not hold up the queue
            // draining below.
            Thread iothread = new Thread(Report);
            iothread.Start();

            // Polls without waiting: each pass takes at most one entry from the front of the queue
            // under the lock and parses it outside the lock.
            while (true)
            {
                if (m_bExit == true)
                    return;
                StatParam param = null;
                lock (m_objLock)
                {
                    if (m_ListStat.Count() != 0)
                    {
                        param = m_ListStat[0];
                        m_ListStat.RemoveAt(0);
                    }
                }
                if (param != null)
                {
                    ParseStat(param);
                }
            }
        }
        void ParseStat(StatParam param)
        {
            // Each key part walks or creates one level of nested dictionary. For example,
            // "app.open" ends at m_DctKeyToValue["app"]["open"], and both levels are created on
            // first use.
            string[] keys = param.m_strKey.Split('.');
            Dictionary<string, Object> DctKeyToValue = m_DctKeyToValue;
            for (int i = 0; i < keys.Count(); i++)
            {
                string key = keys[i];
                Object obj;
                if (DctKeyToValue.TryGetValue(key, out obj) == false)
                {
                    DctKeyToValue[key] = new Dictionary<string, Object>();
                }
                DctKeyToValue = (DctKeyToValue[key] as Dictionary<string, Object>);
            }
            // A counter adds one to "_value", so three AddStat("app.open") calls leave _value at
            // 3. A missing or non-int value restarts at 1.
            if (param.m_nType == 1)
            {
                Object obj;
                if (DctKeyToValue.TryGetValue("_value", out obj) == false)
                {
                    DctKeyToValue["_value"] = 0;
                }
                obj = DctKeyToValue["_value"];
                if (obj is int)
                    DctKeyToValue["_value"] = (int)obj + 1;
                else
                    DctKeyToValue["_value"] = 1;
            }
            else
            {
                // Value entries are stored under the next number, counted from the dictionary's
                // current size. For example, an empty leaf gets key "1" and then "2", while a leaf
                // already holding "_value" starts at "2".
                int nCount = DctKeyToValue.Count();
                nCount++;
                DctKeyToValue[nCount.ToString()] = param.m_objValue;
            }
        }

        //上传信息
        void Report()
        {
            try
            {
                // m_nIndex starts at -1, so the first call reads file 0; each recursive call moves
                // to the next file until the list runs out.
                m_nIndex++;
                if (m_nIndex >= m_strFiles.Count())
                    return;
                string strPath = m_strFiles[m_nIndex];
                // The whole file is read into memory before the request starts, so the callback
                // can still write the bytes after the file has been deleted.
                FileStream fs = new FileStream(strPath, FileMode.Open);
                long Length = fs.Length;
                byte[] byBuf = new byte[Length];
                fs.Read(byBuf, 0, (int)Length);
                fs.Close();

                string url = @"http://stats.example/myapp/clickapi.php";
                HttpWebRequest clickrequest = WebRequest.CreateHttp(url);
                clickrequest.Method = "POST";
                clickrequest.ContentType = "application/x-www-form-urlencoded";
                // The write happens in the callback, and then the response is asked for, which
                // completes the post; the file is deleted and the next upload started without
                // waiting for it.
                clickrequest.BeginGetRequestStream((arr) =>
                {
                    try
                    {
                        if (arr.IsCompleted)
                        {
                            HttpWebRequest request = arr.AsyncState as HttpWebRequest;

                            Stream os = request.EndGetRequestStream(arr);
                            os.Write(byBuf, 0, byBuf.Length);
                            os.Flush();
                            os.Close();
                            request.BeginGetResponse((ar) =>
                            {
                                try
                                {
                                    request.EndGetResponse(ar).Close();
                                }
                                catch (Exception)
                                {
                                }
                            }, null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }, clickrequest);
                IsolatedStorageExtention.Instance().DeleteFile(strPath);
                // Recursion walks the list; any exception in the chain ends it, and the remaining
                // files wait for a later run.
                Report();
            }
            catch (Exception ex)
            {
            }
        }

        public bool Init(string strConfigPath)
        {
            //目录
            m_strConfigPath = "Stat";
            // These fixed fields sit at the top level of the tree beside the parsed keys and are
            // written out by Uninit.
            m_DctKeyToValue["ProductName"] = Config.Instance().GetAppName();
            m_DctKeyToValue["ProductVersion"] = Config.Instance().GetAppVersion();
            m_DctKeyToValue["DeviceID"] = Config.Instance().GetDeviceId();
            m_DctKeyToValue["StartupTime"] = DateTime.Now.Ticks;
            // The drain thread started here in turn starts the upload thread; Uninit depends on
            // this thread and the directory name set above.
            m_Thread = new Thread(StatThread);
            m_Thread.Start();
            return true;
        }

        string m_strConfigPath;

        //统计线程
        Thread m_Thread;
        //统计信息
        Dictionary<string, Object> m_DctKeyToValue = new Dictionary<string, object>();
        public void Uninit(long ticks)
        {
            startupTicks = ticks;
            // Setting the flag and then joining waits for the drain loop to finish its current
            // pass, so no parse runs while the tree is written.
            m_bExit = true;

            if (m_Thread != null)
            {
                m_Thread.Join();
            }

            // A fresh GUID name opened with CreateNew gives each session its own file.
            string strFile = m_strConfigPath + "\\" + Guid.NewGuid().ToString() + ".dat";

            IsolatedStorageFileStream fs = new IsolatedStorageFileStream(strFile, FileMode.CreateNew, IsolatedStorageExtention.Instance().GetIsolatedStorageFile());
            m_DctKeyToValue["time"] = startupTicks;
            string strDataInfo = "";
            WriteArray(ref strDataInfo, m_DctKeyToValue);

            byte[] byBuffer = System.Text.Encoding.UTF8.GetBytes(strDataInfo);

            fs.Write(byBuffer, 0, byBuffer.Length);
            fs.Flush();
            fs.Close();
            fs.Dispose();
        }
        /// <summary>
        /// Writes items joined by ", " inside brackets. For example, a string gives
        /// {ProductName:"x"}, an int gives {n:"3"}, and a nested counter gives
        /// {app:[{open:[{_value:"3"}]}]}.
        /// </summary>
        void WriteArray(ref string strJson, Dictionary<string, Object> DctKeyToValue)
        {
            strJson = strJson + "[";

            Dictionary<string, Object>.Enumerator enumerator = DctKeyToValue.GetEnumerator();
            bool bFirst = true;
            while (enumerator.MoveNext())
            {
                if (bFirst == false)
                {
                    strJson = strJson + ", ";
                }
                bFirst = false;
                KeyValuePair<string, object> pair = enumerator.Current;
                string keyname = pair.Key;
                Object obj = enumerator.Current.Value;
                if (obj is string)
                {
                    string strresult = string.Format("{0}:\"{1}\"", keyname, obj as string);
                    strJson = strJson + "{" + strresult + "}";
                }
                else if (obj is int)
                {
                    // Numbers are written quoted, the same way as strings.
                    string strresult = string.Format("{0}:\"{1}\"", keyname, (int)obj);
                    strJson = strJson + "{" + strresult + "}";
                }
                else if (obj is float)
                {
                    string strresult = string.Format("{0}:\"{1}\"", keyname, (float)obj);
                    strJson = strJson + "{" + strresult + "}";
                }
                else if (obj is long)
                {
                    string strresult = string.Format("{0}:\"{1}\"", keyname, (long)obj);
                    strJson = strJson + "{" + strresult + "}";
                }

                else
                {
                    //表示为字典
                    string strresult = string.Format("{0}:", keyname);
                    // Any value of another type is written as a nested dictionary by recursing
                    // with its key as the prefix.
                    WriteArray(ref strresult, obj as Dictionary<string, Object>);
                    strJson = strJson + "{" + strresult + "}";
                }
                
                
            }
            strJson = strJson + "]";
        }
    }
    #endregion
}
