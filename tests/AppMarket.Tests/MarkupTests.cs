using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppMarket.Tests
{
    [Collection("isolated storage")]
    public class MarkupTests
    {
        [Fact]
        public void AppXamlWiresTheLifetimeAndPagesLoadTheirXamlIntoTheirFields()
        {
            IsolatedStore.UseFresh();
            Dispatcher.Reset();
            var app = new App();
            Assert.NotNull(PhoneApplicationService.Current);
            Assert.Equal(3, ((ApplicationBar)app.Resources["AppBar"]).MenuItems.Count);

            App.RootFrame.Navigate(new Uri("/Views/SettingPage.xaml", UriKind.Relative));
            Dispatcher.UI.RunPending();
            var page = Assert.IsType<AppMarket.Views.SettingPage>(App.RootFrame.Content);
            object field = typeof(AppMarket.Views.SettingPage).GetField("exitswitch", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
            Assert.IsType<ToggleSwitch>(field);
            Assert.Same(field, page.FindName("exitswitch"));
            Assert.Same(App.RootFrame, app.RootVisual);
        }
    }
}
