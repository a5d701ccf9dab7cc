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

    public sealed class User { public int uid; public string name, password, email; }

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
        /// <summary>The store's own lists by their search key: 60 must-have, 61 Chinese classics.</summary>
        public Dictionary<string, int[]> specialLists;

        /// <summary>What the app has reported: click statistics, crash reports, push channels.</summary>
        public readonly List<string> Stats = new List<string>(), Crashes = new List<string>(), Channels = new List<string>();

        public StoreApp App(int id) { return apps.First(a => a.id == id); }

        /// <summary>The users registered since the server started.</summary>
        public readonly List<User> Users = new List<User>();

        /// <summary>Registers a user: the new uid, or -1 a name not 2 to 15 long, -2 a name with other than letters, digits
        /// and '_', -3 a name taken, -4 an e-mail address not like a@b.c, -6 an e-mail address taken.</summary>
        public int Register(string name, string password, string email)
        {
            name = name ?? "";
            email = email ?? "";
            if (name.Length < 2 || name.Length > 15) return -1;
            if (!name.All(c => char.IsLetterOrDigit(c) || c == '_')) return -2;
            if (Users.Any(u => u.name == name)) return -3;
            if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return -4;
            if (Users.Any(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase))) return -6;
            var user = new User { uid = Users.Count + 1, name = name, password = password, email = email };
            Users.Add(user);
            return user.uid;
        }
    }
}
