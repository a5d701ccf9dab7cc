/*
 * Data classes shaped for XmlSerializer: Offer maps to the XML type name offer and Image2 to
 * image. Properties without attributes use their own names as element names. Both string lists are
 * wrapped, so clientTypes holds clientType children and paymentTypes holds paymentType children.
 * The public parameterless constructors let the serializer create instances.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AppMarket
{
    [XmlType(TypeName = "offer")]
    public class Offer
    {
        public Offer()
        {
        }
        [XmlArray("clientTypes")]
        [XmlArrayItem("clientType")]
        public List<string> clientTypes
        {
            get;
            set;
        }
        public string displayPrice
        {
            get;
            set;
        }
        public string expiration
        {
            get;
            set;
        }
        public string licenseRight
        {
            get;
            set;
        }
        public string mediaInstanceId
        {
            get;
            set;
        }
        public string offerId
        {
            get;
            set;
        }
        [XmlArray("paymentTypes")]
        [XmlArrayItem("paymentType")]
        public List<string> paymentTypes
        {
            get;
            set;
        }
        /// <summary>
        /// Parsed as a float, while displayPrice and showPrice keep their text as given.
        /// </summary>
        public float price
        {
            get;
            set;
        }
        public string priceCurrencyCode
        {
            get;
            set;
        }
        public string showPrice
        {
            get;
            set;
        }
        public string store
        {
            get;
            set;
        }
    }

    [XmlType(TypeName = "image")]
    public class Image2
    {
        public Image2()
        {
        }
        [XmlElement("id")]
        public string id
        {
            get;
            set;
        }
        public string image_url
        {
            get;
            set;
        }
        public string url
        {
            get;
            set;
        }
    }
}
