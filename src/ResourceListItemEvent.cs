/*
 * Event argument types for resource list items. One carries the item data; the other carries an
 * app ID plus optional item data and exposes only that item's ID.
 */
using System;
using System.Resources;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using System.Windows;

namespace AppMarket
{
    public class ResourceListEventArgs : EventArgs
    {
        public ResourceListEventArgs(ResourceViewItemData data)
        {
            ItemData = data;
        }

        public ResourceViewItemData ItemData
        {
            get;
            private set;
        }
    }

    public class ResourceInstallEventArgs : EventArgs
    {
        public ResourceInstallEventArgs(string strId)
        {
            AppID = strId;
        }
        public ResourceInstallEventArgs(string strId, ResourceViewItemData data)
            : this(strId)
        {
            ItemData = data;
        }

        public string AppID
        {
            get;
            private set;
        }
        /// <summary>
        /// Returns an empty string when the ID-only constructor was used, because ItemData is then
        /// left null.
        /// </summary>
        public string ItemID
        {
            get
            {
                if (ItemData != null)
                {
                    return ItemData.ItemId;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Private, so handlers see nothing of the item except ItemID.
        /// </summary>
        private ResourceViewItemData ItemData
        {
            get;
            set;
        }
    }
}
