/*
 * Wraps JSON conversion over DataContractJsonSerializer and asynchronous HTTP downloads. The two
 * FromJsonTo overloads turn a stream into a typed object. CommitRequest pairs a GET request with
 * the forgiving overload and hands the object or the error to an IRequestCallback. DownloadFile
 * chains response, read and write callbacks to store a reply in isolated storage, reporting
 * through IDownloadFileCallback. RequestEvaluateInfo keeps its callback on the instance until the
 * string download ends. Results arrive on the thread that finished the request, so callers must
 * marshal any UI work themselves.
 */
using System;
using System.Net;
using System.Windows;
using System.IO;

using Microsoft.Phone.Controls;

using System.Security.Cryptography;
using System.Threading;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using AppMarket.Helpers;


namespace AppMarket
{
    public class Helper
    {
        /// <summary>
        /// Reads at most nSize bytes into a buffer before parsing, looping because Read may return
        /// fewer bytes than asked. Example with nSize 100: reads of 60 and 40 fill it, the next
        /// Read asks for 0 bytes and returns 0, and the loop ends. Serializer errors are not caught
        /// here and reach the caller.
        /// </summary>
        public static T FromJsonTo<T>(Stream stream,int nSize)
        {
            MemoryStream stemp = new MemoryStream();
            byte[] btemp = new byte[nSize];
            int nIndex = 0,nRead=0;
            while (true)
            {
                nRead = stream.Read(btemp, nIndex, nSize - nIndex);
                if (nRead == 0)
                    break;
                nIndex += nRead;
            }
            // The whole nSize-byte buffer is copied whatever nIndex reached, and the position is
            // reset so the serializer reads from the start.
            stemp.Write(btemp, 0, nSize);
            stemp.Position = 0;

            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            T result = (T)ser.ReadObject(stemp);

            return result;
        }

        /// <summary>
        /// Any exception while parsing is swallowed and default(T) is returned, null for reference
        /// types, so callers can only tell a bad body by that value.
        /// </summary>
        public static T FromJsonTo<T>(Stream stream)
        {
            T result=default(T);
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                result = (T)ser.ReadObject(stream);
            }
            catch (System.Exception)
            {
                
            }
            
            return result;           
        }

        /// <summary>
        /// Serializes with the runtime type of obj rather than a declared type; it returns true
        /// whenever it returns, since failures surface only as exceptions.
        /// </summary>
        public static bool ObjectToJsonStream(object obj, Stream stream)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(obj.GetType());
            ser.WriteObject(stream, obj);

