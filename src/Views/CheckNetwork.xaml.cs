/*
 * Shows a network help page that slides up when loaded and slides down before leaving on Back. Its
 * title colors follow the day or night mode. Each hyperlink button directly inside TitlePanel
 * opens the phone's connection settings when tapped: WiFiSet opens WiFi settings, and every other
 * such button opens cellular settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media;
using AppMarket.Helpers;
using System.Windows.Controls.Primitives;

namespace AppMarket.Views
{
    public partial class CheckNetwork : PhoneApplicationPage
    {
        public CheckNetwork()
        {
            InitializeComponent();
            BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(
                delegate(object sender, System.ComponentModel.CancelEventArgs e)
                {
                    base.OnBackKeyPress(e);
                    // Back is cancelled so the slide-down transition can finish first; its
                    // Completed handler then navigates back if the back stack allows it.
                    e.Cancel = true;
                    TransitionElement trans = new Microsoft.Phone.Controls.SlideTransition
                    {
                        Mode = SlideTransitionMode.SlideDownFadeOut
                    };
                    ITransition t = trans.GetTransition(this);
                    // Clearing the captured variables drops the references to the transition once
                    // it has run.
                    t.Completed += delegate { t = null; trans = null; if (NavigationService.CanGoBack) { NavigationService.GoBack(); } };
                    t.Begin();
                }
            );

            Loaded += new RoutedEventHandler(
                delegate(object sender, RoutedEventArgs args)
                {
                    TransitionElement trans = new Microsoft.Phone.Controls.SlideTransition
                    {
                        Mode = SlideTransitionMode.SlideUpFadeIn
                    };
                    ITransition t = trans.GetTransition(this);
                    t.Completed += delegate { t = null; trans = null; };
                    t.Begin();
                }
            );
            WiFiSet.Foreground = ColorDef.OpenFontColor;
            // Mode.DAY uses the day brushes for the app name and title; any other mode uses the
            // night brushes.
            if (App.Mode == Mode.DAY)
            {
                appname.Foreground = ColorDef.CurBrushInDay;
                title.Foreground = ColorDef.AppNameColorInDay; 
            }
            else
            {
                appname.Foreground = ColorDef.CurBrushInNight;
                title.Foreground = ColorDef.AppNameColorInNight; 
            }

            // Only direct visual children are scanned, so buttons nested deeper get no tap
            // handler.
            for (int ichild = 0, childCount = VisualTreeHelper.GetChildrenCount(TitlePanel); ichild < childCount; ichild++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(TitlePanel, ichild);
                // The handlers are attached here in the constructor, so only children present at
                // this point are wired.
                if (child is HyperlinkButton)
                {
                    (child as HyperlinkButton).Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(
                     (sender, args) =>
                     {
                         HyperlinkButton btn = sender as HyperlinkButton;
                         if (btn.Name == "WiFiSet")
                         {
                             PhoneHelper.GoToConnectionSetting(Microsoft.Phone.Tasks.ConnectionSettingsType.WiFi);
                         }
                         else
                         {
                             PhoneHelper.GoToConnectionSetting(Microsoft.Phone.Tasks.ConnectionSettingsType.Cellular);
                         }
                     }
                    );
                }
            }

        
        }

    }
}
