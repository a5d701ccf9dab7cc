/*
 * Resource request callback contract, keyed by numeric request ID, reporting failure or a
 * ResourceResponse.
 */
namespace AppMarket
{
    public interface IRequestResourceCallback
    {
        void OnRequestError(ulong nRequestID);

        void OnRequestCompleted(ulong nRequestID, ResourceResponse resResponse);
    }
}
