/*
 * Holds one subject record as read from serialized data. The DataMember fields are the stored
 * values, and two read-only properties expose the name and image for display binding.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using AppMarket.Model;
using Microsoft.Phone.Controls;

namespace AppMarket
{
    [DataContract]
    public class Subject
    {
        [DataMember]
        public string name;
        [DataMember]
        public string imgUrl;
        [DataMember]
        public int id;
        [DataMember]
        public string date;
        [DataMember]
        public int viewnum;
        [DataMember]
        public string info;
        public string SubjectName
        {
            get
            {
                return name;
            }
        }
        /// <summary>
        /// This is not a DataMember, so it is not read from serialized data; SubjectCtrl reads it
        /// to choose between the app and game tab of SubjectPage.
        /// </summary>
        public bool IsAppSubject = true;
        public BitmapImage SubjectImg
        {
            get
            {
                // The one built-in placeholder path is loaded as a relative app resource. Any
                // other value is treated as a file name and appended to the remote subject image
                // address. A new BitmapImage is created on every get.
                if (imgUrl == "/Images/otherspng.png")
                {
                    return new BitmapImage(new Uri(imgUrl, UriKind.Relative));
                }
                else
                {
                    return new BitmapImage(new Uri("http://sj.appstore.example/myapp/subjectimg/" + imgUrl, UriKind.Absolute));
                }
            }
        }
    };
}
