/*
 * A tab page that hosts two overlaid views on a canvas: a top-level category list and a
 * subcategory list. Clicks on the first view either navigate to another page or load the second
 * view and slide it in, and the second view's back event slides the first one back. One
 * application-bar button is lifted off the shared bar at construction. It is put back at index 0
 * only while the second view is showing and removed again when the page hides. The views are laid
 * out lazily on the first ShowPage call.
 */
using System;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Xml.Serialization;   
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace AppMarket
{
    public class CategoryPage : PageItem
    {
        /// <summary>
        /// Holds the application-bar button taken from the main page so it can be reinserted and
        /// removed as the subcategory view shows and hides.
        /// </summary>
        object m_objBack = null;
        /// <summary>
        /// Stays true until the first ShowPage has built the layout.
        /// </summary>
        bool m_bFirstShow = true;
        
        CategoryMain m_firstPage = new CategoryMain();
        CategorySecond m_secondPage = new CategorySecond();
        public CategoryPage(string strText, MainPage mainPage) : base( strText, mainPage)
        {
            //事件绑定
            m_firstPage.OnClickEvent += new CategoryMain.ClickEventHandler(MainPage_OnClickEvent);
            m_firstPage.OnSearchEvent += new CategoryMain.SearchEventHandler(MainPage_OnSearchEvent);
            m_firstPage.OnGuessLike += new CategoryMain.GuessLikeHandler(MainPage_OnGuessLike);
            m_firstPage.OnNewClick += new CategoryMain.NewClickHandler(MainPage_OnNewClick);
            m_secondPage.OnClickEvent += new CategorySecond.ClickEventHandler(MainPage_OnClickEvent);
            m_secondPage.OnBackEvent += new EventHandler(SecondPage_OnBackEvent);
        

            // Assumes the bar has at least one button at construction; that button is kept here
            // and removed so it stays hidden until the second view is shown.
            m_objBack = m_mainPage.ApplicationBar.Buttons[0];
            m_mainPage.ApplicationBar.Buttons.Remove(m_objBack);
        }
        public void SwitchPage(int nIndex)
        {
            if( nIndex == 0 )
            {
                m_firstPage.Visibility = System.Windows.Visibility.Visible;
                m_secondPage.Visibility = System.Windows.Visibility.Collapsed;

                Storyboard board = new Storyboard();
                DoubleAnimation anim = new DoubleAnimation();
                // Slides in from one screen width off the left edge to 0 over 0.4 seconds by
                // animating Canvas.Left.
                anim.From = -480;
                anim.To = 0;
                anim.Duration = new Duration(TimeSpan.FromSeconds(0.4));
                Storyboard.SetTarget(anim, m_firstPage);
                Storyboard.SetTargetProperty(anim, new PropertyPath(Canvas.LeftProperty));
                board.Children.Add(anim);
                board.Begin();
                m_firstPage.FlushData();

                // Index 0 is checked because this class inserts the button only there; if the
                // button is elsewhere or absent, nothing is removed.
                if (m_mainPage.ApplicationBar.Buttons[0].Equals(m_objBack))
                {
                    m_mainPage.ApplicationBar.Buttons.Remove(m_objBack);
                }
            }
            else
            {
                m_firstPage.Visibility = System.Windows.Visibility.Collapsed;
                m_secondPage.Visibility = System.Windows.Visibility.Visible;
                
                Storyboard board = new Storyboard();
                DoubleAnimation anim = new DoubleAnimation();
                // Enters from the right, mirroring the first view's entry from the left.
                anim.From = 480;
                anim.To = 0;
                anim.Duration = new Duration(TimeSpan.FromSeconds(0.4));
                Storyboard.SetTarget(anim, m_secondPage);
                Storyboard.SetTargetProperty(anim, new PropertyPath(Canvas.LeftProperty));
                board.Children.Add(anim);
                board.Begin();

                // The check keeps repeated switches from inserting the same button twice.
                if (!m_mainPage.ApplicationBar.Buttons[0].Equals(m_objBack))
                {
                    m_mainPage.ApplicationBar.Buttons.Insert(0, m_objBack);
                }

            }
        }

        //主页类别被点击
        public void MainPage_OnClickEvent(object sender, CategoryClickEventArgs e)
        {
            // A category with zero subcategories skips the second view and opens the search
            // display, passing the search key and name as query values.
            if( e.nSubCatNum == 0 )
            {
                //说明要进入搜索页面
                string strURI = "/ApplicationDisplayPage.xaml?SearchKey=" + e.strSearch + "&Title=" + e.strName ;
                m_mainPage.NavigationService.Navigate(new Uri(strURI, UriKind.Relative));
                return;
            }





            // Data is loaded before the switch so the slide shows the chosen category.
            m_secondPage.SetCategoryPageItemData(e.nid, e.strName);

            SwitchPage(1);
        }
        
        //搜索事件响应
        private void MainPage_OnSearchEvent(object sender, EventArgs e)
        {
            m_mainPage.NavigationService.Navigate(new Uri("/SearchPage.xaml", UriKind.Relative));
        }

        void MainPage_OnNewClick(object sender, EventArgs e)
        {
            // Any exception from launching the browser task is swallowed, so a failed launch
            // leaves the page unchanged.
            try
            {
                WebBrowserTask web = new WebBrowserTask();

                web.URL = "http://forum.example/forum-83-1.html";
                web.Show();
            }
            catch (System.Exception )
            {

            }
        }

        void MainPage_OnGuessLike(object sender, EventArgs e)
        {
            m_mainPage.NavigationService.Navigate(new Uri("/GuessLike.xaml", UriKind.Relative));
        }

        //返回主页
        private void SecondPage_OnBackEvent(object sender, EventArgs e)
        {
            SwitchPage(0);
        }

        public override void HidePage()
        {
            // Removes the button so it does not remain on the shared bar when another tab takes
            // over.
            if (m_mainPage.ApplicationBar.Buttons[0].Equals(m_objBack))
            {
                m_mainPage.ApplicationBar.Buttons.Remove(m_objBack);
            }  
        }

        public override void ShowPage()
        {
            // The first show builds both views; later shows only refresh whichever one is visible.
            if (m_bFirstShow)
            {
                InitCategoryPage();
                m_bFirstShow = false;
            }

            if (m_firstPage.Visibility == System.Windows.Visibility.Visible)
            {
                m_firstPage.FlushData();
                
            }
            else if (m_secondPage.Visibility == System.Windows.Visibility.Visible)
            {
                m_secondPage.FlushData();
                 // Reinserted because HidePage removed it when the page was last hidden.
                 if (!m_mainPage.ApplicationBar.Buttons[0].Equals(m_objBack))
                 {
                     m_mainPage.ApplicationBar.Buttons.Insert(0, m_objBack);
                 }
            }
        }


        //构建页面
        private void InitLayout()
        {
            // Both views share the page's full size at the origin; only visibility and the slide
            // animation tell them apart.
            Canvas.SetLeft(m_firstPage,0);
            Canvas.SetTop(m_firstPage, 0);
            m_firstPage.Height = this.Height;
            m_firstPage.Width = this.Width;
            this.Children.Add(m_firstPage);

            Canvas.SetLeft(m_secondPage, 0);
            Canvas.SetTop(m_secondPage, 0);
            m_secondPage.Height = this.Height;
            m_secondPage.Width = this.Width;
            this.Children.Add(m_secondPage);

            m_firstPage.InitCategoryPage();
            m_secondPage.InitCategoryPage();
            m_firstPage.Visibility = System.Windows.Visibility.Visible;
            m_secondPage.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void InitCategoryPage()
        {
            InitLayout();
            // The handler is attached only after the views exist, since it resizes them.
            this.SizeChanged += new SizeChangedEventHandler(CategoryPage_SizeChanged);
        }

        void CategoryPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetLeft(m_firstPage, 0);
            Canvas.SetTop(m_firstPage, 0);
            m_firstPage.Height = e.NewSize.Height;
            m_firstPage.Width = e.NewSize.Width;

            Canvas.SetLeft(m_secondPage, 0);
            Canvas.SetTop(m_secondPage, 0);
            m_secondPage.Height = e.NewSize.Height;
            m_secondPage.Width = e.NewSize.Width;
        }

        /// <summary>
        /// True exactly when the subcategory view is visible.
        /// </summary>
        public bool IsShowSubPage()
        {
            if (m_secondPage.Visibility == Visibility.Visible)
            {
                return true;
            }

            return false;
        }
     

    }
}
