/*
 * Checks the hub's hot, new and recommended lists, the switch between apps and games, paging on
 * scroll, the cache used when the store is down, and the entries of the "more" item. Expected hot
 * lists come from m_data sorted by downloads. Section cuts the screen dump between two pivot item
 * names, and Names pulls the app names from that part. The paging test then counts the list
 * requests in m_log.
 */
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The hub's hot, new and recommended lists and its "more" item, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class HubListTests : StoreSession
    {
        /// <summary>
        /// Names of all apps or all games, most downloaded first, which is the order the hot list
        /// is expected to show.
        /// </summary>
        string[] ByDownloads(bool game) { return Apps(game).OrderByDescending(a => a.GetProperty("downloads").GetInt32()).Select(Name).ToArray(); }

        [Fact]
        public void TheListsShowAppsAndTheSwitchShowsGames()
        {
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "screen");
                Assert.Equal(ByDownloads(false).Take(10), Names(Section(screen, "HotItem", "NewestItem")));
                // Only the size of the newest list is checked, not which apps are in it.
                Assert.Equal(10, Names(Section(screen, "NewestItem", "RecommendItem")).Length);
                Assert.Contains("#appname", Section(screen, "RecommendItem", "EvaluationItem"));
                // The game button swaps every list over to games.
                screen = Run(phone, "tap /Images/Day/gamebtn.png", "wait 0.5", "screen");
                Assert.Equal(ByDownloads(true).Take(10), Names(Section(screen, "HotItem", "NewestItem")));
                // Each name in the games' newest list must be a game.
                Assert.All(Names(Section(screen, "NewestItem", "RecommendItem")), n => Assert.Contains(n, Apps(true).Select(Name)));
            }
        }

        [Fact]
        public void ScrollingToTheEndAppendsTheNextPageAndTheLastPageStopsAsking()
        {
            using (Phone phone = StartOnHub())
            {
                // Scrolling to Note Pad, at the end of the first page, loads the second page.
                string screen = Run(phone, "scroll Note Pad", "wait 1", "screen");
                Assert.Equal(ByDownloads(false), Names(Section(screen, "HotItem", "NewestItem"))); // all 20 apps, each once
                // No loading placeholder is left at the end of the list.
                Assert.DoesNotContain("ResourceLoading", Section(screen, "HotItem", "NewestItem"));
                // A second scroll at the end of the last page must not send another request.
                Run(phone, "scroll Note Pad", "wait 1");
            }
            // Exactly one request for the second page, index 10 and count 10.
            Assert.Single(Regex.Matches(m_log.ToString(), "api_getresource_30.php\\?[^ ]*type=3&free=0&index=10&count=10"));
            // This is the only request of this kind, so the first page came by another request and
            // the last scroll asked for nothing.
            Assert.Single(Regex.Matches(m_log.ToString(), "api_getresource_30.php"));
        }

        [Fact]
        public void AListShownOnceComesBackWhenTheStoreIsUnreachableWithTheNewestFirstReleaseAtTheTop()
        {
            // Opening the hub once is enough for the lists and the first release to be cached.
            using (Phone phone = StartOnHub()) { }
            m_server.StopAsync().Wait();
            Restart();
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "screen");
                Assert.Equal(ByDownloads(false).Take(10), Names(Section(screen, "HotItem", "NewestItem")));
                // from the caches the app waits for both the lists and the newest first release, which heads the recommend list
                Assert.Matches("#appname \"菜谱大全\"\\s+TextBlock \"首发\"", Section(screen, "RecommendItem", "EvaluationItem"));
            }
        }

        [Fact]
        public void TappingAnAppOpensItsDetailPage()
        {
            // The detail page gets Note Pad's guid followed by more query parameters.
            using (Phone phone = StartOnHub())
                Assert.Contains("page /Views/ResourceDetailPage.xaml?guid=c59db916-5b0e-e76f-2ac3-4446e883a1d4&", Run(phone, "tap Note Pad", "wait 0.5", "screen"));
        }

        [Fact]
        public void TheMoreItemsEntriesLaunchTheirTasksAndTheAboutPage()
        {
            using (Phone phone = StartOnHub())
            {
                // Each entry starts its phone task, or opens the about page.
                Assert.Contains("[phone] MarketplaceReviewTask", Run(phone, "tap 评分"));
                Assert.Contains("[phone] EmailComposeTask to=feedback@appstore-sample.example subject=示例应用 意见反馈", Run(phone, "tap 反馈"));
                Assert.Contains("[phone] WebBrowserTask http://weibo.com/sampleaccount", Run(phone, "tap 新浪微博"));
                Assert.Contains("[phone] WebBrowserTask http://t.qq.com/sampleaccount", Run(phone, "tap 腾讯微博"));
                Assert.Contains("[phone] WebBrowserTask http://forum.example", Run(phone, "tap 论坛"));
                Assert.Contains("page /Views/AboutPage.xaml", Run(phone, "tap 关于", "wait 0.5", "screen"));
            }
        }
    }
}
