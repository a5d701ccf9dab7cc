/*
 * Wraps Subject and ShouFaItemData records as read-only display objects whose properties a list
 * item template can bind to. Each wrapper keeps the record it was built from in a public field. It
 * builds an image from a fixed base path plus the record's image name and appends a fixed text
 * suffix to the view count. It also exposes the record's id as a string, which the list control
 * uses to look the record up again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using AppMarket.Model;

namespace AppMarket
{
    public class SubjectData
    {
        /// <summary>
        /// Kept public so selection handlers can read record fields, such as info, that no property
        /// exposes.
        /// </summary>
        public Subject m_subData;
        public SubjectData(Subject sub)
        {
            m_subData = sub;
        }
        public BitmapSource Source
        {
            get
            {
                // A new image object is built on every read from the base path plus imgUrl.
                return new BitmapImage(new Uri(@"http://images.example/myapp/subjectimg/" + m_subData.imgUrl));
            }
        }
        public string Name
        {
            get
            {
                return m_subData.name;
            }
        }
        public string ViewNum
        {
            get
            {
                return m_subData.viewnum.ToString() + "次阅读";
            }
        }
        public string Date
        {
            get
            {
                return m_subData.date;
            }
        }
        public string BtnId
        {
            get
            {
                // The numeric id is returned as text, and GetSubjectById converts it back with
                // Convert.ToInt32.
                return m_subData.id.ToString();
            }
        }
    }
    public class ShouFaSubjectData
    {
        public ShouFaItemData m_subData;
        public ShouFaSubjectData(ShouFaItemData sub)
        {
            m_subData = sub;
        }
        public BitmapSource Source
        {
            get
            {
                return new BitmapImage(new Uri(@"http://images.example/myapp/shoufasubjectimg/" + m_subData.ImageAddress));
            }
        }
        public string Name
        {
            get
            {
                return m_subData.ShouFaName;
            }
        }
        public string ViewNum
        {
            get
            {
                return m_subData.ViewNum.ToString() + "次阅读";
            }
        }
        public string Date
        {
            get
            {
                return m_subData.ShouFaDate;
            }
        }
        public string BtnId
        {
            get
            {
                // AppId is already a string and is matched by plain string equality in
                // GetShouFaItemById.
                return m_subData.AppId;
            }
        }
    }
}
