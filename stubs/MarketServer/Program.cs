// Replaces the store's servers for AppMarket. It serves on 127.0.0.1 (--port, default 8088); the
// app's process reaches it through http_proxy=http://127.0.0.1:<port>, so every request arrives
// with its full URL and is routed on its path, whatever the host name. Every answer is computed
// from data.json (--data, default beside the program) and from what the app sent.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MarketServer
{
    public static class Program
    {
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Main(string[] args)
        {
            int port = 8088;
            string data = Path.Combine(AppContext.BaseDirectory, "data.json");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            WebApplication app = Start(port, data, Console.Out);
            Console.WriteLine("market server on " + app.Urls.First() + " (data: " + data + ")");
            app.WaitForShutdown();
        }

        /// <summary>Starts serving; port 0 takes a free one (see the returned app's Urls).</summary>
        public static WebApplication Start(int port, string dataFile, TextWriter log)
        {
            StoreData store = JsonSerializer.Deserialize<StoreData>(File.ReadAllText(dataFile), s_json);
            byte[] blank = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.png"));
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            log = TextWriter.Synchronized(log);
            app.Run(async ctx =>
            {
                string body = null;
                if (ctx.Request.Method == "POST")
                    using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) body = await reader.ReadToEndAsync();
                object reply;
                byte[] bytes;
                lock (store) reply = Answer(store, ctx.Request, body);
                if (reply == null) { ctx.Response.StatusCode = 404; bytes = new byte[0]; }
                else bytes = reply as byte[] ?? (reply == Image ? blank : JsonSerializer.SerializeToUtf8Bytes(reply, s_json));
                log.WriteLine("{0} {1}{2}{3} -> {4} ({5} bytes)", ctx.Request.Method, ctx.Request.Host, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode, bytes.Length);
                ctx.Response.Headers.CacheControl = "no-cache";
                ctx.Response.ContentLength = bytes.Length;
                await ctx.Response.Body.WriteAsync(bytes);
            });
            app.StartAsync().Wait();
            return app;
        }

        static readonly object Image = new object();

        /// <summary>The reply to one request: an object sent as JSON, Image, or null for 404.</summary>
        static object Answer(StoreData s, HttpRequest request, string body)
        {
            string path = request.Path.Value ?? "";
            if (path.StartsWith("/v3.2/")) return Catalog(s, path.Split('/'), request.Query["q"]);
            if (!path.StartsWith("/myapp/")) return null;
            path = path.Substring("/myapp/".Length);
            IQueryCollection q = request.Query;
            switch (path)
            {
                case "config/resource.xml": return Hub(s, false);
                case "config/resource_free.xml": return Hub(s, true);
                case "config/newestshoufa.xml": return FirstReleases(s).First();
                case "config/shoufasubject.xml": return FirstReleases(s);
                case "config/subject.xml": return Topics(s);
                case "config/searchkey.txt": return s.hotSearchKeys;
                case "config/xianshi.xml": // free for a time: free code 1, the note and the old price as subdesc
                    return s.limitedFree.Select(f => Info(s.App(f.app), f.note + "（原价" + s.App(f.app).price + "）", 1)).ToList();
                case "config-evaluation/evaluationinfo.xml":
                    return s.reviews.OrderByDescending(r => r.date).Select(r => new
                    {
                        SubjectImgStr = r.cover, CommentNumbers = s.comments.Count(c => c.appid == r.id), ResourceInfos = r.apps.Select(id => Info(s.App(id))).ToList(),
                        ReadNumbers = r.reads, EvaluationName = r.title, Date = r.date, Des = r.text, Intro = r.intro, EvaluateID = r.id
                    }).ToList();
                case "api_query_msg.php":
                    {
                        List<Comment> all = s.comments.Where(c => c.appid == q["appid"]).OrderByDescending(c => c.date).ToList();
                        int index = q.ContainsKey("index") ? int.Parse(q["index"]) : 0;
                        int count = q.ContainsKey("count") ? int.Parse(q["count"]) : all.Count;
                        return new { errcode = 0, maxcount = all.Count, msg = all.Skip(index).Take(count).Select(c => new { uname = c.user, date = c.date, msg = c.text }).ToList() };
                    }
                case "api_getresource_30.php":
                    {
                        IEnumerable<StoreApp> list = List(s, int.Parse(q["type"]), q["search"]).Where(a => (a.game ? q["game"] == "1" : q["app"] == "1") && (a.free || q["free"] != "1"));
                        int index = int.Parse(q["index"]);
                        return new
                        {
                            errcode = 0, maxcount = list.Count(), index, update = s.apps.Max(a => a.date).Replace("-", ""),
                            resourceinfo = list.Skip(index).Take(int.Parse(q["count"])).Select(a => Info(a)).ToList()
                        };
                    }
                case "api_send_msg2.php":
                    {
                        // uname and msg are kept as the app's escape() made them, and the app unescapes what it reads. Its URI
                        // class sent the '%' of each %uXXXX (no valid URI escape) as %25; that is undone.
                        Dictionary<string, string> raw = request.QueryString.Value.TrimStart('?').Split('&').Select(p => p.Split('=', 2))
                            .ToDictionary(p => p[0], p => p.Length > 1 ? p[1].Replace("%25u", "%u") : "");
                        if (!raw.ContainsKey("msg") || raw["msg"].Length == 0) return new { errcode = 1, date = "" };
                        var comment = new Comment { appid = q["appid"], user = raw["uname"], date = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), text = raw["msg"] };
                        s.comments.Add(comment);
                        return new { errcode = 0, comment.date };
                    }
                case "api_user_register.php": return new { errcode = 0, uid = s.Register(q["user"], q["password"], q["email"]) };
                case "api_user_login.php":
                    {
                        User user = s.Users.FirstOrDefault(u => u.name == q["user"]);
                        return new { errcode = 0, uid = user == null ? -1 : user.password != q["password"] ? -2 : user.uid };
                    }
                case "api_getcategory_20.php":
                    {
                        // catid 20 is all apps, 1 all games, 0 the two of them (the older hub's first level, each with its
                        // categories below it); update 1 when the app's copy (its servicedate) is not the store's
                        Category[] cats = q["catid"] == "20" ? s.categories.apps : q["catid"] == "1" ? s.categories.games : null;
                        if (cats == null && q["catid"] != "0") return new { errcode = 1 };
                        string date = s.apps.Max(a => a.date).Replace("-", "") + "-" + s.apps.Length; // changes when an app comes
                        var items = cats == null
                            ? new[] { new { name = "全部应用", id = 20, num = s.apps.Count(a => !a.game), search = "", icon = "apps.png", subcatnum = s.categories.apps.Length },
                                      new { name = "全部游戏", id = 1, num = s.apps.Count(a => a.game), search = "", icon = "games.png", subcatnum = s.categories.games.Length } }.ToList()
                            : cats.Select(c => new { c.name, c.id, num = s.apps.Count(a => a.category == c.id), search = c.id.ToString(), c.icon, subcatnum = 0 }).ToList();
                        return new { errcode = 0, update = q["update"] == date ? 0 : 1, servicedate = date, items };
                    }
                case "request_subject_resource.php":
                    {
                        Topic topic = s.topics.FirstOrDefault(t => t.id.ToString() == q["subid"]);
                        return topic == null ? null : topic.apps.Select(id => Info(s.App(id))).ToList();
                    }
                case "api_getnews_20.php": // the news, newest first, paged
                    return new { errcode = 0, maxcount = s.news.Length, news = s.news.OrderByDescending(n => n.id).Skip(int.Parse(q["index"])).Take(int.Parse(q["count"])).Select(n => new { n.id, n.title, n.font, n.color, n.bold }).ToList() };
                case "api_getnewinfo_20.php": // one item's body as the rich-text XAML the app shows: a Section of paragraphs
                    {
                        News news = s.news.FirstOrDefault(n => n.id.ToString() == q["id"]);
                        if (news == null) return new { errcode = 1, newinfo = "" };
                        XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                        return new { errcode = 0, newinfo = new XElement(x + "Section", news.text.Split('\n').Select(p => new XElement(x + "Paragraph", p))).ToString(SaveOptions.DisableFormatting) };
                    }
                case "guesslike.php": return new { bbspath = s.bbspath };
                case "api.php":
                    if (q["optype"] == "4")
                    {
                        Version sent;
                        bool newer = Version.TryParse(q["version"], out sent) && new Version(s.update.version) > sent;
                        if (!newer) return new { errcode = 0, update = 0 };
                        return new { errcode = 0, update = 1, title = s.update.title, version = s.update.version, desc = s.update.desc, appid = s.update.appid };
                    }
                    if (q["optype"] == "5" && body != null) { s.Crashes.Add(body); return new { errcode = 0 }; }
                    return null;
                case "clickapi.php": s.Stats.Add(request.QueryString.Value.TrimStart('?')); return new { };
                case "notification.php": s.Channels.Add(q["uid"] + " " + q["uri"]); return new { nError = 0 };
            }
            foreach (string images in new[] { "softimg/", "cateimg/", "subjectimg/", "shoufasubjectimg/", "config-evaluation/" })
                if (path.StartsWith(images) && path.Length > images.Length) return Image;
            return null;
        }

        /// <summary>The phone catalogue: /v3.2/{locale}/apps/{guid} is the app's detail feed in the locales the app
        /// has (an empty reply in the others), /v3.2/{locale}/apps?q= the apps whose name or publisher holds the text,
        /// /v3.2/{locale}/image/{id} an app's icon or screenshot.</summary>
        static object Catalog(StoreData s, string[] part, string search)
        {
            if (part.Length == 4 && part[3] == "apps") return Encoding.UTF8.GetBytes(SearchFeed(List(s, 7, search ?? "")));
            if (part.Length != 5) return null;
            if (part[3] == "image") return s.apps.Any(a => a.icon == part[4] + ".png" || a.screenshots.Contains(part[4] + ".png")) ? Image : null;
            StoreApp app = s.apps.FirstOrDefault(a => a.appid == part[4]);
            if (part[3] != "apps" || app == null || !app.Locales.Contains(part[2])) return new byte[0];
            Func<string, string> id = file => "urn:uuid:" + Path.GetFileNameWithoutExtension(file);
            var feed = new XElement("feed", new XElement("id", "urn:uuid:" + app.appid), new XElement("title", app.name), new XElement("publisher", app.publisher),
                new XElement("content", app.description), new XElement("image", new XElement("id", id(app.icon))),
                new XElement("screenshots", app.screenshots.Select(f => new XElement("screenshot", new XElement("id", id(f))))));
            return Encoding.UTF8.GetBytes(feed.ToString());
        }

        /// <summary>The catalogue's search answer: an Atom feed of the apps, with the namespaces the app strips.</summary>
        static string SearchFeed(IEnumerable<StoreApp> apps)
        {
            Func<string, string> x = System.Security.SecurityElement.Escape;
            var feed = new StringBuilder("<a:feed xmlns:a=\"http://www.w3.org/2005/Atom\" xmlns:os=\"http://a9.com/-/spec/opensearch/1.1/\" xmlns=\"http://schemas.zune.net/catalog/apps/2008/02\">");
            foreach (StoreApp a in apps)
                feed.Append("<a:entry><a:title>" + x(a.name) + "</a:title><a:id>urn:uuid:" + a.appid + "</a:id><version>" + x(a.version) + "</version><averageUserRating>" + a.rating
                    + "</averageUserRating><publisher><id>" + x(a.publisher) + "</id><name>" + x(a.publisher) + "</name></publisher><offers><offer><displayPrice>"
                    + (a.free ? "$0.00" : x(a.price)) + "</displayPrice></offer></offers></a:entry>");
            return feed.Append("</a:feed>").ToString();
        }

        /// <summary>One app as the app's ResourceInfo: free 0 = free, 2 = paid, 1 = limited-time free.</summary>
        static object Info(StoreApp a, string subdesc = null, int? free = null)
        {
            return new
            {
                id = a.id, level = a.rating, appid = a.appid, publisher = a.publisher, name = a.name, version = a.version, size = a.size,
                free = free ?? (a.free ? 0 : 2), price = a.price, picurl = a.icon, system = a.system, language = a.chinese ? 100 : 1, subdesc = subdesc ?? ""
            };
        }

        /// <summary>The paged list of a type: 2 new, 3 hot, 8 recommend (in the hub's orders), 9 a category's or a special
        /// list's apps, 10 guess you like, 11 the apps of the category of the app whose guid is searched, 7 the apps whose name or publisher
        /// holds the text.</summary>
        static IEnumerable<StoreApp> List(StoreData s, int type, string search)
        {
            switch (type)
            {
                case 2: return s.apps.OrderByDescending(a => a.date).ThenByDescending(a => a.id);
                case 3: return s.apps.OrderByDescending(a => a.downloads);
                case 8: return s.apps.OrderByDescending(a => a.rating).ThenByDescending(a => a.downloads);
                case 7: return s.apps.Where(a => a.name.Contains(search, StringComparison.OrdinalIgnoreCase) || a.publisher.Contains(search, StringComparison.OrdinalIgnoreCase));
                case 9: // a category's apps by its id, or a special list (60 must-have, 61 Chinese classics) in the store's order
                    int[] special;
                    if (s.specialLists.TryGetValue(search, out special)) return special.Select(s.App);
                    return s.apps.Where(a => a.category.ToString() == search).OrderByDescending(a => a.downloads);
                case 10: // guess you like: the apps of the categories whose apps this user (search) tapped, as the statistics
                    // tell (keys like "tacl1003"), the tapped ones left out; the recommended list before any tap
                    HashSet<int> tapped = s.Stats.Where(st => st.Contains("uid=" + search))
                        .SelectMany(st => System.Text.RegularExpressions.Regex.Matches(st, @"cl(\d+)=").Select(m => int.Parse(m.Groups[1].Value))).ToHashSet();
                    HashSet<int> liked = s.apps.Where(a => tapped.Contains(a.id)).Select(a => a.category).ToHashSet();
                    if (liked.Count == 0) return List(s, 8, "");
                    return s.apps.Where(a => liked.Contains(a.category) && !tapped.Contains(a.id)).OrderByDescending(a => a.downloads);
                case 11:
                    StoreApp of = s.apps.FirstOrDefault(a => a.appid == search);
                    return s.apps.Where(a => of != null && a.category == of.category && a != of).OrderByDescending(a => a.downloads);
            }
            return Enumerable.Empty<StoreApp>();
        }

        /// <summary>The hub's lists (type 1 recommend, 2 hot, 3 new; apps and games) and its topics.</summary>
        static object Hub(StoreData s, bool freeOnly)
        {
            var lists = new List<object>();
            foreach (bool app in new[] { true, false })
            {
                Func<int, List<object>> first = type => List(s, type, "").Where(a => a.game != app && (a.free || !freeOnly)).Take(10).Select(a => Info(a)).ToList();
                lists.Add(new { type = 1, app, infos = first(8) });
                lists.Add(new { type = 2, app, infos = first(3) });
                lists.Add(new { type = 3, app, infos = first(2) });
            }
            return new { resInfo = lists, subInfo = s.topics.OrderByDescending(t => t.date).Select(Subject).ToList(), SubjectList = Topics(s) };
        }

        static object Subject(Topic t) { return new { name = t.name, imgUrl = t.image, id = t.id, date = t.date, viewnum = t.views, info = t.info }; }

        static object Topics(StoreData s)
        {
            return new
            {
                app = s.topics.Where(t => !t.game).OrderByDescending(t => t.date).Select(Subject).ToList(),
                game = s.topics.Where(t => t.game).OrderByDescending(t => t.date).Select(Subject).ToList()
            };
        }

        /// <summary>The first releases, newest first.</summary>
        static List<object> FirstReleases(StoreData s) { return s.firstReleases.OrderByDescending(f => f.date).Select(f => FirstReleaseInfo(s, f)).ToList(); }

        static object FirstReleaseInfo(StoreData s, FirstRelease f)
        {
            StoreApp a = s.App(f.app);
            return new
            {
                ViewNum = f.views, Visiable = f.visible, NewestDes = f.description, ShouFaDate = f.date, ImageAddress = f.banner, AppImageAddress = a.icon,
                ShouFaName = f.title, ItemId = a.id, ShouFaId = f.id, AppId = a.appid, Level = a.rating, IsFree = a.free ? 0 : 2, Price = a.price,
                AppVersion = a.version, AppName = a.name, Size = a.size, Publisher = a.publisher
            };
        }
    }
}
