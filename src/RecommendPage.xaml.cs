/*
 * Hosts a recommendations view for apps and games on one canvas. The constructor builds two
 * RecommendHeaderCtrl headers, one for app subjects and one for game subjects. It hands both, with
 * the app and game collections, to a SwitchControl that does the actual display. Later data
 * arrives through SetAppValues for the lists and RefreshRecommendSubjects for the headers. The
 * IPage calls OnShow and OnHide are forwarded to the SwitchControl.
 */
using Microsoft.Phone.Controls;

using System.Windows;
using System.Windows.Controls;
using AppMarket.Views.UserControls;

using AppMarket.Views;


namespace AppMarket
{
    public partial class RecommendPage : UserControl, IPage
    {
        public SwitchControl m_SwitchControl;
        public RecommendHeaderCtrl m_HeaderApp;
        public RecommendHeaderCtrl m_HeaderGame;
        private PhoneApplicationPage m_mainPage;

        // 构造函数
        public RecommendPage(PhoneApplicationPage mainPage,SubjectList listSub,AppCollects app,AppCollects game)
        {
            InitializeComponent();

            m_mainPage = mainPage;
            {
                m_HeaderApp = new RecommendHeaderCtrl();
                m_HeaderApp.IsAppsHeader = true;
                m_HeaderApp.AppendShouFaSubjectItem(listSub.app);
            }
            {
                m_HeaderGame = new RecommendHeaderCtrl();
                m_HeaderGame.IsAppsHeader = false;
                m_HeaderGame.AppendShouFaSubjectItem(listSub.game);
            }
            {
                // The headers must exist before this line, because the SwitchControl receives them
                // at construction rather than through a later setter.
                m_SwitchControl = new SwitchControl(mainPage, app, game, 8, "", "re", m_HeaderApp, m_HeaderGame);
            }
            
            SizeChanged += new SizeChangedEventHandler(RecommendPage_SizeChanged);
            canvas.Children.Add(m_SwitchControl);
            m_SwitchControl.PreDisplay();
            Loaded += new RoutedEventHandler(RecommendPage_Loaded);
        }

        public void SetAppValues(AppCollects app, AppCollects game)
        {
            m_SwitchControl.SetAppValues(app, game);
        }

        public void RefreshRecommendSubjects(SubjectList listSub)
        {
            // The null checks allow a call before the headers exist. IsAppsHeader is set again
            // after each refresh so each header keeps its app or game role.
            if (m_HeaderApp != null)
            {
                m_HeaderApp.RefreshSubjects(listSub.app);
                m_HeaderApp.IsAppsHeader = true;
            }
            if (m_HeaderGame != null)
            {
                m_HeaderGame.RefreshSubjects(listSub.game);
                m_HeaderGame.IsAppsHeader = false;
            }
        }

        void RecommendPage_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        void RecommendPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Pins the SwitchControl to the canvas origin and copies the new page size onto it, so
            // it keeps filling the page as the page resizes.
            Canvas.SetTop(m_SwitchControl, 0);
            Canvas.SetLeft(m_SwitchControl, 0);
            m_SwitchControl.Width = e.NewSize.Width;
            m_SwitchControl.Height = e.NewSize.Height;
        }

        #region IPage 成员

        public void OnShow()
        {
            m_SwitchControl.ShowControl(false);
        }

        public void OnHide()
        {
            m_SwitchControl.HideControl();
        }

        #endregion

    }
}
