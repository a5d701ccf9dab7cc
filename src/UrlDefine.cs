/*
 * Collects the fixed server addresses the app requests, as string constants that callers read
 * directly. Some name XML configuration files, some name PHP endpoints and some are image folders.
 * Those ending in a slash, or in an empty query value, are prefixes: callers append a file name or
 * a version to them.
 */
namespace AppMarket
{
    public class UrlDefine
    {

        public const string REQUEST_NEWEST_SHOUFA = "http://api.market.example/myapp/config/newestshoufa.xml";
        public const string REQUEST_SHOUFA_SUBJECT = "http://api.market.example/myapp/config/shoufasubject.xml";
        
        /// <summary>
        /// Image folder prefixes; a file name is appended to form a full image address.
        /// </summary>
        public const string SHOUFA_SUBJECT_IMAGE = "http://api.market.example/myapp/shoufasubjectimg/";
        public const string SUBJECT_IMAGE = "http://api.market.example/myapp/subjectimg/";
        public const string REQUEST_SUBJECT = "http://api.market.example/myapp/config/subject.xml";
        public const string REQUEST_SUBJECT_RESOURCE = "http://api.market.example/myapp/request_subject_resource.php";
        public const string REQUEST_RESOURCE = "http://api.market.example/myapp/config/resource.xml";

        public const string REQUEST_FREE_RESOURCE = "http://api.market.example/myapp/config/resource_free.xml";

        //限时免费
        public const string REQUEST_XIANSHI_APPS = "http://api.market.example/myapp/config/xianshi.xml";

        // 下载分类软件图标
        public const string Download_CMall_Icon = "http://api.market.example/myapp/cateimg/";

        public const string REQUEST_GET_CATEGORY = "http://api.market.example/myapp/api_getcategory_20.php";

        public const string REQUEST_RESOURCE_INFO = "http://api.market.example/myapp/api_getresource_30.php";

        //下载软件小图标
        public const string Download_SMall_Icon = "http://img.market.example/myapp/softimg/";

        /// <summary>
        /// Ends with an empty version parameter, so the caller appends the app version; the crash
        /// report and config addresses below use the same pattern.
        /// </summary>
        public const string UPDATE_URL = "http://api.market.example/myapp/api.php?optype=4&version=";

        public const string REPORT_CRASH = "http://api.market.example/myapp/api.php?optype=5&version=";

        public const string REPORT_STAT = "http://api.market.example/myapp/clickapi.php";

        public const string REPORT_NOTIFY_URI = "http://api.market.example/myapp/notification.php";

        public const string REQUEST_CONFIG = "http://api.market.example/myapp/guesslike.php?version=";
        public const string REQUEST_NEWS_INFO = "http://api.market.example/myapp/api_getnews_20.php";
        public const string REQUEST_NEW_INFO = "http://api.market.example/myapp/api_getnewinfo_20.php";

        /// <summary>
        /// Folder prefix for evaluation images; the next constant names an XML file in the same
        /// folder.
        /// </summary>
        public const string REQUEST_EVALUATION_IMAGES="http://api.market.example/myapp/config-evaluation/";
        public const string REQUEST_EVALUATION_INFOS = "http://api.market.example/myapp/config-evaluation/evaluationinfo.xml";
        public const string LOGIN_INFO = "http://api.market.example/myapp/api_user_login.php";
        public const string REGISTER_INFO = "http://api.market.example/myapp/api_user_register.php";
        /// <summary>
        /// Points to a different file than REQUEST_XIANSHI_APPS above; the two are separate
        /// constants.
        /// </summary>
        public const string XIANSHI = "http://api.market.example/myapp/free/free.xml";

        public const string QUERY_MSG = "http://api.market.example/myapp/api_query_msg.php";
        public const string SEND_MSG = "http://api.market.example/myapp/api_send_msg2.php";
    }
}
