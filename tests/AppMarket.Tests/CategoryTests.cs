/*
 * Checks the hub's tiles, the category page and one category's paged list against m_data, which is
 * the catalogue the store replacement serves. Expected rows and names are built from that JSON and
 * looked for in the text dumps that Run returns. One test also pins a tile, and the last one stops
 * the server and restarts the app to show that the categories come back from the app's cache.
 */
using System.Text.Json;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The hub's tiles, the category page and a category's list, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class CategoryTests : StoreSession
    {
        /// <summary>
        /// Builds the screen text expected for each category of a kind: its name, then a line
        /// indented by 18 spaces, the dump's nesting, with the number of apps or games whose
        /// category equals the category's id. A category with no apps gives a count of 0.
        /// </summary>
        string[] CategoryRows(string kind)
        {
            return m_data.GetProperty("categories").GetProperty(kind).EnumerateArray()
                .Select(c => "TextBlock \"" + c.GetProperty("name").GetString() + "\"\n" + new string(' ', 18) + "TextBlock \"有 " + Apps(kind == "games").Count(a => a.GetProperty("category").GetInt32() == c.GetProperty("id").GetInt32()) + " 个应用\"").ToArray();
        }

        [Fact]
        public void EachHubTileOpensWhereItsIdSays()
        {
            using (Phone phone = StartOnHub())
            {
                // Each entry holds the tile's label, the page it must open and the pivot item that
                // must be in view. The limited-free tile opens a page without a pivot, so it
                // checks only the page.
                foreach (var tile in new[] { new[] { "全部应用", "/SecondPage.xaml?id=0", "PivotItem \"应用\" (in view)" }, new[] { "全部游戏", "/SecondPage.xaml?id=1", "PivotItem \"游戏\" (in view)" },
                    new[] { "中文经典", "/SecondPage.xaml?id=2", "PivotItem \"中文经典\" (in view)" }, new[] { "装机必备", "/SecondPage.xaml?id=3", "PivotItem \"装机必备\" (in view)" },
                    new[] { "限时免费", "/AppMarket;component/Views/XianShiView.xaml", "" }, new[] { "首发", "/SubjectPage.xaml", "PivotItem #shoufaitem \"首发\" (in view)" } })
                {
                    // The screen is dumped after the wait so the new page has loaded.
                    string screen = Run(phone, "tap " + tile[0], "wait 1", "screen");
                    Assert.Contains("page " + tile[1] + "\n", screen);
                    Assert.Contains(tile[2], screen);
                    // Back returns to the hub before the next tile, since each tap looks for its
                    // label on the current screen.
                    Run(phone, "back", "wait 0.5");
                }
                // The news tile starts the web browser task instead of opening a page.
                Assert.Contains("[phone] WebBrowserTask http://www.forum.example/forum-83-1.html", Run(phone, "tap 新闻资讯", "wait 1"));
            }
        }

        [Fact]
        public void TheCategoryPageShowsTheCategoriesWithTheirCountsAndTheTwoSpecialLists()
        {
            using (Phone phone = StartOnHub())
            {
                // Pivot 1 of the second page holds the category list and the two special lists.
                string screen = Run(phone, "tap 全部应用", "wait 1", "select pivot 1", "wait 1", "screen");
                foreach (string row in CategoryRows("apps").Concat(CategoryRows("games"))) Assert.Contains(row, screen);
                // Each special list sits between one pivot header and the next; the list under key
                // 60 is the last, so it runs to the application bar.
                foreach (var list in new[] { new { key = "61", from = "PivotItem \"中文经典\"", to = "PivotItem \"装机必备\"" }, new { key = "60", from = "PivotItem \"装机必备\"", to = "application bar" } })
                {
                    // The first id of each special list is looked up among apps and games
                    // together, and that app's name must head its section.
                    string first = Name(Apps(false).Concat(Apps(true)).First(a => a.GetProperty("id").GetInt32() == m_data.GetProperty("specialLists").GetProperty(list.key)[0].GetInt32()));
                    Assert.Equal(first, Names(Section(screen, list.from, list.to)).First());
                }
            }
        }

        [Fact]
        public void ACategoryListsOnlyItsAppsPagesOnAndOpensThem()
        {
            // The expected list: every game of category 103, most downloaded first.
            string[] category = Apps(true).Where(a => a.GetProperty("category").GetInt32() == 103).OrderByDescending(a => a.GetProperty("downloads").GetInt32()).Select(Name).ToArray();
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "tap 全部游戏", "wait 1", "tap 休闲益智", "wait 1", "screen");
                Assert.Contains("page /Views/ApplicationDisplayPage.xaml?SearchKey=103&Title=休闲益智", screen);
                // The first page shows ten.
                Assert.Equal(category.Take(10), Names(screen));
                // Scrolling to the tenth item loads the rest, so the whole category then shows in
                // order, with none missing or repeated.
                Assert.Equal(category, Names(Run(phone, "scroll " + category[9], "wait 1", "screen")));
                // The twelfth entry only exists once the second page has loaded.
                string detail = Run(phone, "tap " + category[11], "wait 1", "screen");
                Assert.Contains("#title \"" + category[11] + "\"", detail);
                // The detail title is drawn one character per TextBlock, so joining them must give
                // back the full name.
                Assert.Equal(category[11], string.Concat(System.Text.RegularExpressions.Regex.Matches(Section(detail, "#titletb", "Pivot #pivot"), "TextBlock \"(.)\"").Select(m => m.Groups[1].Value))); // its name whole, '&' and all
            }
        }

        [Fact]
        public void APinnedCategoryTileOpensItsPageAgain()
        {
            using (Phone phone = StartOnHub())
            {
                // Holding the tile offers pin to start, and choosing it pins a tile whose link
                // opens the games pivot.
                Assert.Contains("[phone] menu: 固定到开始屏幕", Run(phone, "hold 全部游戏"));
                Assert.Matches("\\[phone\\] tile pinned: 全部游戏 .* -> /AppMarket;component/SecondPage.xaml\\?id=1\n", Run(phone, "menu 固定到开始屏幕"));
                // Once pinned, the same menu item shows as off.
                Assert.Contains("[phone] menu: 固定到开始屏幕 (off)", Run(phone, "hold 全部游戏"));
                Assert.Contains("PivotItem \"游戏\" (in view)", Run(phone, "go /AppMarket;component/SecondPage.xaml?id=1", "wait 1", "screen"));
            }
        }

        [Fact]
        public void TheCategoriesComeBackFromTheCacheWhenTheStoreIsUnreachable()
        {
            // The first visit to the category page lets the app cache the categories before the
            // store goes away.
            using (Phone phone = StartOnHub()) Run(phone, "tap 全部应用", "wait 1");
            m_server.StopAsync().Wait();
            Restart();
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "tap 全部应用", "wait 1", "screen");
                foreach (string row in CategoryRows("apps")) Assert.Contains(row, screen);
            }
        }
    }
}
