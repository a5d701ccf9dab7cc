/*
 * Declares a data contract holding an error code and a text field, plus an empty class.
 */
using System.Runtime.Serialization;

namespace AppMarket
{
    class ImageBitmap
    {
    }
    
    [DataContract]
    public class NewData
    {
        [DataMember]
        public int errcode;
        [DataMember]
        public string newinfo;
    }
}
