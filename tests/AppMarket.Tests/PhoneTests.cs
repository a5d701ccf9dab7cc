/*
 * Starts the app on the phone host with no store behind it and checks the start guide and the exit
 * prompt. Each test empties the isolated store once, then starts the app twice on one
 * StringWriter, so the second start sees what the first one saved. Run clears that writer first,
 * so each result holds only its own commands' output.
 */
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The app started and driven through the phone stand-in, as `dotnet run --project stubs/Phone` does.</summary>
    [Collection("isolated storage")]
    public class PhoneTests
    {
        static Phone Start(StringWriter output)
        {
            var phone = new Phone(output);
            phone.Start(() => new App(), AppContext.BaseDirectory);
            return phone;
        }

        static string Run(Phone phone, StringWriter output, params string[] commands)
        {
            // Both starts share the writer, so without this a result would also hold earlier
            // output.
            output.GetStringBuilder().Clear();
            foreach (string c in commands) phone.Execute(c);
            return output.ToString();
        }

        [Fact]
        public void StartOpensTheHubWithItsPanoramaItemsAndTheGuideOnlyOnTheFirstStart()
        {
            // A fresh store makes this the app's first start, the one that shows the guide.
            IsolatedStore.UseFresh();
            var output = new StringWriter();
            using (Phone phone = Start(output))
            {
                string screen = Run(phone, output, "screen");
                Assert.Contains("page /Views/MainPage.xaml", screen);
                foreach (string item in new[] { "StartItem \"开始\" (in view)", "HotItem \"热门\"", "NewestItem \"最新\"", "RecommendItem \"推荐\"", "EvaluationItem \"评测\"", "MoreItem \"更多\"" })
                    Assert.Contains("PanoramaItem #" + item, screen);
                Assert.Contains("Popup #startPopup", screen);
                Assert.DoesNotContain("Popup #startPopup", Run(phone, output, "tap 开始使用", "screen"));
            }
            using (Phone phone = Start(output))
            {
                // The second start on the same store shows no guide, so dismissing it in the first
                // start was kept.
                string screen = Run(phone, output, "wait 2", "screen");
                Assert.DoesNotContain("Popup #startPopup", screen);
                Assert.Contains("application bar:", screen); // the loading popup has opened and closed
            }
        }

        [Fact]
        public void BackOnTheHubAsksBeforeExitingOnceTheSettingAsksForIt()
        {
            IsolatedStore.UseFresh();
            var output = new StringWriter();
            using (Phone phone = Start(output))
            {
                Assert.Contains("[phone] the app closed", Run(phone, output, "back")); // the setting is off at first
                Assert.True(phone.Closed);
            }
            using (Phone phone = Start(output))
            {
                Assert.Contains("page /Views/SettingPage.xaml", Run(phone, output, "wait 1", "appbar 设置", "screen"));
                // Turning exitswitch on and going back to the hub makes the next back ask first.
                Run(phone, output, "tap exitswitch", "back");
                Assert.Contains("[phone] MessageBox 示例应用: 是否确认退出示例应用? [ok/cancel]", Run(phone, output, "back"));
                Assert.Contains("page /Views/MainPage.xaml", Run(phone, output, "cancel", "screen"));
                Assert.False(phone.Closed);
                Run(phone, output, "back");
                // ok on the prompt closes the app.
                Assert.Contains("[phone] the app closed", Run(phone, output, "ok"));
                Assert.True(phone.Closed);
            }
        }
    }
}
