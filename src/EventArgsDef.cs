/*
 * Defines an empty class and an EventArgs type carrying one integer id fixed at construction.
 */
using System;
using System.Windows;

namespace AppMarket
{
    public class EventArgsDef 
    {
    }

    public class ImageListClickEventArgs : EventArgs
    {
        public int m_nid;
        public ImageListClickEventArgs(int nid)
        {
            m_nid = nid;
        }
    }
}
