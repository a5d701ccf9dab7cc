/*
 * Covers the comments tab, sending a comment, and the login and register pages that sending goes
 * through when the user is a guest. Tests reach the login page through OpenLogin and register with
 * Register. They check both the phone's screen and the store's own records, fetched with a
 * WebClient whose proxy sends api.example requests to the store replacement at m_url. Restart
 * checks what the login keeps across processes, including that the password is not stored as plain
 * text.
 */
using System.Text.RegularExpressions;
using WindowsPhone.Host;
using Xunit;

namespace AppMarket.Tests
{
    /// <summary>Comments on an app, and the login and register that sending needs, with the store beside the phone.</summary>
    [Collection("isolated storage")]
    public class CommentTests : StoreSession
    {
        /// <summary>
        /// Note Pad's id in the catalogue data.
        /// </summary>
        const string NotePad = "c59db916-5b0e-e76f-2ac3-4446e883a1d4";

        /// <summary>
        /// Counts the marker text that appears once in each rendered comment.
        /// </summary>
        static int Comments(string screen) { return Regex.Matches(screen, " 说道:").Count; }

        /// <summary>From the hub to Note Pad's login page, through the detail page's comment button.</summary>
        Phone OpenLogin()
        {
            Phone phone = StartOnHub();
            // As a guest, the detail page's comment button leads to the login page.
            Run(phone, "tap Note Pad", "wait 1", "appbar 评论", "wait 0.5");
            return phone;
        }

        void Register(Phone phone, string name, string password, string email)
        {
            // Pivot 1 is the register tab; the fields are filled in and then the app bar's
            // register button is tapped.
            Run(phone, "select pivot 1", "type registname " + name, "type registpassword " + password, "type email " + email, "appbar 注册", "wait 1");
        }

        [Fact]
        public void TheCommentsTabListsTheNewestFirstAndPagesOn()
        {
            // Note Pad's comment dates, sorted as strings with the newest first.
            string[] dates = m_data.GetProperty("comments").EnumerateArray().Where(c => c.GetProperty("appid").GetString() == NotePad)
                .Select(c => c.GetProperty("date").GetString()).OrderByDescending(d => d).ToArray();
            using (Phone phone = StartOnHub())
            {
                string screen = Run(phone, "tap Note Pad", "wait 1", "select pivot 2", "wait 4", "screen");
                // The tab shows a first page of 20.
                Assert.Equal(20, Comments(screen));
                // The first comment shown carries the newest date.
                Assert.Matches("说道:\"\\s+TextBlock \"" + dates[0] + "\"", screen);
                // Scrolling the canvas loads the rest, so every Note Pad comment is then shown.
                Assert.Equal(dates.Length, Comments(Run(phone, "scroll canvas", "wait 2", "screen")));
            }
        }

        [Fact]
        public void AGuestIsSentToLoginRegisteringLogsInAndTheNameIsRememberedAcrossStarts()
        {
            using (Phone phone = OpenLogin())
            {
                Assert.Contains("page /Views/LoginView.xaml?aid=" + NotePad, Run(phone, "screen"));
                // '+' and '&' in the password would change the request if it were not escaped.
                Register(phone, "zhang_san", "se+cret&1", "zs@mail.example");
                // Registering signs the user in on the same page.
                Assert.Contains("#textBlock1 \"欢迎您：zhang_san\"", Run(phone, "screen"));
                // One Back reaches the detail page, so registering added no extra page to the back
                // stack.
                Assert.Contains("page /Views/ResourceDetailPage.xaml?guid=" + NotePad, Run(phone, "back", "wait 1", "screen")); // one page back
            }
            using (var client = new System.Net.WebClient { Proxy = new System.Net.WebProxy(m_url) }) // the store has the password as typed
                Assert.DoesNotContain("\"uid\":-", client.DownloadString("http://api.example/myapp/api_user_login.php?user=zhang_san&password=" + Uri.EscapeDataString("se+cret&1")));
            Restart();
            Assert.DoesNotContain("se+cret&1", System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Values.OfType<string>()); // kept sealed
            using (Phone phone = OpenLogin())
            {
                // In a new process, the name comes back filled in and the password shows as nine
                // masked characters, the length of se+cret&1.
                Assert.Matches("PhoneTextBox #name \"zhang_san\"[\\s\\S]+PasswordBox #passwordbox \"\\*{9}\"", Run(phone, "screen"));
                Assert.Contains("[phone] toast 提示:: 密码错误", Run(phone, "type password wrong", "appbar 登陆", "wait 1", "ok"));
                Assert.Contains("#textBlock1 \"欢迎您：zhang_san\"", Run(phone, "type password se+cret&1", "appbar 登陆", "wait 1", "screen"));
            }
        }

