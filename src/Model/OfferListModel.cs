/*
 * XmlSerializer model for an "offers" document: one "offer" element mapped to Info, holding a
 * displayPrice string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Serialization;

namespace AppMarket.Model
{
    [XmlRoot("offers")]
    public class OfferList
    {
        [XmlElement("offer")]
        public offerInfo Info { get; set; }
        public OfferList()
        {
            
        }
    }

    [XmlRoot("offer")]
    public class offerInfo
    {
        [XmlElement("displayPrice")]
        public string DisplayPrice { get; set; }
    }

}
