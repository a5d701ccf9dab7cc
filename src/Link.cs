/*
 * Maps an XML "link" element for XmlSerializer, reading both href and rel from the element's
 * attributes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace AppMarket
{
    [XmlTypeAttribute(TypeName = "link")]
    public class Link
    {
        public Link()
        {
        }

        [XmlAttributeAttribute("href")]
        public string href { set; get; }

        [XmlAttributeAttribute("rel")]
        public string rel { set; get; }
    }
}
