/*
 * Callback contract reporting an error or a ResourceInfo array for a subject ID.
 */
using System;

namespace AppMarket
{
    public interface IRequestSubjectResource
    {
        void OnError(int nSubId, Exception e);

        void OnCompleted(int nSubId, ResourceInfo[] listRes);
    }
}
