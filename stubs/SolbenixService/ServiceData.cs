// Plain stand-in for the SOLBENIX web service (not the real service): the data it keeps in memory and
// the JSON documents it makes from them. Users, friendships, products and outfits are seeded at start;
// photos and feed elements are added by POST requests, with random ids.
// Every resource document has the shape {"id": <its absolute URL>, "info": {..}, "relations": {name: URL}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace SolbenixService
{
    /// <summary>An HTTP status with a message, thrown by the data layer and answered by the server.</summary>
    public class HttpError : Exception
    {
        public readonly int status;
        public HttpError(int status, string message) : base(message) { this.status = status; }
    }

    class User { public string id, username; public List<string> friendIds = new List<string>(); }
    class Product { public string pid; }
    class Outfit { public string id, ownerId; public List<string> pids; }
    class Photo { public string id, ownerId; public byte[] image; }
    class FeedElement { public string id, actorId, photoId; }

    class ServiceData
    {
        readonly string baseUrl, assetServer;
        readonly List<User> users = new List<User>();
        readonly List<Product> products = new List<Product>();
        readonly List<Outfit> outfits = new List<Outfit>();
        readonly List<Photo> photos = new List<Photo>();
        readonly List<FeedElement> feed = new List<FeedElement>();

        public ServiceData(string baseUrl, string assetServer)
        {
            this.baseUrl = baseUrl;
            this.assetServer = assetServer;
            foreach (var name in new[] { "ada", "bram", "chloe", "dev" })
                users.Add(new User { id = (users.Count + 1).ToString(), username = name });
            Befriend("1", "2"); Befriend("1", "3"); Befriend("2", "4");
            foreach (var pid in new[] { "1001", "1002", "1003", "1004", "1005" })
                products.Add(new Product { pid = pid });
            AddOutfit("1", "1001", "1002", "1003");
            AddOutfit("1", "1004", "1005");
            AddOutfit("2", "1003", "1001");
        }

        void Befriend(string a, string b) { UserById(a).friendIds.Add(b); UserById(b).friendIds.Add(a); }

        void AddOutfit(string ownerId, params string[] pids) =>
            outfits.Add(new Outfit { id = (outfits.Count + 1).ToString(), ownerId = ownerId, pids = pids.ToList() });

        /// <summary>The user every sign-in signs in.</summary>
        public string DefaultUserId => users[0].id;

        static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();

        // ---- documents ----

        string Url(string path) => baseUrl + path;

        static Dictionary<string, object> Doc(string id, object info, Dictionary<string, string> relations = null) =>
            new Dictionary<string, object> { ["id"] = id, ["info"] = info, ["relations"] = relations ?? new Dictionary<string, string>() };

        /// <summary>A list: {"id": URL without query, "info": {"items": [the first limit items]}}.</summary>
        static Dictionary<string, object> Page<T>(string url, IList<T> all, Func<T, object> doc, int limit) =>
            Doc(url, new Dictionary<string, object> { ["items"] = all.Take(limit).Select(doc).ToList() });

        public Dictionary<string, object> Bootstrap(string me) =>
            Doc(Url("api/bootstrap"), new { assetServer }, new Dictionary<string, string> {
                ["user"] = Url("api/users/" + me),
                ["photos"] = Url("api/photos"),
                ["feed"] = Url("api/feed") });

        public object UserDoc(string id) => UserDoc(UserById(id));

        Dictionary<string, object> UserDoc(User u) =>
            Doc(Url("api/users/" + u.id), new { username = u.username, lookUrl = Url("api/users/" + u.id + "/look") },
                new Dictionary<string, string> {
                    ["friends"] = Url("api/users/" + u.id + "/friends"),
                    ["outfits"] = Url("api/users/" + u.id + "/outfits") });

        public object Friends(string id, int limit) =>
            Page(Url("api/users/" + id + "/friends"), UserById(id).friendIds.Select(UserById).ToList(), UserDoc, limit);

        public object Outfits(string id, int limit) =>
            Page(Url("api/users/" + id + "/outfits"), outfits.Where(o => o.ownerId == UserById(id).id).ToList(), OutfitDoc, limit);

        /// <summary>A user's look leads to the user's avatar asset, an outfit's look to the outfit asset.</summary>
        public object UserLook(string id) => LookDoc(Url("api/users/" + id + "/look"), "avatars/" + UserById(id).username + ".json", null);

        Dictionary<string, object> OutfitDoc(Outfit o) =>
            Doc(Url("api/outfits/" + o.id), new { pids = o.pids, lookUrl = Url("api/outfits/" + o.id + "/look") },
                new Dictionary<string, string> { ["products"] = Url("api/outfits/" + o.id + "/products") });

        public object OutfitLook(string id)
        {
            var o = OutfitById(id);
            return LookDoc(Url("api/outfits/" + o.id + "/look"), "outfits/" + o.id + ".json", Url("api/outfits/" + o.id + "/products"));
        }

        /// <summary>Read both as a Look ({"assetURL": ..}) and as a look resource with a "products" relation.</summary>
        Dictionary<string, object> LookDoc(string url, string assetPath, string productsUrl)
        {
            var doc = Doc(url, new { },
                productsUrl == null ? null : new Dictionary<string, string> { ["products"] = productsUrl });
            doc["assetURL"] = assetServer + assetPath;
            return doc;
        }

        public object OutfitProducts(string id, int limit) =>
            Page(Url("api/outfits/" + id + "/products"), OutfitById(id).pids.Select(ProductById).ToList(), ProductDoc, limit);

        Dictionary<string, object> ProductDoc(Product p) => Doc(Url("api/products/" + p.pid), new { });

        // ---- photos and feed ----

        /// <summary>Stores a photo from {"image_base64": ".."}; the signed-in user owns it.</summary>
        public object AddPhoto(string me, JsonElement body)
        {
            byte[] image;
            try { image = Convert.FromBase64String(Str(body, "image_base64")); }
            catch (FormatException) { throw new HttpError(400, "image_base64 is not base64"); }
            var photo = new Photo { id = NewId(), ownerId = me, image = image };
            photos.Add(photo);
            return Doc(Url("api/photos/" + photo.id), new { });
        }

        public object Feed() =>
            Doc(Url("api/feed"), new { }, new Dictionary<string, string> { ["elements"] = Url("api/feed/elements") });

        /// <summary>Adds {"type": "photo", "payload": {"id": <photo URL>}} to the feed, newest first.</summary>
        public object AddFeedElement(string me, JsonElement body)
        {
            if (Str(body, "type") != "photo") throw new HttpError(400, "only feed elements of type \"photo\" are accepted");
            if (!body.TryGetProperty("payload", out var payload) || payload.ValueKind != JsonValueKind.Object)
                throw new HttpError(400, "payload missing");
            string photoRef = Str(payload, "id");
            var photo = photos.FirstOrDefault(p => Url("api/photos/" + p.id) == photoRef)
                ?? throw new HttpError(400, "no photo " + photoRef);
            var element = new FeedElement { id = NewId(), actorId = me, photoId = photo.id };
            feed.Add(element);
            return FeedElementDoc(element);
        }

        public object FeedElements(int limit) =>
            Page(Url("api/feed/elements"), Enumerable.Reverse(feed).ToList(), FeedElementDoc, limit);

        Dictionary<string, object> FeedElementDoc(FeedElement e) =>
            Doc(Url("api/feed/elements/" + e.id), new { }, new Dictionary<string, string> { ["actor"] = Url("api/users/" + e.actorId) });

        // ---- lookups ----

        User UserById(string id) => users.FirstOrDefault(u => u.id == id) ?? throw new HttpError(404, "no user " + id);
        Outfit OutfitById(string id) => outfits.FirstOrDefault(o => o.id == id) ?? throw new HttpError(404, "no outfit " + id);
        Product ProductById(string pid) => products.FirstOrDefault(p => p.pid == pid) ?? throw new HttpError(404, "no product " + pid);

        static string Str(JsonElement obj, string key) =>
            obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String
                ? v.GetString() : throw new HttpError(400, "string field \"" + key + "\" missing");
    }
}
