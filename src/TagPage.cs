/*
 * Provides a page item filled by one SwitchControl, plus a small bindable pair of image URIs.
 * TagPage creates the control once, adds it as its child, prepares it with PreDisplay and forwards
 * page show and hide calls to it. SwitchImage raises PropertyChanged with the property's own name
 * on each set, so bound images refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using AppMarket.ValueConverter;
using AppMarket.Helpers;

namespace AppMarket
{
    public class TagPage : PageItem
    {
        SwitchControl m_switch;
        public TagPage(string strText, MainPage mainPage)
            : base(strText, mainPage)
        {
            m_switch = new SwitchControl(mainPage, null, null, 3, "", "ta", null, null);
            SizeChanged += new SizeChangedEventHandler(TagPage_SizeChanged);
            Children.Add(m_switch);
            
            m_switch.PreDisplay();
        }

        /// <summary>
        /// Pins the switch control to the page's top-left corner and resizes it to the page's new
        /// size.
        /// </summary>
        void TagPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetTop(m_switch, 0);
            Canvas.SetLeft(m_switch, 0);
            m_switch.Width = e.NewSize.Width;
            m_switch.Height = e.NewSize.Height;
        }

        public override void ShowPage()
        {
            // Passes false to ShowControl; HidePage mirrors this with HideControl.
            m_switch.ShowControl(false);
        }
        public override void HidePage()
        {
            m_switch.HideControl();
        }
    }







    public class SwitchImage : INotifyPropertyChanged
    {

        private Uri m_uri;
        public Uri SwitchImgUrl
        {
            get { return this.m_uri; }
            // Raises the change on every set, even when the new URI equals the old one.
            set
            {
                this.m_uri = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SwitchImgUrl"));
                }
            }
        }
        private Uri imgurl;   
        public Uri SearchImgUrl   
        {   
            get { return this.imgurl; }   
            set   
            {   
                this.imgurl = value;   
                if (PropertyChanged != null)   
                {   
                    PropertyChanged(this, new PropertyChangedEventArgs("SearchImgUrl"));   
                }   
            }   
        }
        #region INotifyPropertyChanged Members
        /// <summary>
        /// 曾有属性改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

}
