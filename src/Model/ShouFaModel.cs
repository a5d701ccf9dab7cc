/*
 * Data contracts for a list of featured-release items, read through DataContract serialization.
 * ShouFaList wraps the items in a member named lists. ShouFaItemData carries display, pricing and
 * identity fields, and it defines value equality over all of them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AppMarket.Model
{
    [DataContract]
    public class ShouFaList
    {
        /// <summary>
        /// With no Name given on DataMember, the serialized key is the field name lists, so
        /// incoming data must use that key.
        /// </summary>
        [DataMember]
        public List<ShouFaItemData> lists;
    }

    [DataContract]
    public class ShouFaItemData
    {
        #region Property
        [DataMember]
        public int ViewNum
        {
            get;
            set;
        }
        [DataMember]
        public int Visiable
        {
            get;
            set;
        }
        [DataMember]
        public string NewestDes
        {
            get;
            set;
        }
        [DataMember]
        public string ShouFaDate
        {
            get;
            set;
        }
        [DataMember]
        public string ImageAddress
        {
            get;
            set;
        }
        [DataMember]
        public string AppImageAddress
        {
            get;
            set;
        }
        [DataMember]
        public string ShouFaName
        {
            get;
            set;
        }
        [DataMember]
        public int ItemId
        {
            get;
            set;
        }
        [DataMember]
        public int ShouFaId
        {
            get;
            set;
        }
        [DataMember]
        public string AppId
        {
            get;
            set;
        }
        [DataMember]
        public int Level
        {
            get;
            set;
        }
        [DataMember]
        public int IsFree
        {
            get;
            set;
        }
        [DataMember]
        public string Price
        {
            get;
            set;
        }
        [DataMember]
        public string AppVersion
        {
            get;
            set;
        }
        [DataMember]
        public string AppName
        {
            get;
            set;
        }
        [DataMember]
        public string Size
        {
            get;
            set;
        }
        [DataMember]
        public string Publisher
        {
            get;
            set;
        }
        #endregion
        #region custom
        /// <summary>
        /// Two items are equal only when all seventeen serialized properties match, so a difference
        /// in ViewNum alone makes them unequal.
        /// </summary>
        public override bool Equals(object objs)
        {
            // The as cast yields null both for a null argument and for any other type, and both
            // cases return false.
            ShouFaItemData shoufaItem = objs as ShouFaItemData;
            if (shoufaItem == null)
            {
                return false;
            }
            // String fields use the string == operator, which compares content, so two separately
            // deserialized copies of the same data are equal and two null strings also match.
            if (this.AppId == shoufaItem.AppId
                && this.AppImageAddress == shoufaItem.AppImageAddress
                && this.AppName == shoufaItem.AppName
                && this.AppVersion == shoufaItem.AppVersion
                && this.ImageAddress == shoufaItem.ImageAddress
                && this.IsFree == shoufaItem.IsFree
                && this.ItemId == shoufaItem.ItemId
                && this.Level == shoufaItem.Level
                && this.NewestDes == shoufaItem.NewestDes
                && this.Price == shoufaItem.Price
                && this.Publisher == shoufaItem.Publisher
                && this.ShouFaDate == shoufaItem.ShouFaDate
                && this.ShouFaId == shoufaItem.ShouFaId
                && this.ShouFaName == shoufaItem.ShouFaName
                && this.Size == shoufaItem.Size
                && this.Visiable == shoufaItem.Visiable
                && this.ViewNum == shoufaItem.ViewNum)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
