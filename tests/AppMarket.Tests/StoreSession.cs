using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using WindowsPhone.Host;

namespace AppMarket.Tests
{
    /// <summary>The store replacement in-process on a free loopback port, and the app on the phone beside it.</summary>
    public abstract class StoreSession : IDisposable
    {
        protected readonly WebApplication m_server;
        protected readonly string m_url;
        protected readonly StringWriter m_log = new StringWriter();
        protected readonly StringWriter m_output = new StringWriter();
        /// <summary>All the phone printed in this test.</summary>
        protected readonly System.Text.StringBuilder m_seen = new System.Text.StringBuilder();
        protected readonly JsonElement m_data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).RootElement;

        // the app's requests finish on pool threads, which its many waiting threads would otherwise keep them from for seconds
        static StoreSession() { ThreadPool.SetMinThreads(64, 64); }

        protected StoreSession()
        {
            IsolatedStore.UseFresh();
            NewProcess();
            m_server = MarketServer.Program.Start(0, Path.Combine(AppContext.BaseDirectory, "data.json"), m_log);
            m_url = m_server.Urls.First();
            WebRequest.DefaultWebProxy = new WebProxy(m_url); // the app's http_proxy setting
        }

        /// <summary>What a new process of the app starts without: the settings read, a login, the config, the counted
        /// taps, the update answer and the icon store with the pages of the last process listening to them, and the
        /// catalogue texts the detail page keeps.</summary>
        protected static void NewProcess()
        {
            IsolatedStore.ForgetSettings();
            const System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            ((System.Collections.IDictionary)typeof(Views.ResourceDetailPage).GetField("sm_dictIDToInfo", statics).GetValue(null)).Clear();
            foreach (var single in new[] { Tuple.Create(typeof(LoginController), "sm_login"), Tuple.Create(typeof(Config), "config"), Tuple.Create(typeof(StatReport), "sm_StatReport"), Tuple.Create(typeof(Update), "sm_update") })
                single.Item1.GetField(single.Item2, statics).SetValue(null, Activator.CreateInstance(single.Item1, true));
            typeof(IconStore).GetField("s_iconStore", statics).SetValue(null, new IconStore()); // it makes its folders in this store
        }

        /// <summary>Between two starts in one test: the closed app's last requests end (its process would be gone), and
        /// the next start is a new process.</summary>
        protected void Restart()
        {
            AwaitTheLastRequests();
            NewProcess();
        }

        void AwaitTheLastRequests()
        {
            // the closed app's process is gone, and its icon timer with it: it starts no more downloads
            var timer = typeof(IconStore).GetField("m_timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ((IDisposable)timer.GetValue(IconStore.GetInstance())).Dispose();
            int quiet = 0, length = -1;
            for (int i = 0; quiet < 4 && i < 40; i++) // until the store has heard nothing for a second
            {
                Thread.Sleep(250);
                int now = m_log.ToString().Length;
                quiet = now == length ? quiet + 1 : 0;
                length = now;
            }
            Thread.Sleep(800); // and the closed app has written what they brought
        }

        public void Dispose()
        {
            AwaitTheLastRequests(); // before the next test moves the store
            WebRequest.DefaultWebProxy = null;
            m_server.StopAsync().Wait();
        }

        /// <summary>Starts the app and waits until the hub shows the store's lists.</summary>
        protected Phone StartOnHub()
        {
            var phone = new Phone(m_output);
            phone.Start(() => new App(), AppContext.BaseDirectory);
            Run(phone, "tap 开始使用");
            for (int i = 0; i < 20 && !Run(phone, "wait 0.5", "screen").Contains("#appname"); i++) { }
            return phone;
        }

        /// <summary>What the phone printed for these commands.</summary>
        protected string Run(Phone phone, params string[] commands)
        {
            m_output.GetStringBuilder().Clear();
            foreach (string c in commands) phone.Execute(c);
            m_seen.Append(m_output.ToString());
            return m_output.ToString();
        }

        /// <summary>The part of a screen from the line holding from up to the line holding to.</summary>
        protected static string Section(string screen, string from, string to)
        {
            int start = screen.IndexOf(from);
            return screen.Substring(start, screen.IndexOf(to, start) - start);
        }

        protected IEnumerable<JsonElement> Apps(bool game) { return m_data.GetProperty("apps").EnumerateArray().Where(a => a.GetProperty("game").GetBoolean() == game); }

        protected static string Name(JsonElement app) { return app.GetProperty("name").GetString(); }

        /// <summary>The names of the apps listed on a screen, in their order.</summary>
        protected static string[] Names(string screen) { return System.Text.RegularExpressions.Regex.Matches(screen, "#appname \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray(); }
    }
}
