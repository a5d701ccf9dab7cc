/*
 * Callback contract reporting a file download's success or failure by URL and file name.
 */
namespace AppMarket
{
    public interface IDownloadFileCallback
    {
        void OnDownloadComplete(string strURL, string strFileName);
        void OnDownloadFailed(string strURL, string strFileName);
    }
}
