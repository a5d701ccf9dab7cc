/*
 * Defines a serializable login result holding an error code and a user id, plus two event-argument
 * types that hand handlers either a login result or a comment's id, user name, message and date.
 */
using System.Runtime.Serialization;
using System;

namespace AppMarket
{
    [DataContract]
    public class Login
    {
        [DataMember]
        public int errcode;

        [DataMember]
        public int uid;
    }

    public class LoginArgs : EventArgs
    {
        public Login m_login;
        public LoginArgs(Login l)
        {
            m_login = l;
        }
    }

    public class CommentArgs : EventArgs
    {
        public string m_strGuid;
        public string m_strUName;
        public string m_strMsg;
        public string m_strDate;
        public CommentArgs(string strGuid, string strUName, string strMsg, string strDate)
        {
            m_strGuid = strGuid;
            m_strUName = strUName;
            m_strMsg = strMsg;
            m_strDate = strDate;
        }
    }
}
