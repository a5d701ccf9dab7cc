/*
 * Holds two process-wide lookup tables keyed by string, one to Canvas elements and one to
 * ResourceView objects. They are reached through the static Instance field, and the private
 * constructor keeps that field the only instance.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Microsoft.Phone.BackgroundTransfer;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Resources;


namespace AppMarket
{
    public class ResourceViewMgr
    {
        public Dictionary<string, Canvas> m_SearchToViewer = new Dictionary<string, Canvas>();
        public Dictionary<string, ResourceView> m_SearchToResViewer = new Dictionary<string, ResourceView>();

        private ResourceViewMgr()
        {
        }

        public static ResourceViewMgr Instance = new ResourceViewMgr();
    }
}
