/*
 * Checks the topic and first-release pages against the topics in data.json while the store runs
 * beside the phone. Topic finds a topic by its name, and AppName finds an app's name by id in
 * either list; First throws if nothing matches, which fails the test. Screens are matched with
 * regexes, so each expected line must follow the one before it with only whitespace between them.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>Topics and first releases, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class SubjectTests : StoreSession
    {
        JsonElement Topic(string name) { return m_data.GetProperty("topics").EnumerateArray().First(t => t.GetProperty("name").GetString() == name); }

        string AppName(int id) { return Name(Apps(false).Concat(Apps(true)).First(a => a.GetProperty("id").GetInt32() == id)); }

        [Fact]
        public void TheTopicPageOpensOnThePivotItemItsQueryNames()
        {
            using (Phone phone = StartOnHub())
            {
                // pivotItemSelectIndex=2 opens the page on the 游戏 item, which must show every game
                // topic as its image, name and date in that order.
                string games = Run(phone, "go /SubjectPage.xaml?pivotItemSelectIndex=2", "wait 1", "screen");
                Assert.Contains("PivotItem #gameitem \"游戏\" (in view)", games);
                foreach (JsonElement t in m_data.GetProperty("topics").EnumerateArray().Where(t => t.GetProperty("game").GetBoolean()))
                    Assert.Matches("Image \"[^\"]*/subjectimg/" + t.GetProperty("image").GetString() + "\"\\s+TextBlock #subjectname \"" + t.GetProperty("name").GetString() + "\"\\s+TextBlock \"" + t.GetProperty("date").GetString() + "\"", games);
                // Without the query the page opens on the 首发 item.
                string releases = Run(phone, "back", "go /SubjectPage.xaml", "wait 1", "screen");
                Assert.Contains("PivotItem #shoufaitem \"首发\" (in view)", releases);
                Assert.Matches("Image \"[^\"]*/shoufasubjectimg/shoufa1.png\"\\s+TextBlock #subjectname \"首发：菜谱大全\"\\s+TextBlock \"2012-05-06\"", releases);
            }
        }

        [Fact]
        public void ATopicShowsItsTitleDescriptionAndExactlyItsApps()
        {
            JsonElement topic = Topic("出行必备");
            using (Phone phone = StartOnHub())
            {
                // Index 1 opens a pivot item that holds 出行必备, and tapping that entry opens the
                // topic.
                string screen = Run(phone, "go /SubjectPage.xaml?pivotItemSelectIndex=1", "wait 1", "tap 出行必备", "wait 1", "screen");
                Assert.Contains("TextBlock #name \"出行必备\"", screen);
                Assert.Contains("TextBlock #textDesc \"" + topic.GetProperty("info").GetString() + "\"", screen);
                // App names are read from the TextBlocks that directly follow softimg icon images.
                string[] shown = Regex.Matches(screen, "softimg/icon\\d+.png\"\\s+TextBlock \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
                // The topic must list exactly the apps whose ids it names, in that order.
                Assert.Equal(topic.GetProperty("apps").EnumerateArray().Select(a => AppName(a.GetInt32())), shown);
                Assert.Contains("#title \"" + shown[0] + "\"", Run(phone, "tap " + shown[0], "wait 1", "screen"));
            }
        }

        [Fact]
        public void AFirstReleaseShowsItsAppAndDescriptionAndItsActionsWork()
        {
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "go /SubjectPage.xaml", "wait 1", "tap 首发：菜谱大全", "wait 1", "screen");
                // The first release shows the app's name, then 厨房小站, then its version and size, in
                // that order.
                Assert.Matches("TextBlock #name \"菜谱大全\"\\s+TextBlock \"厨房小站\"\\s+TextBlock \"版本：V1.4\"\\s+TextBlock #size \"19.2 MB\"", screen);
                Assert.Matches("RichTextBox #RichTextBox\\s+TextBlock \"上千道家常菜\"\\s+Image \"[^\"]*/shoufasubjectimg/sf1_1.png\"\\s+TextBlock \"一步一图，跟着做就会。\"", screen);
                // The ImageButton launches the marketplace detail for this release's app id.
                Assert.Contains("[phone] MarketplaceDetailTask Applications 119a72d1-74c9-df6a-cc01-1cdd9474031b", Run(phone, "tap ImageButton"));
                // Tapping 厨房小站 opens the detail page for 菜谱大全.
                Assert.Contains("#title \"菜谱大全\"", Run(phone, "tap 厨房小站", "wait 1", "screen"));
            }
        }

        [Fact]
        public void TheHubsTopicLinksOpenTheSamePages()
        {
            using (Phone phone = StartOnHub())
            {
                Assert.Contains("page /SubjectResourcePage.xaml?name=出行必备&", Run(phone, "tap 出行必备", "wait 1", "screen"));
                // 更多.. on the hub opens the topic page on its 应用 item.
                Assert.Contains("PivotItem #appitem \"应用\" (in view)", Run(phone, "back", "wait 1", "tap 更多..", "wait 1", "screen"));
            }
        }

        [Fact]
        public void TheTopicPagesAppBarsOpenSearchAndSettings()
        {
            using (Phone phone = StartOnHub())
            {
                // Each page's app bar must open search and settings; the back after each returns
                // to that page, and the final back leaves it before the next go.
                foreach (string page in new[] { "/SubjectPage.xaml", "/SubjectResourcePage.xaml?name=出行必备&date=2012-05-03&viewnum=1&id=7&desc=x", "/Views/NewestAppPageView.xaml?name=x&id=119a72d1-74c9-df6a-cc01-1cdd9474031b" })
                {
                    Assert.Contains("page /Views/SearchPage.xaml", Run(phone, "go " + page, "wait 0.5", "appbar 搜索", "wait 0.5", "screen"));
                    Assert.Contains("page /Views/SettingPage.xaml", Run(phone, "back", "wait 0.5", "appbar 设置", "wait 0.5", "screen"));
                    Run(phone, "back", "wait 0.5");
                }
            }
        }
    }
}
