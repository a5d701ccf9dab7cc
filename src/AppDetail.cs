/*
 * Describes an app's detail feed for XmlSerializer, with "feed" as the root element. Plain
 * properties map to child elements of the same name, and the categories, offers, screenshots and
 * tags lists map to wrapper elements holding repeated items. Category, Review (with its Row) and
 * Screenshot are nested element types used inside those collections. Every type has a public
 * parameterless constructor, which XmlSerializer needs so it can create instances while reading.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace AppMarket
{
    [XmlRoot("feed")]
    public class AppDetail
    {

        public AppDetail()
        {
        }
        /// <summary>
        /// 平均评分
        /// </summary>
        public float averageLastInstanceUserRating { set; get; }

        public float averageUserRating { set; get; }

        [XmlTypeAttribute(TypeName = "category")]
        public class Category
        {
            /// <summary>
            /// Left empty: XmlSerializer calls this when it meets a category element.
            /// </summary>
            public Category()
            {
            }

            private string _id;
            public string id { set { _id = value; } get { return _id; } }
            private string _isRoot;
            /// <summary>
            /// Kept as a string, so the serializer stores whatever text the element holds without
            /// parsing it as a boolean.
            /// </summary>
            public string isRoot { set { _isRoot = value; } get { return _isRoot; } }
            private string _title;
            public string title { set { _title = value; } get { return _title; } }
        }

        /// <summary>
        /// Read from a "categories" wrapper element with one "category" child per entry; an empty
        /// wrapper yields an empty list.
        /// </summary>
        [XmlArrayAttribute(ElementName = "categories"), XmlArrayItemAttribute("category")]
        public List<Category> categories { set; get; }

        /// <summary>
        /// XmlSerializer parses int and float elements such as this one from their text, and
        /// deserialization fails if the text is not a number.
        /// </summary>
        public int comment_count { set; get; }
        public string content { set; get; }
        public int digg_up_count { set; get; }
        public float history_price { set; get; }
        private string _guid;
        /// <summary>
        /// Stored in the private field declared just above rather than an auto-property, while
        /// still serialized as an "id" element.
        /// </summary>
        public string id { set { _guid = value; } get { return _guid; } }
        public Image2 image { set; get; }

        public int lastInstanceUserRatingCount { set; get; }


        [XmlArrayAttribute("offers"), XmlArrayItemAttribute("offer")]
        public List<Offer> offers { set; get; }

        public string publisher { set; get; }
        public string publisherId { set; get; }
        /// <summary>
        /// releaseDate and updated are kept as raw strings, so no date parsing happens during
        /// deserialization.
        /// </summary>
        public string releaseDate { set; get; }

        [XmlTypeAttribute(TypeName = "review")]
        public class Review
        {
            public Review()
            {
            }

            public bool hasUrl { set; get; }

            [XmlTypeAttribute("row")]
            public class Row
            {
                public Row()
                {
                }
                /// <summary>
                /// The row's text content goes here, while type is read from the row's "type"
                /// attribute.
                /// </summary>
                [XmlText]
                public string content { set; get; }
                public bool isImage { set; get; }
                public bool isText { set; get; }

                [XmlAttributeAttribute("type")]
                public string type { set; get; }
            }

            [XmlArrayAttribute("rows"), XmlArrayItemAttribute("row")]
            public List<Row> rows { set; get; }

            public string title { set; get; }

            public string url { set; get; }
        }

        public Review review { set; get; }

        [XmlTypeAttribute(TypeName = "screenshot")]
        public class Screenshot
        {

            public Screenshot()
            {
            }

            [XmlElement("id")]
            public string id { set; get; }

            public string image_url { set; get; }

            public string url { set; get; }
        }

        /// <summary>
        /// Each "screenshot" item inside the "screenshots" wrapper becomes one Screenshot.
        /// </summary>
        [XmlArrayAttribute(ElementName = "screenshots"), XmlArrayItemAttribute(ElementName = "screenshot")]
        public List<Screenshot> screenshots { set; get; }
        public string shortDescription { set; get; }
        public string sortTitle { set; get; }
        public string strOffer { set; get; }

        /// <summary>
        /// Tags are plain strings, one per "tag" element inside "tags".
        /// </summary>
        [XmlArrayAttribute("tags"), XmlArrayItemAttribute("tag")]
        public List<string> tags { set; get; }

        public string title { set; get; }
        public string updated { set; get; }
        public int userRatingCount { set; get; }
        public string visibilityStatus { set; get; }
    }
}
