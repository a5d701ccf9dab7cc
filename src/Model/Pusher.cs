/*
 * Plain model that XmlSerializer fills from a "publisher" element with "id" and "name" child
 * elements.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AppMarket.Model
{
    [XmlRoot("publisher")]
    public class Pusher
    {
        [XmlElement("id")]
        public string ID { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }
    }
}
