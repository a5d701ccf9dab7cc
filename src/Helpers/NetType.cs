using System.Net.NetworkInformation;
using System.Windows;

namespace AppMarket.Helpers
{
    public enum NetType
    {
        /// <summary> wifi网络 </summary>
        WIFI,
        /// <summary> 非wifi网络 </summary>
        NOWIFI,
        /// <summary> 移动网络 </summary>
        MOBILE,
        /// <summary> 没有网络 </summary>
        NONET,

        /// <summary>
        /// NOWIFI, MOBILE and NoDataRoaming are separate members, so checking one never covers
        /// another.
        /// </summary>
        NoDataRoaming
    }
}
