/*
 * Switches between two ResourceView instances, one built from the app collection and one from the
 * game collection, each drawing into its own Canvas inside canvas1. Config.Instance().ShowApp
 * decides which one is visible. That choice is applied at construction, when ShowControl is called
 * and whenever Config raises OnShowAppChanged. Size changes resize canvas1 and both child canvases
 * and pass the new size to both views, so the hidden view is already sized when it is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ServiceModel.Web;
using AppMarket.Helpers;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;
using AppMarket.Views;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;

namespace AppMarket
{
    public partial class SwitchControl : UserControl
    {
        PhoneApplicationPage m_mainPage;
        private Canvas m_canvasAll = new Canvas();
        private Canvas m_canvasFree = new Canvas();

        public ResourceView m_resViewAll;
        public ResourceView m_resViewFree;

        object m_objHeaderApp;
        object m_objHeaderGame;

        int m_nType;

        string m_strSearch;
        string m_strStat;
        /// <summary>
        /// Both header objects are optional and default to null; each one is handed to one of the
        /// two views.
        /// </summary>
        public SwitchControl(PhoneApplicationPage mainPage, AppCollects resApp, AppCollects resGame, int nType, string strSearch,  string strStat, object objHeaderApp=null, object objHeaderGame=null)
        {
            m_nType = nType;
            m_strSearch = strSearch;
            m_strStat = strStat;
            m_mainPage = mainPage;
            m_objHeaderApp = objHeaderApp;
            m_objHeaderGame = objHeaderGame;
            // Fields must be assigned before this point, because Initialize passes m_nType,
            // m_strSearch, m_strStat, m_mainPage and the headers into the ResourceView
            // constructors.
            InitializeComponent();
            Initialize(resApp, resGame);
            Loaded += new RoutedEventHandler(SwitchControl_Loaded);
            // Re-applies the visible view whenever the ShowApp setting changes, passing true as
            // the animation flag.
            Config.Instance().OnShowAppChanged += SwitchControl_OnShowAppChanged;
            
        }

        void SwitchControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// app.infos goes to the first view and game.infos to the second, and both are refreshed
        /// whichever one is visible.
        /// </summary>
        public void SetAppValues(AppCollects app, AppCollects game)
        {
            m_resViewAll.RefreshData(app.infos);
            m_resViewFree.RefreshData(game.infos);
        }
        void SwitchControl_OnShowAppChanged(object sender, EventArgs e)
        {
            bool bShowFirst = Config.Instance().ShowApp;
            Switch(bShowFirst, true);
            if (bShowFirst)
            {
                // Layout uses canvas1's current size, which OnSizeChanged sets from the control's
                // latest size.
                m_resViewAll.UpdateLayout(canvas1.Width, canvas1.Height);
                m_resViewAll.Display();
            }
            else
            {
                m_resViewFree.UpdateLayout(canvas1.Width, canvas1.Height);
                m_resViewFree.Display();
            }
        }

        /// <summary>
        /// Pins all three canvases to the origin and gives both child canvases canvas1's size. Both
        /// views get the new size, including the hidden one.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.SetTop(canvas1, 0.0);
            Canvas.SetLeft(canvas1, 0.0);
            canvas1.Width = e.NewSize.Width;
            canvas1.Height = e.NewSize.Height;

            Canvas.SetTop(m_canvasAll, 0.0);
            Canvas.SetLeft(m_canvasAll, 0.0);
            m_canvasAll.Width = canvas1.Width;
            m_canvasAll.Height = canvas1.Height;

            Canvas.SetTop(m_canvasFree, 0.0);
            Canvas.SetLeft(m_canvasFree, 0.0);
            m_canvasFree.Width = canvas1.Width;
            m_canvasFree.Height = canvas1.Height;

            m_resViewAll.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
            m_resViewFree.UpdateLayout(e.NewSize.Width, e.NewSize.Height);
        }

        private void Initialize(AppCollects resApp, AppCollects resGame)
        {
            
            
            SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            
            // The two views differ in their collection, target canvas and header, and in two
            // boolean arguments whose values are swapped between them.
            m_resViewAll = new ResourceView(false, resApp, m_mainPage, m_canvasAll, true, m_nType, m_strSearch, true, false, m_strStat, m_objHeaderApp);
            m_resViewAll.m_appList.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            m_resViewFree = new ResourceView(false, resGame, m_mainPage, m_canvasFree, true, m_nType, m_strSearch, false, true, m_strStat, m_objHeaderGame);
            m_resViewFree.m_appList.user.Foreground = new SolidColorBrush(ThemeSettings.GetForegroundColor());
            // Both canvases stay attached, and visibility alone decides which one shows.
            canvas1.Children.Add(m_canvasAll);
            canvas1.Children.Add(m_canvasFree);
            bool bShowApp = Config.Instance().ShowApp;
            if (bShowApp)
            {
                m_canvasAll.Visibility = Visibility.Visible;
                m_canvasFree.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_canvasAll.Visibility = Visibility.Collapsed;
                m_canvasFree.Visibility = Visibility.Visible;
            }
            
            // The views are initialized only after their canvases are attached and their
            // visibility is set.
            m_resViewAll.Initialize();
            m_resViewFree.Initialize();
            
        }

        /// <summary>
        /// Hides both views without changing the canvases' visibility.
        /// </summary>
        public void HideControl()
        {
            m_resViewAll.HideControl();
            m_resViewFree.HideControl();
        }
        /// <summary>
        /// Applies the current ShowApp choice through Switch, then sizes and displays only the
        /// visible view.
        /// </summary>
        public void ShowControl(bool bAni)
        {
            bool bShowFirst = Config.Instance().ShowApp;


            Switch(bShowFirst, bAni);
            if (bShowFirst)
            {
                m_resViewAll.UpdateLayout(canvas1.Width, canvas1.Height);
                m_resViewAll.Display();
            }
            else
            {
                m_resViewFree.UpdateLayout(canvas1.Width, canvas1.Height);
                m_resViewFree.Display();
            }
        }
        /// <summary>
        /// Works like ShowControl but without Switch, so canvas visibility and each view's show or
        /// hide state stay as they are.
        /// </summary>
        public void PreDisplay()
        {
            bool bShowFirst = Config.Instance().ShowApp;
            if (bShowFirst)
            {
                m_resViewAll.UpdateLayout(canvas1.Width, canvas1.Height);
                m_resViewAll.Display();
            }
            else
            {
                m_resViewFree.UpdateLayout(canvas1.Width, canvas1.Height);
                m_resViewFree.Display();
            }
        }
        /// <summary>
        /// After this call exactly one canvas is visible, its view is shown and the other view is
        /// hidden.
        /// </summary>
        private void Switch(bool bShowFirst, bool bAni)
        {
            if (bShowFirst)
            {
                m_canvasAll.Visibility = Visibility.Visible;
                m_canvasFree.Visibility = Visibility.Collapsed;

                m_resViewAll.ShowControl();
                m_resViewFree.HideControl();
            }
            else
            {
                m_canvasAll.Visibility = Visibility.Collapsed;
                m_canvasFree.Visibility = Visibility.Visible;

                m_resViewAll.HideControl();
                m_resViewFree.ShowControl();
            }
        }

        void Sb_Completed(object sender, EventArgs e)
        {

        }
    }
}
