/*
 * Tests the app detail page, mostly opened by tapping Note Pad in the hub's hot list: the
 * catalogue fields it shows, screenshots, related apps, the download and app-bar actions, Back,
 * and an unknown id. Shown text is compared with the screen dump, and calls to phone tasks with
 * the lines Run returns. One test also reads m_log to check which locale catalogues were asked for
 * an app.
 */
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The app detail page, opened from the hub's hot list, with the catalogue in the store replacement.</summary>
    [Collection("isolated storage")]
    public class DetailPageTests : StoreSession
    {
        const string NotePad = "c59db916-5b0e-e76f-2ac3-4446e883a1d4";

        /// <summary>
        /// Opens the detail page from the hub's hot list; the caller disposes of the phone.
        /// </summary>
        Phone OpenNotePad()
        {
            Phone phone = StartOnHub();
            Run(phone, "tap Note Pad", "wait 1");
            return phone;
        }

        [Fact]
        public void TheDetailShowsTheCataloguesTextFromTheFirstLocaleThatHoldsTheApp()
        {
            using (Phone phone = OpenNotePad())
            {
                string screen = Run(phone, "screen");
                // Title, publisher, price, version, size and description as shown, each with its
                // label text.
                foreach (string shown in new[] { "#title \"Note Pad\"", "#publisher \"开发商：Blue Leaf\"", "#price \"免费\"", "#version \"版本号:v1.8\"", "#size \"21.9 MB\"", "#comment \"Note Pad：Blue Leaf出品，简单好用。" })
                    Assert.Contains(shown, screen);
                // The icon comes from the en-us catalogue.
                Assert.Contains("v3.2/en-us/image/icon1019", screen);
                // Opened directly by guid, because this app is not in the hub's lists.
                string go = Run(phone, "go /Views/ResourceDetailPage.xaml?guid=04fcd555-5daf-106d-b8de-e081179a071e&appname=围棋入门", "wait 1", "screen");
                Assert.Contains("#title \"围棋入门\"", go); // found in zh-hk only, the last locale asked
            }
            // Each earlier locale answered 200 with no body, and the page still found the app in
            // the last locale.
            foreach (string locale in new[] { "zh-cn", "en-us", "zh-tw" })
                Assert.Contains("GET catalog.zune.net/v3.2/" + locale + "/apps/04fcd555-5daf-106d-b8de-e081179a071e?clientType=WinMobile%207.1 -> 200 (0 bytes)", m_log.ToString());
        }

        [Fact]
        public void TappingAScreenshotShowsItAndBackReturns()
        {
            using (Phone phone = OpenNotePad())
            {
                // Pivot 1 holds the screenshots, and tapping the second one opens the screenshot
                // page.
                string screen = Run(phone, "select pivot 1", "tap image2", "wait 0.5", "screen");
                Assert.Contains("page /Views/ScreenPage.xaml", screen);
                // The screenshot page opens at the tapped shot.
                Assert.Matches("PivotItem \\(in view\\)\\s+Image \"[^\"]*/image/shot1019_2\\?", screen);
                Assert.Contains("page /Views/ResourceDetailPage.xaml?guid=" + NotePad, Run(phone, "back", "wait 0.5", "screen"));
            }
        }

        [Fact]
        public void TheRelatedTabListsTheOtherAppsOfTheCategoryAndOpensThem()
        {
            // Every other app in Note Pad's category 202.
            string[] sameCategory = Apps(false).Where(a => a.GetProperty("category").GetInt32() == 202 && Name(a) != "Note Pad").Select(Name).ToArray();
            using (Phone phone = OpenNotePad())
            {
                string related = Section(Run(phone, "select pivot 3", "wait 1", "screen"), "recommentItem", "application bar");
                // Both sides are sorted, so only the set of names is compared and not their order.
                Assert.Equal(sameCategory.OrderBy(n => n), Names(related).OrderBy(n => n));
                Assert.Contains("#title \"单位换算\"", Run(phone, "tap 单位换算", "wait 1", "screen"));
            }
        }

        [Fact]
        public void DownloadLaunchesTheStoresDetailTaskForTheApp()
        {
            using (Phone phone = OpenNotePad())
                Assert.Contains("[phone] MarketplaceDetailTask Applications " + NotePad, Run(phone, "tap 下载"));
        }

        [Fact]
        public void TheAppBarOpensSearchAndSettingsSwitchesTheModeAndChecksForUpdates()
        {
            using (Phone phone = OpenNotePad())
            {
                Assert.Contains("page /Views/SearchPage.xaml", Run(phone, "appbar 搜索", "wait 0.5", "screen"));
                Assert.Contains("page /Views/SettingPage.xaml", Run(phone, "back", "appbar 设置", "wait 0.5", "screen"));
                // After switching to night, the app bar's last item offers day mode.
                Assert.Contains("application bar: 评论 | 搜索 | 设置 | 日间模式", Run(phone, "back", "appbar 夜间模式", "screen"));
                // The mode is saved in ThemeSettings, and IsDay reports it as the string "Night".
                Assert.Equal("Night", AppMarket.Helpers.ThemeSettings.IsDay());
                Assert.Contains("[phone] MarketplaceDetailTask Applications 00000000-0000-0000-0000-000000000000", Run(phone, "appbar 检查更新"));
            }
        }

        [Fact]
        public void BackReturnsToTheHub()
        {
            using (Phone phone = OpenNotePad())
                Assert.Contains("page /Views/MainPage.xaml", Run(phone, "back", "wait 1", "screen"));
        }

        [Fact]
        public void AnUnknownAppShowsTheErrorPanel()
        {
            using (Phone phone = StartOnHub())
            {
                // The catalogue doesn't know this id, so the page shows its network error link.
                string screen = Run(phone, "go /Views/ResourceDetailPage.xaml?guid=11111111-2222-3333-4444-555555555555&appname=X", "wait 1", "screen");
                Assert.Contains("HyperlinkButton #setNet \"点击查看手机网络\"", screen);
                // The app keeps running.
                Assert.False(phone.Closed);
            }
        }
    }
}
