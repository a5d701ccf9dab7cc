/*
 * Checks the limited-time free page, guess you like with its start tile, and a review page against
 * data.json while the store runs beside the phone. App finds an app by id across the game and
 * non-game lists.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>Limited-time free, guess you like and the reviews, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class XianShiGuessAndReviewTests : StoreSession
    {
        JsonElement App(int id) { return Apps(false).Concat(Apps(true)).First(a => a.GetProperty("id").GetInt32() == id); }

        [Fact]
        public void LimitedFreeListsTheAppsWithTheirOldPricesAndOpensThem()
        {
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "tap 限时免费", "wait 1", "screen");
                foreach (JsonElement free in m_data.GetProperty("limitedFree").EnumerateArray())
                {
                    JsonElement app = App(free.GetProperty("app").GetInt32());
                    // Each limited-free entry shows the app's name, an empty TextBlock and its
                    // note followed by the old price; the price goes through Regex.Escape so any
                    // characters in it are matched literally.
                    Assert.Matches("TextBlock \"" + Name(app) + "\"\\s+TextBlock \"\"\\s+TextBlock \"" + free.GetProperty("note").GetString() + "（原价" + Regex.Escape(app.GetProperty("price").GetString()) + "）\"", screen);
                }
                string first = Name(App(m_data.GetProperty("limitedFree")[0].GetProperty("app").GetInt32()));
                Assert.Contains("#title \"" + first + "\"", Run(phone, "tap " + first, "wait 1", "screen"));
            }
        }

        [Fact]
        public void GuessYouLikeListsTheStoresListForThisUserAndPinsToStart()
        {
            // The expected list is all apps ordered by rating, then by downloads, highest first,
            // cut to ten.
            string[] recommended = Apps(false).Concat(Apps(true)).OrderByDescending(a => a.GetProperty("rating").GetInt32()).ThenByDescending(a => a.GetProperty("downloads").GetInt32()).Take(10).Select(Name).ToArray();
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "tap 猜我喜欢", "wait 1", "screen");
                Assert.Contains("page /Views/GuessLike.xaml", screen);
                Assert.Equal(recommended, Names(screen)); // a new user has tapped nothing yet
                // Pinning prints the tile's title, empty count and back texts, and the page URI
                // with id 99999998.
                Assert.Contains("[phone] tile pinned: 猜我喜欢 count= back=  -> /AppMarket;component/Views/GuessLike.xaml?id=99999998", Run(phone, "appbar 固定到开始屏幕"));
                // A second pin prints nothing about a tile.
                Assert.DoesNotContain("tile pinned", Run(phone, "appbar 固定到开始屏幕"));
            }
            // After the phone closes, the log must hold the type=10 request for ten items from
            // index 0, with this user's id as search.
            Assert.Contains("type=10&free=0&index=0&count=10&search=" + Config.Instance().GetUserID() + "&", m_log.ToString());
        }

        [Fact]
        public void AReviewShowsItsTextImageAppsAndCommentCountAndLeadsToLogin()
        {
            using (Phone phone = StartOnHub())
            {
                // Selecting panorama item 4 reaches the review link; the flick left and the wait
                // bring in the text and the comments.
                string screen = Run(phone, "select panorama 4", "tap 评测：地铁导航", "wait 1", "flick left", "wait 2", "screen");
                Assert.Contains("#viewnum \"您是第862位阅读\"", screen);
                Assert.Matches("TextBlock \"  打开就能看到线路图\"\\s+TextBlock \"0%\"\\s+Image \"\\(a picture read from a stream\\)\"\\s+TextBlock \"  换乘方案清晰。\"", screen);
                Assert.Contains("TextBlock #CommentNumsTB \"共有\"评测：地铁导航\"评论3条\"", screen);
                // Tapping the picture opens it at its full web address.
                Assert.Contains("Image #img \"http://images.market.example/myapp/config-evaluation/review42_1.jpg\"", Run(phone, "tap (a picture read from a stream)", "wait 0.5", "screen"));
                Assert.Contains("#title \"地铁导航\"", Run(phone, "back", "wait 0.5", "tap 城市出行", "wait 1", "screen"));
                Assert.Contains("page /Views/LoginView.xaml", Run(phone, "back", "wait 0.5", "appbar 发表评论", "wait 0.5", "screen"));
            }
        }
    }
}
