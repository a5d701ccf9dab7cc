/*
 * Checks a remote service for a newer app version in the background and keeps the answer for later
 * queries. Connect starts a thread that builds the request URL from the configured version and
 * passes it to Helper.CommitRequest with this object as the callback. OnRequestCompleted stores
 * the reply only when it reports success and an available update. HasUpdate reads the flag under a
 * lock, so other threads can poll it until a reply arrives.
 */
using System.Runtime.Serialization;
using System;
namespace AppMarket
{
    [DataContract]
    public class UpdateInfo
    {
        [DataMember]
        public int errcode{ get; set; }  // 返回错误码	0:正常
        [DataMember]
        public int update { get; set; } //	是否有更新	1:有更新; 0:无更新
        [DataMember]
        public string title{ get; set; } //	更新标题
        [DataMember]
        public string version{ get; set; } //	最新版本
        [DataMember]
        public string[] desc{ get; set; } //	更新内容
        [DataMember]
        public string appid{ get; set; } //	苹果APPID
    }
    
    public class Update:IRequestCallback
    {
        /// <summary>
        /// Single shared instance; the private constructor stops other code from creating more.
        /// </summary>
        private static Update sm_update = new Update();
        private UpdateInfo m_response;
        private bool m_bHasUpdate;

        public static Update Instance()
        {
            return sm_update;
        }

         private object m_obj = new object();

         private Update()
	    {
          
	    }
        /// <summary>
        /// Exceptions from building or submitting the request are swallowed, so a failed check
        /// simply leaves HasUpdate false.
        /// </summary>
        private void UpdateThread()
        {
            try
            {
                string url = "http://sj.appstore.example/myapp/api.php?optype=4&version=" + Config.Instance().GetVersion();

                Helper.CommitRequest<UpdateInfo>(url,this);
            }
            catch (Exception)
            {
            }
          
        }

        public void OnRequestError(string strURL, Exception e)
        { 
        }

        public void OnRequestCompleted(string strURL, object obj)
        {
            UpdateInfo updateInfo = (UpdateInfo)obj;
            // With errcode 0 and update 1 the reply is stored. With update 0, or any non-zero
            // errcode, earlier state is left unchanged.
            if (updateInfo.errcode == 0 && updateInfo.update != 0)
            {
                lock (m_obj)
                {
                    m_bHasUpdate = true;
                    m_response = updateInfo;
                }
            }
        }

        public void Connect()
        {
            System.Threading.Thread thread = new System.Threading.Thread(UpdateThread);
            thread.Start();
            
        }

        public bool HasUpdate()
        {
            bool hasUpdate = false;
            lock (m_obj)
            {
                hasUpdate = m_bHasUpdate;
            }
            return hasUpdate;
        }

        /// <summary>
        /// Returns null until a reply with an update has been stored, so check HasUpdate first.
        /// </summary>
        public UpdateInfo GetUpdateInfo()
        {
            return this.m_response;
        }
    }
}
