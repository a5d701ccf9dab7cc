/*
 * Maps an XML feed root to the list of its entry elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AppMarket.Model
{
    [XmlRoot("feed")]
    public class SearchInfo
    {
        [XmlElement("entry")]
        public List<EntryInfo> AppInfos { get; set; }
    }
}
