// Replaces the store's servers for AppMarket: the store's data as data.json holds it (made up for
// this project), and what the app has sent (comments, statistics, crash reports).
namespace MarketServer
{
    public sealed class StoreApp
    {
        public int id;
        public string appid, name, publisher, version, size, price, date, system, icon, description;
        public bool free, game, chinese, original;
        public int category, downloads, rating;
        public string[] screenshots;
        /// <summary>The catalogue's locales that hold the app; without a list, zh-cn for a Chinese app, else en-us.</summary>
        public string[] locales;
        public string[] Locales { get { return locales ?? new[] { chinese ? "zh-cn" : "en-us" }; } }
    }

    public sealed class Category { public int id; public string name, icon; }
    public sealed class Categories { public Category[] apps, games; }
    public sealed class Topic { public int id, views; public string name, date, info, image; public bool game; public int[] apps; }
    public sealed class FirstRelease { public int id, app, views, visible; public string title, date, banner, description; }
    public sealed class Review { public string id, title, date, intro, text, cover; public int reads; public int[] apps; }
    public sealed class Comment { public string appid, user, date, text; }
    public sealed class LimitedFree { public int app; public string note; }
    public sealed class News { public int id, font, color, bold; public string title, text; }
    public sealed class UpdateOffer { public string version, title, appid; public string[] desc; }

    public sealed class StoreData
    {
        public UpdateOffer update;
        public string bbspath;
        public StoreApp[] apps;
        public Categories categories;
        public Topic[] topics;
        public FirstRelease[] firstReleases;
        public Review[] reviews;
        public List<Comment> comments;
        public LimitedFree[] limitedFree;
        public News[] news;
        public string[] hotSearchKeys;

        /// <summary>What the app has reported: click statistics, crash reports, push channels.</summary>
        public readonly List<string> Stats = new List<string>(), Crashes = new List<string>(), Channels = new List<string>();

        public StoreApp App(int id) { return apps.First(a => a.id == id); }
    }
}
