/*
 * Opens the news page directly and checks it against m_data's news items, newest id first. It
 * checks the paged list, one item's body and the app bar's Back and settings buttons. The list
 * titles are read from the screen dump with the listed helper.
 */
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>The other version's news page, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class NewsTests : StoreSession
    {
        [Fact]
        public void TheNewsPageListsTheNewsPagesOnAndShowsAnItemsBody()
        {
            // Expected order: news sorted by id with the highest first.
            string[] titles = m_data.GetProperty("news").EnumerateArray().OrderByDescending(n => n.GetProperty("id").GetInt32()).Select(n => n.GetProperty("title").GetString()).ToArray();
            // Takes the first TextBlock text of each list item, which is its title.
            Func<string, string[]> listed = screen => Regex.Matches(screen, "ListBoxItem\\s+TextBlock \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
            using (Phone phone = StartOnHub())
            {
                // The first page shows 20 titles.
                Assert.Equal(titles.Take(20), listed(Run(phone, "go /WP7NewsPage.xaml", "wait 1", "screen")));
                // Scrolling the list box loads the rest.
                Assert.Equal(titles, listed(Run(phone, "scroll listBox", "wait 1", "screen")));
                string body = Run(phone, "tap " + titles[1], "wait 1", "screen");
                Assert.Contains("#textTitle \"" + titles[1] + "\"", body);
                // The body shown is the data's text for the tapped title.
                Assert.Contains("RichTextBox #richTextBox1 \"" + m_data.GetProperty("news").EnumerateArray().First(n => n.GetProperty("title").GetString() == titles[1]).GetProperty("text").GetString() + "\"", body);
                Assert.Equal(titles, listed(Run(phone, "appbar 返回", "wait 0.5", "screen"))); // back to the list, not out of the page
                Assert.Contains("page /SettingPage.xaml", Run(phone, "appbar 设置", "wait 0.5", "screen"));
            }
        }
    }
}
