/*
 * Category request callback contract, reporting an error or a CategoryItem array by version and
 * category ID.
 */
using System;

namespace AppMarket
{
    public interface IRequestCategoryCallback
    {
        void OnRequestError(string strVersion, int nCategoryID, Exception e);

        void OnRequestCompleted(string strVersion, int nCategoryID, CategoryItem[] items);
    }
}
