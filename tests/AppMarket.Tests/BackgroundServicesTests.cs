/*
 * Drives the app through one or more starts on the hub and checks what it does without being
 * asked: the requests it sends, counted in m_log, and what it leaves in isolated storage and
 * settings. Restart sits between starts, so a later start sees only what an earlier one saved.
 * That is how these tests show that the user id, the config, a crash report and a session's taps
 * outlive the process. The waits give background requests time to land before the log is read.
 */
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>What the app does by itself from its start and close, seen at the store and in its storage.</summary>
    [Collection("isolated storage")]
    public class BackgroundServicesTests : StoreSession
    {
        /// <summary>
        /// Counts the non-overlapping occurrences of the request text in the whole log.
        /// Regex.Escape makes '?', '.' and '&amp;' match literally, so the argument can be pasted
        /// straight from a URL.
        /// </summary>
        int Count(string request) { return Regex.Matches(m_log.ToString(), Regex.Escape(request)).Count; }

        [Fact]
        public void TheUserIdIsKeptTheConfigFetchedOnceInThreeDaysAndThePushChannelRegistered()
        {
            using (Phone phone = StartOnHub()) Run(phone, "wait 8");
            string uid = Config.Instance().GetUserID();
            // The first start must fetch the config exactly once and send its version with the
            // request.
            Assert.Equal(1, Count("guesslike.php?version=1.0.0.0"));
            Restart();
            using (Phone phone = StartOnHub()) Run(phone, "wait 8");
            // Without the version suffix this matches any config request, so a count still at 1
            // proves the second start, well inside three days, fetched nothing.
            Assert.Equal(1, Count("guesslike.php"));
            Assert.Equal(m_data.GetProperty("bbspath").GetString(), Config.Instance().GetBbsURL()); // from the config the first start saved
            // uid was read after the first start and still matches both registrations, so the id
            // is kept rather than made anew; the count of 2 means the channel is registered on
            // every start.
            Assert.Equal(2, Count("notification.php?uid=" + uid + "&uri=" + Uri.EscapeDataString("http://push.phone.invalid/channel/")));
        }

        [Fact]
        public void TheStoresNewerVersionIsKeptAsTheUpdate()
        {
            using (Phone phone = StartOnHub()) Run(phone, "wait 1");
            Assert.Equal(1, Count("api.php?optype=4&version=1.0.0.0"));
            Assert.True(Update.Instance().HasUpdate());
            Assert.Equal(m_data.GetProperty("update").GetProperty("title").GetString(), Update.Instance().GetUpdateInfo().title);
        }

        [Fact]
        public void ACrashIsSentOnTheNextStartOnce()
        {
            // A detail page with an unusable guid makes the app stop, and Run's output reports it.
            using (Phone phone = StartOnHub())
                Assert.Contains("the app stopped", Run(phone, "go /Views/ResourceDetailPage.xaml?guid=x", "wait 0.5"));
            // Two later starts: the first sends the saved crash and the second must find nothing
            // left to send.
            for (int start = 0; start < 2; start++)
            {
                Restart();
                using (Phone phone = StartOnHub()) Run(phone, "wait 4");
            }
            Assert.Equal(1, Count("POST api.appstore.example/myapp/api.php?optype=5&version=1.0.0.0 -> 200"));
        }

        [Fact]
        public void TheLastSessionsTapsAndStayAreSentWithVersionAndUser()
        {
            // The tap on Note Pad and the time spent before Back make up the session's statistics.
            using (Phone phone = StartOnHub()) Run(phone, "tap Note Pad", "wait 1", "back", "wait 1");
            string uid = Config.Instance().GetUserID();
            Assert.Equal(0, Count("clickapi.php"));
            Restart();
            using (Phone phone = StartOnHub()) Run(phone, "wait 5");
            // tacl1019=1 is the single tap and time is the stay. The trailing space ends the
            // match, so the uid must be exactly the kept one.
            Assert.Matches("clickapi.php\\?tacl1019=1&time=\\d+&ver=1.0.0.0&uid=" + uid + " ", m_log.ToString());
        }

        [Fact]
        public void TheMainTileShowsTheFirstReviewTheImagesAreClearedAndTheTileImagesSavedOnClosing()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // A stale file in the image folder, to be removed when the app closes.
            store.CreateDirectory("image");
            store.CreateFile("image/old.png").Close();
            using (Phone phone = StartOnHub())
            {
                Assert.Contains("[phone] tile updated:  count= back= " + m_data.GetProperty("reviews")[0].GetProperty("title").GetString() + " -> /", m_seen.ToString());
                Run(phone, "tap 全部应用", "wait 1", "back", "wait 1.5"); // the category page gives the tile of all apps its picture
            }
            Assert.False(store.FileExists("image/old.png"));
            // Reloads the settings from disk, so the value read back is the one the closing app
            // saved and not one held in memory.
            IsolatedStore.ForgetSettings();
            // The clear-images marker is a day stamp, year*366 + month*31 + day, so it changes
            // once per calendar day.
            Assert.Equal(DateTime.Now.Year * 366 + DateTime.Now.Month * 31 + DateTime.Now.Day, (long)IsolatedStorageSettings.ApplicationSettings["clearimages"]);
            Assert.True(store.FileExists("TileImages/20.jpg"));
        }
    }
}
