using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The app against the store replacement, started in-process on a free loopback port.</summary>
    [Collection("isolated storage")]
    public class MarketServerTests : StoreSession
    {
        [Fact]
        public void TheHubShowsTheStoresListsAndReviewsWithCommentCounts()
        {
            string mostDownloaded = Name(Apps(false).OrderByDescending(a => a.GetProperty("downloads").GetInt32()).First());
            string newest = Name(Apps(false).OrderByDescending(a => a.GetProperty("date").GetString()).First());
            string screen;
            using (Phone phone = StartOnHub())
                screen = Run(phone, "wait 1", "screen");
            Assert.True(Update.Instance().HasUpdate()); // the app sent its version 1.0.0.0
            Assert.Contains("#appname \"" + mostDownloaded + "\"", screen);
            Assert.Contains("#appname \"" + newest + "\"", screen);
            Assert.Matches("TextBlock \"评测：地铁导航\"\\s+TextBlock \"2012-05-05\"\\s+TextBlock \"3\"", screen); // three comments on review 42
        }
    }
}
