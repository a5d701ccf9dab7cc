/*
 * Saves a crash text to isolated storage as crash.dat and uploads it later by HTTP POST. SaveCrash
 * writes the text as UTF-8 and replaces any earlier log, so only the newest crash is kept.
 * ReportCrash starts a thread running ReportThread, which reads that file and sends its bytes with
 * the app version in the query string. The file is the only state the two paths share, and both
 * are reached through one static instance. Exceptions in the storage and network steps are caught
 * and dropped.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text;
using System.Threading;

namespace AppMarket
{
    public class CrashReport
    {

        /// <summary>
        /// Created when the type initializes; Instance always returns this same object.
        /// </summary>
        private static readonly CrashReport sm_CrashReport = new CrashReport();

        public static CrashReport Instance()
        {
            return sm_CrashReport;
        }
        /// <summary>
        /// Waits 3 s, then posts crash.dat as the request body. The file is deleted once the
        /// response has come, so a failed post keeps the log for the next start.
        /// </summary>
        void ReportThread()
        {
            Thread.Sleep(3000);
            try
            {
                IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

                if (userStore.FileExists("crash.dat"))
                {
                    IsolatedStorageFileStream file = userStore.OpenFile("crash.dat", FileMode.Open);
                    // Sized to the whole file but filled only in the callback, once the request
                    // stream is open.
                    byte[] data = new byte[file.Length];
                    string strRequest = "http://api.appstore.example/myapp/api.php?optype=5&version=" + Config.Instance().GetVersion();
                    HttpWebRequest pRequest = WebRequest.CreateHttp(new Uri(strRequest));
                    pRequest.Method = "POST";
                    pRequest.ContentType = "application/x-www-form-urlencoded";
                    pRequest.BeginGetRequestStream((ar) =>
                    {
                        try
                        {
                            // The file stream opened above stays open until this callback, which
                            // closes it on both the success and the failure path.
                            Stream postData = pRequest.EndGetRequestStream(ar);
                            file.Read(data, 0, data.Length);
                            file.Close();
                            postData.Write(data, 0, data.Length);
                            postData.Flush();
                            postData.Close();
                            pRequest.BeginGetResponse(new AsyncCallback((arr) =>
                            {
                                try
                                {
                                    pRequest.EndGetResponse(arr);
                                    // Runs only when EndGetResponse returns; if it throws, the log
                                    // stays for a later report.
                                    userStore.DeleteFile("crash.dat");
                                }
                                catch (System.Exception ex)
                                {

                                }
                            }), null);
                        }
                        catch (System.Exception ex)
                        {
                            file.Close();
                        }
                    }, null);
                }
            }
            catch (System.Exception ex)
            {
               
            }

        }
        public void ReportCrash()
        {
            // Each call starts a new thread, which ends once the request is begun; the upload
            // finishes on callbacks.
            Thread thread = new Thread(new ThreadStart(ReportThread));
            thread.Start();
        }
        public void SaveCrash(string strCrash)
        {
            try
            {
                IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
                // Removes the previous log so crash.dat holds only this report.
                if (userStore.FileExists("crash.dat"))
                {
                    userStore.DeleteFile("crash.dat");
                }
                IsolatedStorageFileStream file = userStore.OpenFile("crash.dat", FileMode.Create);
                byte[] data = Encoding.UTF8.GetBytes(strCrash);
                file.Write(data, 0, data.Length);
                file.Flush();
                file.Close();
            }
            catch (System.Exception ex)
            {
             
            }
        }
    }
   
    
}
