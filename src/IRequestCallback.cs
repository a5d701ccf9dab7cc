/*
 * Request callback contract: an error with its exception, or a result object, keyed by URL.
 */
using System;

namespace AppMarket
{
    public interface IRequestCallback
    {
        void OnRequestError(string strURL, Exception e);

        void OnRequestCompleted(string strURL, object obj);
    }
}
