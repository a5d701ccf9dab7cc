using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The app against the store replacement, started in-process on a free loopback port.</summary>
    [Collection("isolated storage")]
    public class MarketServerTests : IDisposable
    {
        readonly WebApplication m_server;
        readonly string m_url;
        readonly JsonElement m_data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).RootElement;

        public MarketServerTests()
        {
            m_server = MarketServer.Program.Start(0, Path.Combine(AppContext.BaseDirectory, "data.json"), TextWriter.Null);
            m_url = m_server.Urls.First();
            WebRequest.DefaultWebProxy = new WebProxy(m_url); // the app's http_proxy setting
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = null;
            m_server.StopAsync().Wait();
        }

        [Fact]
        public void TheHubShowsTheStoresListsReviewsWithCommentCountsAndTheNewestFirstRelease()
        {
            IsolatedStore.UseFresh();
            JsonElement[] apps = m_data.GetProperty("apps").EnumerateArray().Where(a => !a.GetProperty("game").GetBoolean()).ToArray();
            string mostDownloaded = apps.OrderByDescending(a => a.GetProperty("downloads").GetInt32()).First().GetProperty("name").GetString();
            string newest = apps.OrderByDescending(a => a.GetProperty("date").GetString()).First().GetProperty("name").GetString();
            var output = new StringWriter();
            string screen = "";
            using (var phone = new Phone(output))
            {
                phone.Start(() => new App(), AppContext.BaseDirectory);
                phone.Execute("tap 开始使用");
                for (int i = 0; i < 20 && !screen.Contains("TextBlock \"3\""); i++)
                {
                    output.GetStringBuilder().Clear();
                    phone.Execute("wait 0.5");
                    phone.Execute("screen");
                    screen = output.ToString();
                }
            }
            Assert.True(Update.Instance().HasUpdate()); // the app sent its version 1.0.0.0
            Assert.Contains("#appname \"" + mostDownloaded + "\"", screen);
            Assert.Contains("#appname \"" + newest + "\"", screen);
            Assert.Matches("TextBlock \"评测：地铁导航\"\\s+TextBlock \"2012-05-05\"\\s+TextBlock \"3\"", screen); // three comments on review 42
            Assert.Matches("#appname \"菜谱大全\"\\s+TextBlock \"首发\"", screen); // the newest first release heads the recommend list
        }

        [Fact]
        public void TheUpdateAnswerOffersANewerVersionOnly()
        {
            using (var client = new WebClient { Proxy = new WebProxy(m_url) })
            {
                string older = client.DownloadString("http://sj.appstore.example/myapp/api.php?optype=4&version=1.0.0.0");
                string same = client.DownloadString("http://sj.appstore.example/myapp/api.php?optype=4&version=" + m_data.GetProperty("update").GetProperty("version").GetString());
                Assert.Contains("\"update\":1", older);
                Assert.Contains("\"version\":\"1.1.0.0\"", older);
                Assert.Equal("{\"errcode\":0,\"update\":0}", same);
            }
        }
    }
}
