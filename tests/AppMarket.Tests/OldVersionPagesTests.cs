/*
 * Drives the older page set, whose URIs lack the /Views/ prefix, through the phone host's text
 * commands while the in-process store answers. It checks the printed screens against lists worked
 * out from the same data.json the store serves. Each test gets a fresh isolated store and server
 * from StoreSession and must call StartOnHub first, since that dismisses the start guide and waits
 * for the hub's lists. Run returns only what its own commands printed, so each assertion sees one
 * step, and m_log holds every request the store heard so tests can check query parameters.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The other version's pages, reached by their URIs and by their app-bar links, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class OldVersionPagesTests : StoreSession
    {
        [Fact]
        public void TheOldHubsCategoryTabBrowsesTheCategoriesToTheirApps()
        {
            using (Phone phone = StartOnHub())
            {
                // 全部游戏 is the old hub's games tab; the wait gives its category list time to fill
                // before the screen is printed.
                string games = Run(phone, "go /MainPage.xaml", "wait 1", "tap 全部游戏", "wait 1", "screen");
                // Each game category must show its name and then, on the next line indented by 18
                // spaces, the count of game apps with that category id; for example two games in
                // category 103 would give "有 2 个应用".
                foreach (JsonElement category in m_data.GetProperty("categories").GetProperty("games").EnumerateArray())
                    Assert.Contains("TextBlock \"" + category.GetProperty("name").GetString() + "\"\n" + new string(' ', 18) + "TextBlock \"有 "
                        + Apps(true).Count(a => a.GetProperty("category").GetInt32() == category.GetProperty("id").GetInt32()) + " 个应用\"", games);
                Assert.Contains("application bar: 返回 | 搜索", games); // the sub page's back button
                // Tapping a category navigates with its id as SearchKey and its name as Title,
                // here 103 and 休闲益智.
                Assert.Contains("page /ApplicationDisplayPage.xaml?SearchKey=103&Title=休闲益智", Run(phone, "tap 休闲益智", "wait 1", "screen"));
                // back leaves the category list for the games tab, whose 返回 app-bar button then
                // returns to the hub's first tab with its own two-button bar.
                string first = Run(phone, "back", "wait 0.5", "appbar 返回", "wait 0.5", "screen");
                Assert.Contains("TextBlock \"全部应用\"", first);
                Assert.Contains("application bar: 搜索 | 设置", first);
            }
        }

        [Fact]
        public void TheOldHubsTabsListTheNewestTheRecommendedAndTheRanking()
        {
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "go /MainPage.xaml", "wait 1", "select pivot 3", "wait 1", "screen");
                // The newest tab must equal the non-game apps sorted by date, newest first, with
                // ties broken by the higher id, cut to ten; Section limits the names to that pivot
                // item, ending where the next one begins.
                Assert.Equal(Apps(false).OrderByDescending(a => a.GetProperty("date").GetString()).ThenByDescending(a => a.GetProperty("id").GetInt32()).Take(10).Select(Name), Names(Section(screen, "PivotItem \"最新分享\"", "PivotItem \"精品聚焦\"")));
                // The ranking is the ten non-game apps with the most downloads; its section runs
                // to the app bar because it is the last pivot item.
                Assert.Equal(Apps(false).OrderByDescending(a => a.GetProperty("downloads").GetInt32()).Take(10).Select(Name), Names(Section(screen, "PivotItem \"排行榜\"", "application bar")));
                // Only that the recommended tab lists something is checked, not which apps it
                // lists.
                Assert.NotEmpty(Names(Section(screen, "PivotItem \"精品聚焦\"", "PivotItem \"排行榜\"")));
                // Each of these three type values must appear in at least one request in the
                // store's log.
                foreach (string type in new[] { "type=2&", "type=8&", "type=3&" }) Assert.Contains(type, m_log.ToString());
            }
        }

        [Fact]
        public void TheOldHubsMenusReachTheOtherPagesAndBackAsksBeforeExit()
        {
            using (Phone phone = StartOnHub())
            {
                Run(phone, "wait 8", "go /MainPage.xaml", "wait 1"); // the config is settled: the store's answer 7 s after the start, or the one the last test's app saved here
                // Each app-bar item must open its page; the trailing newline makes the URI match
                // exactly, and About's forum address comes escaped from the same Config the app
                // uses. The back inside Run returns to the hub before the next item.
                foreach (var item in new[] { new[] { "搜索", "/SearchPage.xaml" }, new[] { "设置", "/SettingPage.xaml" }, new[] { "猜你喜欢", "/GuessLike.xaml" }, new[] { "更新", "/UpdatePage.xaml" },
                    new[] { "关于", "/AboutPage.xaml?bbs=" + Uri.EscapeDataString(Config.Instance().GetBbsURL()) } })
                    Assert.Contains("page " + item[1] + "\n", Run(phone, "appbar " + item[0], "wait 0.5", "screen", "back", "wait 0.5"));
                Assert.Contains("[phone] MessageBox WP7应用汇: 确定要退出吗？", Run(phone, "back"));
                Assert.Contains("page /MainPage.xaml", Run(phone, "cancel", "screen"));
                // After the confirmation the app does not close but lands on the newer hub under
                // /Views/.
                Assert.Contains("page /Views/MainPage.xaml", Run(phone, "back", "ok", "wait 0.5", "screen"));
            }
        }

        [Fact]
        public void TheOldSearchPageListsTheStoresMatchesAndOpensTheirDetail()
        {
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "go /SearchPage.xaml", "wait 0.5", "type textBox 地铁", "enter textBox", "wait 1.5", "screen");
                // The search goes out as a type=7 request to api_getresource_30.php, with the
                // typed text percent-encoded as UTF-8.
                Assert.Contains("search=%E5%9C%B0%E9%93%81", Regex.Match(m_log.ToString(), "api_getresource_30.php[^ ]*type=7[^ ]*").Value);
                Assert.Equal(new[] { "地铁导航" }, Names(screen));
                Assert.Contains("#title \"地铁导航\"", Run(phone, "tap 地铁导航", "wait 1", "screen"));
            }
        }

        [Fact]
        public void TheOldCategoryAndGuessPagesListTheStoresApps()
        {
            string[] category = Apps(true).Where(a => a.GetProperty("category").GetInt32() == 103).OrderByDescending(a => a.GetProperty("downloads").GetInt32()).Select(Name).Take(10).ToArray();
            string[] guessed = Apps(false).Concat(Apps(true)).OrderByDescending(a => a.GetProperty("rating").GetInt32()).ThenByDescending(a => a.GetProperty("downloads").GetInt32()).Take(10).Select(Name).ToArray();
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "go /ApplicationDisplayPage.xaml?SearchKey=103&Title=休闲益智", "wait 1.5", "screen");
                Assert.Contains("#textTitle \"休闲益智\"", screen);
                Assert.Equal(category, Names(screen));
                Assert.Equal(guessed, Names(Run(phone, "go /GuessLike.xaml", "wait 1.5", "screen")));
                // The guess list is fetched by a type=10 request whose search parameter is this
                // user's id.
                Assert.Contains("search=" + Config.Instance().GetUserID(), Regex.Match(m_log.ToString(), "api_getresource_30.php[^ ]*type=10[^ ]*").Value);
            }
        }

        [Fact]
        public void TheOldUpdateAndAboutPagesShowTheStoresUpdateAndForum()
        {
            using (Phone phone = StartOnHub())
            {
                string update = Run(phone, "go /SearchPage.xaml", "wait 0.5", "appbar 更新", "wait 0.5", "screen");
                // The update page lists the store's title, the version and each change note in
                // this order, with any whitespace between them.
                Assert.Matches("#Title \"应用商店 1.1\"\\s+TextBlock \"版本:\"\\s+TextBlock #Version \"1.1.0.0\"\\s+ListBox #listBox\\s+ListBoxItem \"新增限时免费\"\\s+ListBoxItem \"修复若干问题\"", update);
                Assert.Contains("[phone] MarketplaceDetailTask Applications " + m_data.GetProperty("update").GetProperty("appid").GetString(), Run(phone, "tap button1"));
                string about = Run(phone, "back", "wait 0.5", "appbar 关于", "wait 0.5", "screen");
                Assert.Contains("#Version \"1.0.0.0\"", about);
                Assert.Contains("[phone] WebBrowserTask http://weibo.com/example-author", Run(phone, "tap hyperlinkButton1"));
                Assert.DoesNotContain("论坛", Run(phone, "go /AboutPage.xaml?bbs=", "wait 0.5", "screen")); // no forum address before the config comes
                Assert.Contains("#hyperlinkButtonBbs \"http://forum.example\"", Run(phone, "go /AboutPage.xaml?bbs=http://forum.example", "wait 0.5", "screen"));
            }
        }

        [Fact]
        public void TheOldSettingPageShowsAndSetsTheSettings()
        {
            using (Phone phone = StartOnHub())
            {
                Assert.Contains("#radioButton4 \"全部 [x]\"", Run(phone, "go /SettingPage.xaml", "wait 0.5", "screen"));
                Run(phone, "tap radioButton3", "back", "wait 1");
                Assert.Contains("config/resource_free.xml", m_log.ToString()); // the hub follows
            }
            // Restart does not clear the isolated store, so the choice written by the first run is
            // what the second start reads back.
            Restart();
            using (Phone phone = StartOnHub())
                Assert.Contains("#radioButton3 \"仅免费 [x]\"", Run(phone, "go /SettingPage.xaml", "wait 0.5", "screen"));
        }
    }
}
