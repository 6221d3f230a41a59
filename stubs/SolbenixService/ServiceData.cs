// Plain stand-in for the SOLBENIX web service (not the real service): the data it keeps in memory and
// the JSON documents it makes from them. Users, friendships, products and outfits are seeded at start
// with ids of their own; photos and feed elements are added by POST requests.
// Every resource document has the shape {"id": <its absolute URL>, "info": {..}, "relations": {name: URL}}.
using System;
using System.Collections.Generic;
using System.Linq;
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
    class Product { public string pid, name; }
    class Outfit { public string id, ownerId, name; public List<string> pids; }
    class Photo { public string id, ownerId, contentType; public byte[] image; public DateTime created; }
    class FeedElement { public string id, actorId, type, photoId; public DateTime created; }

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
            foreach (var name in new[] { "Denim jacket", "Canvas sneakers", "Wool beanie", "Summer dress", "Sunglasses" })
                products.Add(new Product { pid = (1001 + products.Count).ToString(), name = name });
            AddOutfit("1", "Street", "1001", "1002", "1003");
            AddOutfit("1", "Beach", "1004", "1005");
            AddOutfit("2", "Winter", "1003", "1001");
        }

        void Befriend(string a, string b) { UserById(a).friendIds.Add(b); UserById(b).friendIds.Add(a); }

        void AddOutfit(string ownerId, string name, params string[] pids) =>
            outfits.Add(new Outfit { id = (outfits.Count + 1).ToString(), ownerId = ownerId, name = name, pids = pids.ToList() });

        public string DefaultUsername => users[0].username;

        public string UserIdByName(string username) => users.FirstOrDefault(u => u.username == username)?.id;

        // ---- documents ----

        string Url(string path) => baseUrl + path;
        static string Time(DateTime t) => t.ToString("yyyy-MM-dd'T'HH':'mm':'ss'Z'");

        static Dictionary<string, object> Doc(string id, object info, Dictionary<string, string> relations = null) =>
            new Dictionary<string, object> { ["id"] = id, ["info"] = info, ["relations"] = relations ?? new Dictionary<string, string>() };

        /// <summary>
        /// A page of a list: {"id": URL without query, "info": {"items": [..], "total", "offset", "limit", "next": URL or null}}.
        /// </summary>
        static Dictionary<string, object> Page<T>(string url, IList<T> all, Func<T, object> doc, int offset, int limit)
        {
            string next = offset + limit < all.Count ? url + "?offset=" + (offset + limit) + "&limit=" + limit : null;
            return Doc(url, new Dictionary<string, object> {
                ["items"] = all.Skip(offset).Take(limit).Select(doc).ToList(),
                ["total"] = all.Count, ["offset"] = offset, ["limit"] = limit, ["next"] = next });
        }

        public Dictionary<string, object> Bootstrap(string me) =>
            Doc(Url("api/bootstrap"), new { assetServer }, new Dictionary<string, string> {
                ["user"] = Url("api/users/" + me),
                ["friends"] = Url("api/users/" + me + "/friends"),
                ["outfits"] = Url("api/users/" + me + "/outfits"),
                ["photos"] = Url("api/photos"),
                ["feed"] = Url("api/feed") });

        public object UserDoc(string id) => UserDoc(UserById(id));

        Dictionary<string, object> UserDoc(User u) =>
            Doc(Url("api/users/" + u.id), new { username = u.username, lookUrl = Url("api/users/" + u.id + "/look") },
                new Dictionary<string, string> {
                    ["friends"] = Url("api/users/" + u.id + "/friends"),
                    ["outfits"] = Url("api/users/" + u.id + "/outfits") });

        public object Friends(string id, int offset, int limit) =>
            Page(Url("api/users/" + id + "/friends"), UserById(id).friendIds.Select(UserById).ToList(), UserDoc, offset, limit);

        public object Outfits(string id, int offset, int limit) =>
            Page(Url("api/users/" + id + "/outfits"), outfits.Where(o => o.ownerId == UserById(id).id).ToList(), OutfitDoc, offset, limit);

        /// <summary>A user's look leads to the user's avatar asset, an outfit's look to the outfit asset.</summary>
        public object UserLook(string id) => LookDoc(Url("api/users/" + id + "/look"), "avatars/" + UserById(id).username + ".json", null);

        public object OutfitDoc(string id) => OutfitDoc(OutfitById(id));

        Dictionary<string, object> OutfitDoc(Outfit o) =>
            Doc(Url("api/outfits/" + o.id), new { name = o.name, pids = o.pids, lookUrl = Url("api/outfits/" + o.id + "/look") },
                new Dictionary<string, string> {
                    ["products"] = Url("api/outfits/" + o.id + "/products"),
                    ["owner"] = Url("api/users/" + o.ownerId) });

        public object OutfitLook(string id)
        {
            var o = OutfitById(id);
            return LookDoc(Url("api/outfits/" + o.id + "/look"), "outfits/" + o.id + ".json", Url("api/outfits/" + o.id + "/products"));
        }

        /// <summary>Read both as a Look ({"assetURL": ..}) and as a look resource with a "products" relation.</summary>
        Dictionary<string, object> LookDoc(string url, string assetPath, string productsUrl)
        {
            var doc = Doc(url, new { assetURL = assetServer + assetPath },
                productsUrl == null ? null : new Dictionary<string, string> { ["products"] = productsUrl });
            doc["assetURL"] = assetServer + assetPath;
            return doc;
        }

        public object OutfitProducts(string id, int offset, int limit) =>
            Page(Url("api/outfits/" + id + "/products"), OutfitById(id).pids.Select(ProductById).ToList(), ProductDoc, offset, limit);

        public object ProductDoc(string pid) => ProductDoc(ProductById(pid));

        Dictionary<string, object> ProductDoc(Product p) =>
            Doc(Url("api/products/" + p.pid), new { pid = p.pid, name = p.name, assetURL = assetServer + "products/" + p.pid + ".json" });

        // ---- photos and feed ----

        /// <summary>Stores a photo from {"image_base64": ".."}; the signed-in user owns it.</summary>
        public object AddPhoto(string me, JsonElement body)
        {
            byte[] image;
            try { image = Convert.FromBase64String(Str(body, "image_base64")); }
            catch (FormatException) { throw new HttpError(400, "image_base64 is not base64"); }
            string type = image.Length > 3 && image[0] == 0x89 && image[1] == 'P' && image[2] == 'N' && image[3] == 'G' ? "image/png"
                : image.Length > 1 && image[0] == 0xFF && image[1] == 0xD8 ? "image/jpeg" : "application/octet-stream";
            var photo = new Photo { id = (photos.Count + 1).ToString(), ownerId = me, image = image, contentType = type, created = DateTime.UtcNow };
            photos.Add(photo);
            return PhotoDoc(photo);
        }

        public object Photos(string me, int offset, int limit) =>
            Page(Url("api/photos"), photos.Where(p => p.ownerId == me).Reverse().ToList(), PhotoDoc, offset, limit);

        public object PhotoDoc(string id) => PhotoDoc(PhotoById(id));

        public Photo PhotoById(string id) => photos.FirstOrDefault(p => p.id == id) ?? throw new HttpError(404, "no photo " + id);

        Dictionary<string, object> PhotoDoc(Photo p) =>
            Doc(Url("api/photos/" + p.id), new {
                imageUrl = Url("api/photos/" + p.id + "/image"), contentType = p.contentType, byteCount = p.image.Length, created = Time(p.created) },
                new Dictionary<string, string> { ["owner"] = Url("api/users/" + p.ownerId) });

        public object Feed() =>
            Doc(Url("api/feed"), new { elementCount = feed.Count }, new Dictionary<string, string> { ["elements"] = Url("api/feed/elements") });

        /// <summary>Adds {"type": "photo", "payload": {"id": <photo URL or id>}} to the feed, newest first.</summary>
        public object AddFeedElement(string me, JsonElement body)
        {
            if (Str(body, "type") != "photo") throw new HttpError(400, "only feed elements of type \"photo\" are accepted");
            if (!body.TryGetProperty("payload", out var payload) || payload.ValueKind != JsonValueKind.Object)
                throw new HttpError(400, "payload missing");
            string photoRef = Str(payload, "id");
            var photo = photos.FirstOrDefault(p => p.id == photoRef || Url("api/photos/" + p.id) == photoRef)
                ?? throw new HttpError(400, "no photo " + photoRef);
            var element = new FeedElement { id = (feed.Count + 1).ToString(), actorId = me, type = "photo", photoId = photo.id, created = DateTime.UtcNow };
            feed.Add(element);
            return FeedElementDoc(element);
        }

        public object FeedElements(int offset, int limit) =>
            Page(Url("api/feed/elements"), Enumerable.Reverse(feed).ToList(), FeedElementDoc, offset, limit);

        public object FeedElementDoc(string id) =>
            FeedElementDoc(feed.FirstOrDefault(e => e.id == id) ?? throw new HttpError(404, "no feed element " + id));

        Dictionary<string, object> FeedElementDoc(FeedElement e) =>
            Doc(Url("api/feed/elements/" + e.id), new {
                type = e.type, payload = new { id = Url("api/photos/" + e.photoId) },
                imageUrl = Url("api/photos/" + e.photoId + "/image"), created = Time(e.created) },
                new Dictionary<string, string> { ["actor"] = Url("api/users/" + e.actorId), ["photo"] = Url("api/photos/" + e.photoId) });

        // ---- lookups ----

        User UserById(string id) => users.FirstOrDefault(u => u.id == id) ?? throw new HttpError(404, "no user " + id);
        Outfit OutfitById(string id) => outfits.FirstOrDefault(o => o.id == id) ?? throw new HttpError(404, "no outfit " + id);
        Product ProductById(string pid) => products.FirstOrDefault(p => p.pid == pid) ?? throw new HttpError(404, "no product " + pid);

        static string Str(JsonElement obj, string key) =>
            obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String
                ? v.GetString() : throw new HttpError(400, "string field \"" + key + "\" missing");
    }
}