            return true;
        }

        //下载评语文件
        private IDownloadFileCallback callback;
        /// <summary>
        /// The callback is stored on the instance so the completion handler can reach it; a second
        /// call before the first download ends replaces it, and both completions then report to the
        /// newer callback.
        /// </summary>
        public void RequestEvaluateInfo(string strURL, IDownloadFileCallback callback)
        {
            Uri uri = new Uri(strURL);
            this.callback = callback;
            WebClient client = new WebClient();
            client.DownloadStringCompleted 
                += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            client.DownloadStringAsync(uri);
        }
        /// <summary>
        /// On success the old temporary file is deleted before the new one is created, and the
        /// downloaded text goes through ObjectToJsonStream, which stores it as a quoted JSON string
        /// value rather than raw text. If CreateFile fails, the callback hears nothing. Both
        /// outcomes report the fixed address and file name below, whatever URL was requested.
        /// </summary>
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                IsolatedStorageExtention.Instance().DeleteFile("evaluateInfos.json_tmp");

                IsolatedStorageFileStream isfs = null;
                if (IsolatedStorageExtention.Instance().CreateFile("evaluateInfos.json_tmp", out isfs))
                {
                    ObjectToJsonStream(e.Result, isfs);
                    isfs.Close();
                    callback.OnDownloadComplete("http://market.example/myapp/config-evaluation/evaluationinfo.xml", "evaluateInfos.json_tmp");
                }
            }
            else
            {
                callback.OnDownloadFailed("http://market.example/myapp/config-evaluation/evaluationinfo.xml", "evaluateInfos.json_tmp");
            }
        }

        //下载文件
        public static void DownloadFile(string strURL, string strFileName, IDownloadFileCallback callback)
        {
            try
            {
                // Failures at each stage, including exceptions raised before the request starts,
                // lead to OnDownloadFailed; success ends in OnDownloadComplete after the file is
                // written and closed.
                HttpWebRequest webRequest = WebRequest.CreateHttp(strURL);
                webRequest.BeginGetResponse(ar =>
                {
                    try
                    {
                        //指定线程
                        Thread.CurrentThread.IsBackground = true;

                        // EndGetResponse throws for failed requests, and the outer catch reports
                        // that. A reply is stored only with status 200 and a positive
                        // Content-Length, so a reply without a length header counts as a failure.
                        HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(ar);
                        if (response.StatusCode == HttpStatusCode.OK && response.ContentLength>0)
                        {
                            try
                            {
                                // The whole reply is copied first, so the one read below gets all of it
                                // and only the bytes read are written.
                                Stream responseStream = new MemoryStream();
                                response.GetResponseStream().CopyTo(responseStream);
                                responseStream.Position = 0;
                                // The buffer is sized from the header. With a Content-Length of
                                // 2048 the buffer holds 2048 bytes; if the copied body has 1500
                                // bytes, EndRead returns 1500, and bytes past 2048 are never read.
                                int nLen = (int)response.ContentLength;
                                byte[] bBuf = new byte[nLen];

                                responseStream.BeginRead(bBuf, 0, nLen, iar =>
                                {
                                    try
                                    {
                                        int nRead = responseStream.EndRead(iar);
                                        // A zero-byte read counts as failure and leaves any
                                        // existing file untouched, because deletion happens only
                                        // after data is in hand.
                                        if (nRead > 0)
                                        {
                                            //删除原有文件
                                            IsolatedStorageExtention.Instance().DeleteFile(strFileName);
                                            //写入文件
                                            IsolatedStorageFileStream filestream = null;
                                            if (IsolatedStorageExtention.Instance().CreateFile(strFileName, out filestream))
                                            {
                                                // The file is closed inside the write callback
                                                // before success is reported, so the callback's
                                                // handler finds it complete.
                                                filestream.SetLength(0);
                                                filestream.BeginWrite(bBuf, 0, nRead, iiar =>
                                                {
                                                    try
                                                    {
                                                        filestream.EndWrite(iiar);
                                                        filestream.Close();
                                                        filestream.Dispose();
                                                    }
                                                    catch (System.Exception)
                                                    {
                                                        callback.OnDownloadFailed(strURL, strFileName);
                                                        return;
                                                    }

                                                    callback.OnDownloadComplete(strURL, strFileName);
                                                }, null);
                                            }
                                            else
                                            {
                                                callback.OnDownloadFailed(strURL, strFileName);
                                            }
                                            // The pending write takes its bytes from bBuf, so the
                                            // memory copy can be closed before the write finishes.
                                            responseStream.Close();
                                        }
                                        else
                                        {
                                            callback.OnDownloadFailed(strURL, strFileName);
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        callback.OnDownloadFailed(strURL, strFileName);
                                    }
                                }, null);
                            }
                            catch (System.Exception)
                            {
                                callback.OnDownloadFailed(strURL, strFileName);
                            }
                        }
                        else
                        {
                            callback.OnDownloadFailed(strURL, strFileName);
                        }
                    }
                    catch (System.Exception)
                    {
                        callback.OnDownloadFailed(strURL, strFileName);
                    }
                }, null);
            }
            catch (System.Exception)
            {
                callback.OnDownloadFailed(strURL, strFileName);
            }
        }

        /// <summary>
        /// Sends a GET and, on status 200, parses the body as T with the forgiving overload, so a
        /// body that fails to parse still reaches OnRequestCompleted as default(T). A non-200
        /// status that doesn't throw gives OnRequestError with a null exception. Thrown errors,
        /// including any from inside OnRequestCompleted, give OnRequestError with that exception.
        /// The response is disposed only after the callback returns.
        /// </summary>
        public static void CommitRequest<T>(string strURL, IRequestCallback rCallback)
        {
            HttpWebRequest request = WebRequest.CreateHttp(strURL);
            request.Method = "GET";

            request.BeginGetResponse(iarr =>
            {
                try
                {
                    using (var response = (HttpWebResponse)request.EndGetResponse(iarr))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            Stream stream = response.GetResponseStream();
                            T t = FromJsonTo<T>(stream);
                            rCallback.OnRequestCompleted(strURL, t);

                            stream.Close();
                        }
                        else
                        {
                            rCallback.OnRequestError(strURL, null);
                        }

                    }
                }
                catch (Exception e)
                {
                    rCallback.OnRequestError(strURL, e);
                }
            },
			null);
        }
    }
}
