/*
 * Data contracts for JSON news and message replies. A NewsResponse carries an error code, a count
 * and an array of News items. Each News turns its numeric font, color and bold codes into display
 * strings for binding. MsgResponse carries Msg entries of user name, date and text in the same
 * way.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Net.NetworkInformation;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;


namespace AppMarket
{
    [DataContract]
    public class News
    {
        [DataMember]
        public int id { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public int font { get; set; }
        [DataMember]
        public int color { get; set; }
        [DataMember]
        public int bold { get; set; }

        /// <summary>
        /// Maps font codes to a size string: 0 gives 28, 2 gives 34, and any other value, including
        /// 1 or a negative, falls through to 30.
        /// </summary>
        public string FontSize
        {
            get
            {
                if (font == 0)
                {
                    return "28";
                }
                else if (font == 2)
                {
                    return "34";
                }

                return "30";

            }
        }
        /// <summary>
        /// Only bold == 1 yields Bold; every other value, 0 included, yields Normal.
        /// </summary>
        public string FontWeight
        {
            get
            {
                if (bold == 1)
                {
                    return "Bold";
                }
                else
                {
                    return "Normal";
                }

            }
        }
        /// <summary>
        /// Reads font, not bold, with the same mapping as FontSize, so font 2 returns 34 whatever
        /// bold holds.
        /// </summary>
        public string Bold
        {
            get
            {
                if (font == 0)
                {
                    return "28";
                }
                else if (font == 2)
                {
                    return "34";
                }

                return "30";

            }
        }
        /// <summary>
        /// Returns the string form of the chosen Color: 0 is gray, 2 is red, and every other code
        /// is white.
        /// </summary>
        public string TextColor
        {
            get
            {
                Color textColor;

                if (color == 0)
                {
                    textColor = Colors.Gray;
                }
                else if (color == 2)
                {
                    textColor = Colors.Red;
                }
                else
                {
                    textColor = Colors.White;
                }

                return textColor.ToString();
            }
        }
        public string  TextTitle
        {
             get
             {
                return title;
             }
        }
    }


    /// <summary>
    /// Without explicit names, each DataMember uses its member name as the JSON key, so errcode,
    /// maxcount and news must match the reply exactly.
    /// </summary>
    [DataContract]
    public class NewsResponse
    {
        [DataMember]
        public int errcode { get; set; }
        [DataMember]
        public int maxcount { get; set; }
        [DataMember]
        public News[] news { get; set; }
      
     }


    [DataContract]
    public class Msg
    {
        [DataMember]
        public string uname;
        [DataMember]
        public string date;
        [DataMember]
        public string msg;
    }


    [DataContract]
    public  class MsgResponse
    {
         [DataMember]
         public int errcode;
         [DataMember]
         public int maxcount;
         [DataMember]
         public Msg[] msg;
    }
}