        [Fact]
        public void ASentCommentComesBackWithItsTextAndNameAndAnEmptyOneIsRefused()
        {
            // '&', '%' and the literal %41 have to reach the store and come back unchanged.
            const string text = "好用！支持，100% 推荐 & 分享 %41";
            using (Phone phone = OpenLogin())
            {
                Register(phone, "测试_用户", "pw123", "t@mail.example");
                // Sending empty text raises a message box; the next step's "ok" dismisses it.
                Assert.Contains("[phone] MessageBox 请输入要发送的信息 [ok]", Run(phone, "appbar 发送"));
                string screen = Run(phone, "ok", "type textBox1 " + text, "appbar 发送", "wait 1", "select pivot 2", "wait 2", "screen");
                // The comment shows the sender's name, a date and time, and the text exactly as
                // typed.
                Assert.Matches("TextBlock \"测试_用户 说道:\"\\s+TextBlock \"[-0-9: ]+\"\\s+TextBlock \"" + Regex.Escape(text) + "\"", screen);
            }
        }

        [Fact]
        public void TheCommentPageSendsForTheIdItIsGiven()
        {
            using (Phone phone = OpenLogin())
            {
                Register(phone, "li_si", "pw123", "ls@mail.example");
                // The comment page is opened directly for app 42, so the send must use that id and
                // not the one from the detail page.
                Run(phone, "go /UserCommentPage.xaml?aid=42", "wait 0.5", "type textBox1 评测写得好", "appbar 发送", "wait 1");
            }
            using (var client = new System.Net.WebClient { Proxy = new System.Net.WebProxy(m_url) })
                Assert.Contains("{\"uname\":\"li_si\",", client.DownloadString("http://api.example/myapp/api_query_msg.php?appid=42"));
        }

        [Fact]
        public void LoginAndRegisterErrorsShowTheAppsMessages()
        {
            using (var client = new System.Net.WebClient { Proxy = new System.Net.WebProxy(m_url) })
                client.DownloadString("http://api.example/myapp/api_user_register.php?user=zhao&password=pw&email=zhao@mail.example");
            using (Phone phone = OpenLogin())
            {
                Run(phone, "back", "wait 1", "back", "wait 1", "tap Note Pad", "wait 1", "appbar 评论", "wait 0.5"); // the pages left by Back hear no more logins
                // Both helpers end with "ok", so each error dialog is closed before the next
                // attempt.
                Func<string, string, string> register = (name, email) => Run(phone, "type registname " + name, "type registpassword pw", "type email " + email, "appbar 注册", "wait 1", "ok");
                Func<string, string, string> login = (name, password) => Run(phone, "type name " + name, "type password " + password, "appbar 登陆", "wait 1", "ok");
                string failed = login("nobody", "pw");
                // Exactly one toast and one message box, so only the current login page answers.
                Assert.Single(Regex.Matches(failed, "toast 提示:: 用户不存在"));
                Assert.Single(Regex.Matches(failed, "MessageBox 用户不存在"));
                // Every remaining case shows the app's own message for that store error.
                Assert.Contains("toast 提示:: 密码错误", login("zhao", "wrong"));
                Run(phone, "select pivot 1");
                Assert.Contains("toast 提示:: 用户名不合法", register("z", "z@mail.example"));
                Assert.Contains("toast 提示:: 包含非法字符", register("zhao!", "z@mail.example"));
                Assert.Contains("toast 提示:: 用户名已经存在", register("zhao", "z@mail.example"));
                Assert.Contains("toast 提示:: Email 格式有误", register("zhao2", "z-mail"));
                Assert.Contains("toast 提示:: 该 Email 已经被注册", register("zhao2", "zhao@mail.example"));
            }
        }
    }
}
