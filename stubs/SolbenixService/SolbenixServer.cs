// Plain stand-in for the SOLBENIX web service and its sign-in (not the real service), on
// System.Net.HttpListener at http://127.0.0.1:<port>/ only. It issues random bearer tokens at
// /authorize, checks them on every /api/ call, answers from the data in ServiceData, and serves the
// files of an asset folder under /assets/ (public, like an asset host, so no token is checked there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace SolbenixService
{
    public sealed class SolbenixServer : IDisposable
    {
        const int DefaultLimit = 20;

        /// <summary>Asset content types by file-name ending; the first matching ending wins.</summary>
        static readonly (string ending, string type)[] ContentTypes = {
            (".mesh.marm", "model/x-solbenix-mesh+marm"),
            (".anim.marm", "model/x-solbenix-animation+marm"),
            (".anim.compact", "model/x-solbenix-animation-compact"),
            (".json", "application/json"),
            (".png", "image/png"),
        };

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly string assetRoot;
        readonly ServiceData data;
        /// <summary>Issued tokens and the id of the user each one signs in; touched on the request thread only.</summary>
        readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        volatile bool refuseSignIn;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public Uri AuthorizeUrl => new Uri(BaseUrl + "authorize");
        public Uri BootstrapUrl => new Uri(BaseUrl + "api/bootstrap");
        public Uri AssetServer => new Uri(BaseUrl + "assets/");

        /// <summary>While true every sign-in is refused: /authorize redirects with #error=access_denied.</summary>
        public bool RefuseSignIn { get => refuseSignIn; set => refuseSignIn = value; }

        SolbenixServer(int port, string assetFolder)
        {
            Port = port;
            assetRoot = Path.GetFullPath(assetFolder).TrimEnd(Path.DirectorySeparatorChar);
            data = new ServiceData(BaseUrl, AssetServer.ToString());
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "SolbenixServer" };
            thread.Start();
        }

        /// <summary>Starts serving on 127.0.0.1:port (0 picks a free port) with files from assetFolder.</summary>
        public static SolbenixServer Start(int port, string assetFolder)
        {
            if (!Directory.Exists(assetFolder)) throw new DirectoryNotFoundException("asset folder not found: " + assetFolder);
            if (port == 0) {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new SolbenixServer(port, assetFolder);
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
            thread.Join(TimeSpan.FromSeconds(5));
        }

        public void Dispose() => Stop();

        /// <summary>Requests are answered one at a time, so the data needs no locking.</summary>
        void Loop()
        {
            while (true) {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                var response = context.Response;
                try { Handle(context.Request, response); }
                catch (Exception e) {
                    try { Json(response, (e as HttpError)?.status ?? 500, new { error = e.Message }); } catch (Exception) { }
                }
                try { response.Close(); } catch (Exception) { }
            }
        }

        void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/authorize") {
                SignIn(request, response);
            } else if (path.StartsWith("/assets/")) {
                Asset(request, response, Uri.UnescapeDataString(path.Substring("/assets/".Length)));
            } else if (path.StartsWith("/api/")) {
                string me = SignedInUser(request);
                if (me == null) {
                    response.AddHeader("WWW-Authenticate", "Bearer");
                    throw new HttpError(401, "a valid bearer token is required");
                }
                Api(request, response, me, path.Substring("/api/".Length).TrimEnd('/').Split('/'));
            } else {
                throw new HttpError(404, "not found: " + path);
            }
        }

        /// <summary>
        /// GET /authorize?client_id=..&redirect_uri=..[&response_type=token]: signs in at once (as the first
        /// seed user) and answers 302 to redirect_uri#token=.., or to redirect_uri#error=.. when refused.
        /// </summary>
        void SignIn(HttpListenerRequest request, HttpListenerResponse response)
        {
            var query = request.QueryString;
            string redirect = query["redirect_uri"];
            if (!Uri.TryCreate(redirect, UriKind.Absolute, out _)) throw new HttpError(400, "redirect_uri must be an absolute URL");
            string fragment;
            if (RefuseSignIn) {
                fragment = "error=access_denied";
            } else if (string.IsNullOrEmpty(query["client_id"])) {
                fragment = "error=invalid_client";
            } else if (query["response_type"] != null && query["response_type"] != "token") {
                fragment = "error=unsupported_response_type";
            } else {
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                tokens[token] = data.DefaultUserId;
                fragment = "token=" + token;
            }
            int hash = redirect.IndexOf('#');
            response.StatusCode = 302;
            response.AddHeader("Location", (hash < 0 ? redirect : redirect.Substring(0, hash)) + "#" + fragment);
        }

        string SignedInUser(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            return tokens.TryGetValue(header.Substring("Bearer ".Length).Trim(), out var userId) ? userId : null;
        }

        void Api(HttpListenerRequest request, HttpListenerResponse response, string me, string[] parts)
        {
            string method = request.HttpMethod;
            void Allow(params string[] methods) {
                if (!methods.Contains(method)) throw new HttpError(405, method + " is not allowed here");
            }
            object result;
            switch (parts) {
                case ["bootstrap"]: Allow("GET"); result = data.Bootstrap(me); break;
                case ["users", var id]: Allow("GET"); result = data.UserDoc(id); break;
                case ["users", var id, "friends"]: Allow("GET"); result = data.Friends(id, Limit(request)); break;
                case ["users", var id, "outfits"]: Allow("GET"); result = data.Outfits(id, Limit(request)); break;
                case ["users", var id, "look"]: Allow("GET"); result = data.UserLook(id); break;
                case ["outfits", var id, "look"]: Allow("GET"); result = data.OutfitLook(id); break;
                case ["outfits", var id, "products"]: Allow("GET"); result = data.OutfitProducts(id, Limit(request)); break;
                case ["photos"]:
                    Allow("POST");
                    Json(response, 201, data.AddPhoto(me, Body(request)));
                    return;
                case ["feed"]: Allow("GET"); result = data.Feed(); break;
                case ["feed", "elements"]:
                    Allow("GET", "POST");
                    if (method == "GET") { result = data.FeedElements(Limit(request)); break; }
                    Json(response, 201, data.AddFeedElement(me, Body(request)));
                    return;
                default: throw new HttpError(404, "not found: " + request.Url.AbsolutePath);
            }
            Json(response, 200, result);
        }

        static int Limit(HttpListenerRequest request)
        {
            string text = request.QueryString["limit"];
            if (text == null) return DefaultLimit;
            if (!int.TryParse(text, out int value) || value < 0) throw new HttpError(400, "limit must be a whole number >= 0");
            return value;
        }

        static JsonElement Body(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, System.Text.Encoding.UTF8);
            try { return JsonDocument.Parse(reader.ReadToEnd()).RootElement; }
            catch (JsonException) { throw new HttpError(400, "the body is not JSON"); }
        }

        /// <summary>
        /// GET /assets/<path>: the file at that path under the asset folder; when there is none, the first
        /// file path + ending whose content type the Accept header takes (highest q first, q=0 never).
        /// </summary>
        void Asset(HttpListenerRequest request, HttpListenerResponse response, string relativePath)
        {
            if (request.HttpMethod != "GET") throw new HttpError(405, request.HttpMethod + " is not allowed here");
            string full = Path.GetFullPath(Path.Combine(assetRoot, relativePath));
            if (!full.StartsWith(assetRoot + Path.DirectorySeparatorChar)) throw new HttpError(404, "not found: " + relativePath);
            string file = File.Exists(full) ? full : Accepted(request.Headers["Accept"])
                .SelectMany(type => ContentTypes.Where(c => c.type == type).Select(c => full + c.ending))
                .FirstOrDefault(File.Exists);
            if (file == null) throw new HttpError(404, "not found: " + relativePath);
            string contentType = ContentTypes.FirstOrDefault(c => file.EndsWith(c.ending, StringComparison.OrdinalIgnoreCase)).type;
            Bytes(response, 200, contentType ?? "application/octet-stream", File.ReadAllBytes(file));
        }

        /// <summary>The media types of an Accept header, highest q first; those with q=0 left out.</summary>
        static IEnumerable<string> Accepted(string accept)
        {
            if (accept == null) return Enumerable.Empty<string>();
            return accept.Split(',').Select(part => {
                var fields = part.Split(';').Select(f => f.Trim()).ToArray();
                var q = fields.Skip(1).FirstOrDefault(f => f.StartsWith("q="));
                double weight = q != null && double.TryParse(q.Substring(2), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double w) ? w : 1;
                return (type: fields[0], weight);
            }).Where(t => t.weight > 0).OrderByDescending(t => t.weight).Select(t => t.type);
        }

        static void Json(HttpListenerResponse response, int status, object body) =>
            Bytes(response, status, "application/json", JsonSerializer.SerializeToUtf8Bytes(body, JsonOptions));

        static void Bytes(HttpListenerResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
