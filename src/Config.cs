/*
 * Keeps the app's settings and a small server-supplied configuration in one process-wide instance.
 * Init must run first: it loads or creates a persistent user id, reads any cached ConfigInfo JSON
 * file, then starts a background thread that, after a delay, asks the server for fresh
 * configuration when three or more days have passed. A successful response arrives through
 * OnRequestCompleted, which replaces the in-memory ConfigInfo, records the day of month and
 * rewrites the cached file. The remaining members read and write string-valued entries in
 * isolated-storage settings, saving on every write.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using System.IO.IsolatedStorage;

using System.IO;
using System.Runtime.Serialization.Json;
using Microsoft.Phone.Controls;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Threading;

namespace AppMarket
{
    /// <summary>
    /// Serialized as JSON for the cached file, and used as the type argument of the server request
    /// whose result OnRequestCompleted receives. bbspath starts empty, so GetBbsURL returns ""
    /// rather than null when neither source has supplied a value.
    /// </summary>
    [DataContract]
    public class ConfigInfo
    {
        public ConfigInfo()
        {
            bbspath = "";
        }
        [DataMember]
        public string bbspath
        {
            get;
            set;
        }
    }
    public class Config : IRequestCallback
    {
        /// <summary>
        /// Created eagerly with the class; the private constructor makes Instance() the only way to
        /// reach it.
        /// </summary>
        private static Config config = new Config();

        /// <summary>
        /// Raised by the ShowAll setter, with null event args, after the new value is saved.
        /// </summary>
        public event EventHandler OnShowAllChanged;

        /// <summary>
        /// Raised by the ShowApp setter, with null event args, after the new value is saved.
        /// </summary>
        public event EventHandler OnShowAppChanged;

        /// <summary>
        /// Replaced as a whole by Init when the cached file can be read, and by OnRequestCompleted
        /// on a server response. Until then it holds a default with an empty bbspath.
        /// </summary>
        private ConfigInfo m_ConfigInfo = new ConfigInfo();

        public event EventHandler AgainRequestServerDataEvent;

        private string m_strUserID;

        public static Config Instance()
        {
            return config;
        }
        private Config()
        {
        }

        //程序第一次启动时初始化
        public void Init()
        {
            //1.获取本地保存的userid，如果没有就创建一新的userid,并保存
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // A new GUID is created only when no id is stored, so later launches reuse the same
            // id.
            if (!settings.TryGetValue<string>("userid", out m_strUserID))
            {
                m_strUserID = Guid.NewGuid().ToString();
                settings["userid"] = m_strUserID;
                settings.Save();
            }
            // A missing file makes OpenFile with FileMode.Open throw. That failure, and any read
            // or parse failure, lands in the empty catch and leaves the default ConfigInfo in
            // place.
            try
            {
                // 2.如果存在保存配置信息的文件，就读取
                IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
                using IsolatedStorageFileStream stream = file.OpenFile("ConfigInfo", FileMode.Open);
                m_ConfigInfo = Helper.FromJsonTo<ConfigInfo>(stream);
                stream.Close();
            }
            catch (Exception exp)
            { }

            //3.开一条线程，向服务器端请求Config信息
            Thread th = new Thread(new ThreadStart(RequestConfigThread));
            // The cached file is read before the thread starts, so the values loaded here cannot
            // overwrite a later server response.
            th.Start();
        }

        //向服务器请求配置信息
        private void RequestConfigThread()
        {
            // Any exception in this method, including a stored day that Convert.ToInt32 cannot
            // parse, is swallowed, and no request is sent on this launch.
            try
            {
                //等待7秒后再向服务器端请求
                Thread.Sleep(7 * 1000);
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                int day;
                string strday;
                if (!settings.TryGetValue<string>("requestconfig", out strday))
                {
                    // With no stored day, -3 makes elapsed equal today's day plus 3. That is at
                    // least 4, so the first check always sends a request.
                    day = -3;
                }
                else
                {
                    day = Convert.ToInt32(strday);
                }
                // Only the day of month is stored, so the gap is worked out from days alone.
                // Example: stored 28, today 2 gives -26; adding the 31 days of a 31-day previous
                // month gives 5, so a request is sent.
                int elapsed = DateTime.Now.Day - day;
                if (elapsed < 0)//跨月
                {
                    DateTime lastMonth = DateTime.Now.AddMonths(-1);
                    elapsed += DateTime.DaysInMonth(lastMonth.Year, lastMonth.Month);
                }
                if (elapsed >= 3)//间隔3天请求一次服务器端数据
                {
                    // The query carries the assembly version from GetVersion. The result comes
                    // back through this object's IRequestCallback methods.
                    string strURL = @"http://sj.quasalix.example/myapp/guesslike.php?version=" + GetVersion();
                    Helper.CommitRequest<ConfigInfo>(strURL, this);
                }
            }
            catch (Exception exp)
            { }
        }

        public string GetDeviceId()
        {
            return Helpers.PhoneHelper.GetDeviceID();
        }
        public string GetBbsURL()
        {
            return m_ConfigInfo.bbspath;
        }

        /// <summary>
        /// Falls back to the stored id when Init has not run yet, and returns null if no id was
        /// ever stored.
        /// </summary>
        public string GetUserID()
        {
            if (m_strUserID == null)
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings.TryGetValue<string>("userid", out m_strUserID);
            }
            return m_strUserID;
        }

        public string GetVersion()
        {
            // Takes the version from the executing assembly's full display name.
            Assembly asm = Assembly.GetExecutingAssembly();
            string fn = asm.FullName;

            AssemblyName an = new AssemblyName(fn);
            return an.Version.ToString();
        }
        public string GetAppVersion()
        {
            return Helpers.PhoneHelper.GetAppAttribute("Version");
        }

        public string GetAppName()
        {
            return Helpers.PhoneHelper.GetAppAttribute("Title");
        }
        /// <summary>
        /// Left-pads with zeros up to nLen characters; text already at least nLen long is returned
        /// unchanged. Example: ("7", 4) gives "0007", and ("12345", 4) gives "12345".
        /// </summary>
        private string FillString(string strText, int nLen)
        {
            if (strText.Length >= nLen)
            {
                return strText;
            }

            string strZero = "";
            for (int i = 0; i < nLen - strText.Length; i++)
            {
                strZero += "0";
            }
            strZero += strText;
            return strZero;
        }

        private string m_strSystem = "";

        public string GetSystem()
        {
            // The empty string means "not yet computed", so the OS version is formatted once and
            // the cached text is returned afterwards.
            if (m_strSystem == "")
            {
                OperatingSystem os = System.Environment.OSVersion;
                Version version = os.Version;

                // Example: OS version 7.10 gives "0007.0010".
                m_strSystem = FillString(Convert.ToString(version.Major), 4) + ".";
                m_strSystem += FillString(Convert.ToString(version.Minor), 4);
            }

            return m_strSystem;
        }
        /// <summary>
        /// Each boolean setting is stored as the text from Convert.ToString ("True" or "False") and
        /// parsed back with Convert.ToBoolean. A missing key yields the default set in the getter,
        /// here false.
        /// </summary>
        public bool OnlyEnabled
        {
            get
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string str;
                if (!settings.TryGetValue<string>("OnlyEnabled", out str))
                {
                    str = "false";
                }
                return Convert.ToBoolean(str);
            }

            set
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["OnlyEnabled"] = Convert.ToString(value);
                settings.Save();
            }
        }
        /// <summary>
        /// Defaults to false when never set.
        /// </summary>
        public bool ShowOriginal
        {
            get
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string str;
                if (!settings.TryGetValue<string>("ShowOriginal", out str))
                {
                    str = "false";
                }
                return Convert.ToBoolean(str);
            }

            set
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["ShowOriginal"] = Convert.ToString(value);
                settings.Save();
            }
        }
        /// <summary>
        /// Defaults to true when never set.
        /// </summary>
        public bool PriorityChinese
        {
            get
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string str;
                if (!settings.TryGetValue<string>("PriorityChinese", out str))
                {
                    str = "true";
                }
                return Convert.ToBoolean(str);
            }

            set
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["PriorityChinese"] = Convert.ToString(value);
                settings.Save();
            }
        }
        /// <summary>
        /// Defaults to true when never set.
        /// </summary>
        public bool AutoRecommend
        {
            get
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string str;
                if (!settings.TryGetValue<string>("AutoRecommend", out str))
                {
                    str = "true";
                }
                return Convert.ToBoolean(str);
            }

            set
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["AutoRecommend"] = Convert.ToString(value);
                settings.Save();
            }
        }
        /// <summary>
        /// Defaults to true when never set. The setter notifies OnShowAppChanged subscribers only
        /// after the value is saved.
        /// </summary>
        public bool ShowApp
        {
            get
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string str;
                if (!settings.TryGetValue<string>("showapp", out str))
                {
                    str = "true";
                }
                return Convert.ToBoolean(str);
            }

            set
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["showapp"] = Convert.ToString(value);
                settings.Save();
                if (OnShowAppChanged != null)
                {
                    OnShowAppChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Overwrites an existing string entry through the indexer, otherwise adds a new one, and
        /// then saves at once.
        /// </summary>
        public void WriteString(string key, string value)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            string str;
            if (settings.TryGetValue<string>(key, out str))
            {
                settings[key] = value;
            }
            else
            {
                settings.Add(key, value);
            }
            settings.Save();
        }

        /// <summary>
        /// Returns null when the key is absent, so callers can tell "never written" apart from an
        /// empty string.
        /// </summary>
        public string ReadString(string key)
        {

            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            string str;
            if (!settings.TryGetValue<string>(key, out str))
            {
                str = null;
            }
            return str;
        }
        /// <summary>
        /// Defaults to true when never set. The setter notifies OnShowAllChanged subscribers after
        /// saving.
        /// </summary>
        public bool ShowAll
        {
            get
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string str;
                if (!settings.TryGetValue<string>("showall", out str))
                {
                    str = "true";
                }
                return Convert.ToBoolean(str);
            }

            set
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                settings["showall"] = Convert.ToString(value);
                settings.Save();
                if (OnShowAllChanged != null)
                {
                    OnShowAllChanged(this, null);
                }
            }
        }


        /// <summary>
        /// Errors are ignored and the stored request day is left unchanged, so the next launch
        /// works out its gap from the same day.
        /// </summary>
        public void OnRequestError(string strURL, Exception e)
        {
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            // The in-memory config is replaced before the try block. A failure while saving still
            // leaves the new values in use for this run; only the stored day and the cached file
            // are skipped.
            ConfigInfo pInfo = (ConfigInfo)obj;
            m_ConfigInfo = pInfo;
            try
            {
                //将日期存入
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // RequestConfigThread subtracts this day of month on the next launch to decide
                // whether to request again.
                settings["requestconfig"] = Convert.ToString(DateTime.Now.Day);
                settings.Save();
                IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();

                //将请求到的配置信息保存在本地
                if (file.FileExists("ConfigInfo"))
                {
                    file.DeleteFile("ConfigInfo");
                }

                // Written as JSON so that Init's Helper.FromJsonTo<ConfigInfo> can read it back on
                // the next launch.
                IsolatedStorageFileStream mstream = file.CreateFile("ConfigInfo");
                Helper.ObjectToJsonStream(pInfo, mstream);
                mstream.Close();
            }
            catch (Exception exp)
            { }
        }
    }
}
