/*
 * Describes one XML entry element for XmlSerializer, mapping the title, id, version and rating
 * text and the nested publisher and offers elements onto properties.
 */
using System;
using System.Xml.Serialization;

namespace AppMarket.Model
{
    [XmlRoot("entry")]
    public class EntryInfo
    {

        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        private string aid;
        [XmlElement(ElementName = "id")]
        public string AId
        {
            get
            {
                // Returns the stored id without its first nine characters, so a null id, or one
                // shorter than nine characters, makes the getter throw.
                return aid.Substring(9);
            }
            set
            {
                aid = value;
            }
        }


        [XmlElement(ElementName = "version")]
        public string Version { get; set; }


        [XmlElement(ElementName = "averageUserRating")]
        public string AverageUserRating { get; set; }

        [XmlElement(("publisher"))]
        public Pusher Pusher { get; set; }

        [XmlElement("offers")]
        public OfferList Offers { get; set; }
    }
}
