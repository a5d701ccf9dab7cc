/*
 * Drives the newer /Views pages from the hub while the store answers in-process: search, the
 * free-only and night settings across a restart, the about links, the no-network page and the app
 * bar shared by the hub's sub pages. Phone commands print launched tasks and message boxes as
 * [phone] lines, and the tests look for these in Run's output.
 */
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>Search, settings, about, the network page and the shared app bar, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class SearchSettingsAboutTests : StoreSession
    {
        [Fact]
        public void SearchShowsTheHotKeysAndListsTheCataloguesMatches()
        {
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "appbar 搜索", "wait 1", "screen");
                // Every hot key after the first must appear as a TextBlock; the first is left
                // unchecked.
                foreach (string key in m_data.GetProperty("hotSearchKeys").EnumerateArray().Select(k => k.GetString()).Skip(1)) Assert.Contains("TextBlock \"" + key + "\"", screen);
                Assert.Matches("ListBox #listApp\\s+ListBoxItem\\s+TextBlock \"地铁导航\"", Run(phone, "tap 地铁", "wait 1", "screen"));
                Assert.Contains("#title \"地铁导航\"", Run(phone, "tap 地铁导航", "wait 1", "screen"));
                string typed = Run(phone, "back", "wait 0.5", "type textBox 光影", "enter textBox", "wait 1", "screen");
                // Typing 光影 must list exactly these two apps, in this order.
                Assert.Equal(new[] { "相机美颜", "壁纸精选" }, Regex.Matches(typed, "ListBoxItem\\s+TextBlock \"([^\"]+)\"").Select(m => m.Groups[1].Value));
                // Counts the apps?q= requests in the log before an empty search, to compare with
                // the count after it.
                int asked = Regex.Matches(m_log.ToString(), "apps\\?q=").Count;
                Run(phone, "type textBox ", "enter textBox", "wait 0.5");
                Assert.Equal(asked, Regex.Matches(m_log.ToString(), "apps\\?q=").Count); // an empty text asks nothing
            }
        }

        [Fact]
        public void SettingsPersistAndTheHubFollowsThem()
        {
            using (Phone phone = StartOnHub())
            {
                Assert.Contains("ToggleSwitch #switchfree \"开启 [on]\"", Run(phone, "appbar 设置", "wait 0.5", "tap switchfree", "screen"));
                string hub = Run(phone, "back", "wait 1.5", "screen");
                // With the free switch on, no price starting with ¥ may appear in the hub's items
                // from HotItem up to EvaluationItem.
                Assert.DoesNotMatch("TextBlock \"¥", Section(hub, "HotItem", "EvaluationItem"));
                // Night mode is switched on before the app is left, so the restart can show that
                // it was kept.
                Run(phone, "appbar 夜间模式");
            }
            // The store's log holds the request for the free-only config.
            Assert.Contains("config/resource_free.xml", m_log.ToString());
            // Restart waits for the first run's requests to end and resets the app's static state
            // but keeps the isolated store, so the next start reads the saved settings.
            Restart();
            using (Phone phone = StartOnHub())
            {
                string hub = Run(phone, "screen");
                // The night choice survives: the bar offers 日间模式 and the icons come from the Night
                // image folder.
                Assert.Contains("application bar: 搜索 | 设置 | 日间模式", hub);
                Assert.Contains("Image #applevel \"/Images/Night/", hub);
                Assert.DoesNotMatch("TextBlock \"¥", Section(hub, "HotItem", "EvaluationItem"));
                Assert.Contains("ToggleSwitch #switchfree \"开启 [on]\"", Run(phone, "appbar 设置", "wait 0.5", "screen"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndItsLinksLaunchTheirTasks()
        {
            using (Phone phone = StartOnHub())
            {
                Assert.Contains("#textVersion \"版本：V1.0.0.0\"", Run(phone, "wait 1", "tap 关于", "wait 0.5", "screen"));
                Assert.Contains("[phone] WebBrowserTask http://weibo.com/exampleapp", Run(phone, "tap 新浪微博"));
                Assert.Contains("[phone] WebBrowserTask http://www.exampleapp.example", Run(phone, "tap 官方网站"));
                Assert.Contains("[phone] EmailComposeTask to=feedback@exampleapp.example subject=示例应用 意见反馈", Run(phone, "tap 意见反馈"));
                Assert.Contains("[phone] MarketplaceDetailTask Applications 00000000-0000-0000-0000-000000000000", Run(phone, "tap 给我们评分"));
            }
        }

        [Fact]
        public void WithoutANetworkPagesLeadToTheNetworkPageAndItsLinksOpenTheSettings()
        {
            using (Phone phone = StartOnHub())
            {
                // With the network off, opening 猜我喜欢 shows a link to the network page instead of
                // the list.
                Assert.Contains("HyperlinkButton #setNet \"点击查看网络\"", Run(phone, "network off", "away", "tap 猜我喜欢", "wait 0.5", "screen"));
                Assert.Contains("page /Views/CheckNetwork.xaml", Run(phone, "tap 点击查看网络", "wait 0.5", "screen"));
                Assert.Contains("[phone] ConnectionSettingsTask WiFi", Run(phone, "tap WiFi"));
                Assert.Contains("[phone] ConnectionSettingsTask Cellular", Run(phone, "tap 手机网络"));
                // Turning the network back on and going back must reload the list on GuessLike.
                string back = Run(phone, "network on", "away", "back", "wait 1", "screen");
                Assert.Contains("page /Views/GuessLike.xaml", back);
                Assert.DoesNotContain("#ErrorBlock", back); // the list shows without the error
            }
        }

        [Fact]
        public void TheSharedAppBarOpensSearchAndSettingsAndSwitchesDayAndNight()
        {
            using (Phone phone = StartOnHub())
            {
                Assert.Contains("application bar: 搜索 | 设置 | 夜间模式", Run(phone, "tap 限时免费", "wait 0.5", "screen"));
                Assert.Contains("application bar: 搜索 | 设置 | 日间模式", Run(phone, "appbar 夜间模式", "screen"));
                // ThemeSettings.IsDay returns the string Night once the bar has switched the
                // theme.
                Assert.Equal("Night", Helpers.ThemeSettings.IsDay());
                Assert.Contains("page /Views/SearchPage.xaml", Run(phone, "appbar 搜索", "wait 0.5", "screen"));
                Assert.Contains("page /Views/SettingPage.xaml", Run(phone, "back", "wait 0.5", "appbar 设置", "wait 0.5", "screen"));
            }
        }
    }
}
