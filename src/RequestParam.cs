/*
 * Holds the filter values of one list request, together with a request ID. One IsEqual overload
 * matches on the ID alone. The other two match on all eight filter fields and ignore uRequestID
 * and setExistsID.
 */
using System.Collections.Generic;

namespace AppMarket
{
    public class RequestParam
    {
        public int nType;
        public int nFree;
        public string strSearch;
        public string strSystem;
        public int nChinese;
        public int nOriginal;
        public int nApp;
        public int nGame;

        public ulong uRequestID;

        public bool IsEqual(ulong uRequestID)
        {
            if (this.uRequestID == uRequestID)
            {
                return true;
            }
            return false;
        }

        public bool IsEqual(RequestParam param)
        {
            // param must not be null, since its fields are read directly.
            if (this.nType == param.nType &&
                this.nFree == param.nFree &&
                this.strSearch == param.strSearch &&
                this.strSystem == param.strSystem &&
                this.nChinese == param.nChinese &&
                this.nOriginal == param.nOriginal &&
                this.nApp == param.nApp &&
                this.nGame == param.nGame)
            {
                return true;
            }
            return false;
        }

        public bool IsEqual(
            int nType,
            int nFree,
            string strSearch,
            string strSystem,
            int nChinese,
            int nOriginal,
            int nApp,
            int nGame)
        {
            if (this.nType == nType &&
                this.nFree == nFree &&
                this.strSearch == strSearch &&
                this.strSystem == strSystem &&
                this.nChinese == nChinese &&
                this.nOriginal == nOriginal &&
                this.nApp == nApp &&
                this.nGame == nGame)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keyed by ulong IDs, and not part of any IsEqual comparison.
        /// </summary>
        public Dictionary<ulong, bool> setExistsID = new Dictionary<ulong, bool>();
    }    
}
