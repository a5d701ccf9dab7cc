/*
 * Holds the region and city names that Location resolves from a geocoding reply.
 */
using System.Xml.Serialization;

namespace AppMarket.Helpers
{
    public class LocationInfo
    {
          public string  Region {
            set;
            get;
        }
        public string City {
            get;
            set;
        }
    }
}
