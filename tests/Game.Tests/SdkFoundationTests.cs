/*
 * Tests the SDK's base layer: the JSON object parser, the HTTP wrappers built on HttpWWW, the
 * chunk file loader and the load settings read from PlayerPrefs. The HTTP tests run a small
 * HttpListener server on a free loopback port. That server logs each request's arrival and each
 * answer, so the order of the two shows whether requests overlapped. Await steps frames until a
 * promise settles, because HttpWWW's work runs in coroutines driven by Host.Step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SOLBENIX;
using SOLBENIX.JSON;
using UnityEngine;
using Xunit;

#pragma warning disable CS0649 // the fields are set by ObjectParser
public class SdkFoundationTests : SceneTest
{
    /// <summary>
    /// The document type uses a list of objects, a dictionary, a Vector3, an enum and a field
    /// renamed through JsonName, so one load covers each of these paths.
    /// </summary>
    class Doc
    {
        public string name;
        public List<Part> parts;
        public Dictionary<string, float> weights;
        public Vector3 offset;
        public MaterialType material;
        /// <summary>
        /// The JSON key "source_url" is read into this field, which has a different name.
        /// </summary>
        [JsonName("source_url")] public Uri source;
    }
    class Part { public int count; public bool on; }
    /// <summary>
    /// Covers a char, a char array, a nullable DateTime, a double and a field whose name starts
    /// with an underscore.
    /// </summary>
    class Note { public char mark; public char[] tags; public DateTime? seen; public double ratio; public string _text; }

    [Fact]
    public void ObjectParserLoadsAndSavesANestedDocumentAndPlacesItsErrors()
    {
        // The input has an escaped quote, a negative number, an integer for a float, an array for
        // a Vector3, an enum given by name, a URL with no scheme and a space, and a null under a
        // key that Doc doesn't have.
        string json = "{\"name\": \"a\\\"b\", \"parts\": [{\"count\": 2, \"on\": true}, {\"count\": -3}],\n" +
                      " \"weights\": {\"x\": 0.5, \"y\": 2}, \"offset\": [1, 2.5, -3], \"material\": \"Unlit\",\n" +
                      " \"source_url\": \"//cdn.test/a b\", \"unknown\": null}";
        Doc doc = null;
        ObjectParser.Load<Doc>(json).Match(d => doc = d, e => Assert.Fail(e.ToString()));
        Assert.Equal("a\"b", doc.name);
        Assert.Equal(new[] { 2, -3 }, doc.parts.Select(p => p.count));
        Assert.True(doc.parts[0].on);
        Assert.Equal(2f, doc.weights["y"]);
        Assert.Equal(new Vector3(1, 2.5f, -3), doc.offset);
        Assert.Equal(MaterialType.Unlit, doc.material);
        // The URL with no scheme gets https, and its space is escaped as %20.
        Assert.Equal("https://cdn.test/a%20b", doc.source.AbsoluteUri);

        Doc again = null;
        // Round trip: text saved from the reloaded document must match text saved from the first
        // one, so the save and load formats agree.
        ObjectParser.Load<Doc>(ObjectParser.Save(doc)).MatchVal(d => again = d);
        Assert.Equal(ObjectParser.Save(doc), ObjectParser.Save(again));

        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The de-DE culture writes a comma as the decimal separator, so saving under it checks
        // that the output still writes 0.25 with a point.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        string saved = ObjectParser.Save(new Note { mark = 'x', tags = new[] { 'a', 'b' }, seen = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), ratio = 0.25, _text = "hi" });
        System.Globalization.CultureInfo.CurrentCulture = culture;
        Assert.Contains("\"ratio\":0.25", saved);
        Note note = ObjectParser.Load<Note>(saved).Match(n => n, e => throw new Exception(e.ToString()));
        // The DateTime is compared without its Kind, because DateTime equality compares only
        // ticks.
        Assert.Equal(("x", "ab", new DateTime(2026, 1, 2, 3, 4, 5), 0.25, "hi"), (note.mark.ToString(), new string(note.tags), note.seen, note.ratio, note._text));

        Error err = null;
        ObjectParser.Load<Doc>("{\"parts\": [\n  {\"count\": 1.5}]}").Match(d => { }, e => err = e);
        Assert.Equal("OP-3", err.code);
        Assert.Contains("Line 2, character 13", err.message);
        // In "[1, 2,, 3]" the second comma in a row is the 7th character, which is where the error
        // is placed.
        ObjectParser.Load<List<int>>("[1, 2,, 3]").Match(d => { }, e => err = e);
        Assert.Equal("JSON-4", err.code);
        Assert.Contains("Line 1, character 7", err.message);
        // A second value after the end of the document is refused with the same code.
        ObjectParser.Load<List<int>>("[1] 2").Match(d => { }, e => err = e);
        Assert.Equal("JSON-4", err.code);
    }

    /// <summary>A loopback server answering each request with handle's (status, headers, body)
    /// after delay ms; it logs "METHOD /path" on arrival and "<" before each answer.</summary>
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> log = new List<string>();
        public readonly List<HttpListenerRequest> requests = new List<HttpListenerRequest>();
        public readonly string root;
        public int delay;

        /// <summary>
        /// Binds a TcpListener to port 0 to get a free port from the system, frees it, then starts
        /// the HttpListener on that port.
        /// </summary>
        public Server(Func<HttpListenerRequest, string, (int, string[], string)> handle)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(root);
            listener.Start();
            // The accept loop runs in the background and ends when Dispose closes the listener,
            // which makes GetContextAsync throw.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    // Each request is answered without waiting for the one before, so any overlap
                    // comes from the client and shows in the log.
                    _ = Answer(context, handle);
                }
            });
        }

        async Task Answer(HttpListenerContext context, Func<HttpListenerRequest, string, (int, string[], string)> handle)
        {
            var request = context.Request;
            string body = new System.IO.StreamReader(request.InputStream).ReadToEnd();
            // Answer runs on pool threads, so the log and the request list are changed under a
            // lock.
            lock (log) { log.Add(request.HttpMethod + " " + request.Url.AbsolutePath); requests.Add(request); }
            var (status, headers, text) = handle(request, body);
            // The delay comes after the arrival entry and before "<", so a second request sent too
            // early would log its arrival before the first "<".
            await Task.Delay(delay);
            lock (log) log.Add("<");
            context.Response.StatusCode = status;
            // The headers array holds name and value pairs in turn.
            for (int i = 0; i < headers.Length; i += 2) context.Response.AppendHeader(headers[i], headers[i + 1]);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public Uri Url(string path) => new Uri(root + path);
        public void Dispose() => listener.Close();
    }

    static readonly string[] none = new string[0];

    /// <summary>Steps frames, so HttpWWW's coroutines run, until the promise settles (5 s at most).</summary>
    static T Await<T>(Promise<T> promise) where T : class
    {
        T val = null;
        Error err = null;
        promise.Match(v => val = v, e => err = e);
        // Null means still pending, so T must be a class; the loop makes at most 500 steps with 10
        // ms sleeps, about 5 s.
        for (int i = 0; i < 500 && val == null && err == null; i++) { Host.Step(); Thread.Sleep(10); }
        Assert.Null(err);
        Assert.NotNull(val);
        return val;
    }

    [Fact]
    public void ThrottleSendsQueuedRequestsOneAtATimeInOrder()
    {
        // The 50 ms delay leaves time for a second request to arrive early if the throttle let it
        // through.
        using var server = new Server((req, body) => (200, none, req.Url.AbsolutePath)) { delay = 50 };
        var throttle = new HttpThrottle(Make<HttpWWW>("http"), 1);
        var settled = new List<string>();
        // The promises are all created at once, so the throttle queues b and c behind a.
        var promises = new[] { "a", "b", "c" }.Select(p => throttle.Get(server.Url(p), new HttpOptions())).ToList();
        promises.ForEach(p => p.MatchVal(r => settled.Add(r.bodyText)));
        // Waiting for the last promise is enough, because the log and the settled list check the
        // order.
        Await(promises[2]);
        Assert.Equal(new[] { "GET /a", "<", "GET /b", "<", "GET /c", "<" }, server.log);
        Assert.Equal(new[] { "/a", "/b", "/c" }, settled);
    }

    [Fact]
    public void RetryRepeatsAFailedGetOnceAndNeverAPost()
    {
        using var server = new Server((req, body) => (503, none, "busy"));
        var retry = new HttpRetry(Make<HttpWWW>("http"));
        // The retried GET still resolves rather than rejecting, carrying the 503 status and its
        // reason text as error.
        IHttpResponse response = Await(retry.Get(server.Url("down")));
        Assert.Equal(503, response.status);
        Assert.Equal("503 Service Unavailable", response.error);
        Assert.Equal(new[] { "GET /down", "<", "GET /down", "<" }, server.log);

        server.log.Clear();
        // A POST gets the same 503 and is sent only once.
        Await(retry.Post(server.Url("down"), Encoding.UTF8.GetBytes("x")));
        Assert.Equal(new[] { "POST /down", "<" }, server.log);
    }

    [Fact]
    public void RedirectResendsThePostOn307AndTurnsA303WithARelativeLocationIntoAGet()
    {
        // The server variable is declared first so that the handler can read server.root when it
        // builds the absolute Location for the 307.
        Server server = null;
        var bodies = new List<string>();
        server = new Server((req, body) =>
        {
            lock (bodies) bodies.Add(body);
            switch (req.Url.AbsolutePath)
            {
                // The 307 gives an absolute Location, and the 303 after it gives a relative path
                // that must be resolved against the request URL.
                case "/old": return (307, new[] { "Location", server.root + "form" }, "");
                case "/form": return (303, new[] { "Location", "/done" }, "");
                default: return (200, none, "ok");
            }
        });
        using (server)
        {
            var redirect = new HttpRedirect(Make<HttpWWW>("http"));
            IHttpResponse response = Await(redirect.Post(server.Url("old"), Encoding.UTF8.GetBytes("name=x")));
            Assert.Equal(200, response.status);
            Assert.Equal("ok", response.bodyText);
            Assert.Equal(new[] { "POST /old", "<", "POST /form", "<", "GET /done", "<" }, server.log);
            // The POST body is sent again after the 307, and the GET after the 303 has an empty
            // body.
            Assert.Equal(new[] { "name=x", "name=x", "" }, bodies);
        }
    }

    [Fact]
    public void CookiesSendBackWhatAResponseSet()
    {
        // The login sets three cookies: one whose expiry has a two-digit year, one with no
        // attributes and one with a four-digit year, and all three must be sent back.
        using var server = new Server((req, body) => req.Url.AbsolutePath == "/login"
            ? (200, new[] { "Set-Cookie", "session=abc; expires=Thu, 31-Dec-99 23:59:59 UTC; path=/", "Set-Cookie", "theme=dark",
                "Set-Cookie", "lang=en; expires=Thu, 31 Dec 2099 23:59:59 GMT; path=/" }, "")
            : (200, none, ""));
        var cookies = new Cookies(Make<HttpWWW>("http"));
        Await(cookies.Get(server.Url("login")));
        Await(cookies.Get(server.Url("me")));
        // The second request is the one to /me, and HttpListener's header lookup ignores case.
        string sent = server.requests[1].Headers["cookie"];
        Assert.Contains("session=abc", sent);
        Assert.Contains("theme=dark", sent);
        Assert.Contains("lang=en", sent);
    }

    static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);
    /// <summary>
    /// A data chunk: a 4-byte ASCII type, the payload length in BitConverter's byte order, 8 zero
    /// bytes, the payload, then zero padding to a multiple of 16; a 5-byte payload gets (16 - 5) %
    /// 16 = 11 bytes of padding, and a 16-byte payload gets none.
    /// </summary>
    static byte[] Data(string type, params byte[] payload) => Ascii(type).Concat(BitConverter.GetBytes(payload.Length))
        .Concat(new byte[8]).Concat(payload).Concat(new byte[(16 - payload.Length % 16) % 16]).ToArray();
    /// <summary>
    /// A container chunk: "MARM", the length of the joined children, a 4-byte type and 4 zero
    /// bytes, then the children with no padding.
    /// </summary>
    static byte[] Marm(string type, params byte[][] children)
    {
        byte[] body = children.SelectMany(c => c).ToArray();
        return Ascii("MARM").Concat(BitConverter.GetBytes(body.Length)).Concat(Ascii(type)).Concat(new byte[4]).Concat(body).ToArray();
    }

    [Fact]
    public void MarmLoaderReadsAChunkTreeAndRefusesBadOrTrailingChunks()
    {
        var url = new Uri("http://assets.test/mesh");
        // A MESH container holds a VERT chunk, a nested MRPH container with one TGT0 chunk, and a
        // NAME chunk.
        byte[] file = Marm("MESH", Data("VERT", 1, 2, 3, 4, 5), Marm("MRPH", Data("TGT0", 9)), Data("NAME", Ascii("head")));
        MarmLoader.IChunk root = null;
        MarmLoader.Parse(file, url).Match(c => root = c, e => Assert.Fail(e.ToString()));
        Assert.True(root.MatchesType("MESH"));
        Assert.Equal(new[] { "VERT", "MRPH", "NAME" }, root.children.Select(c => Encoding.ASCII.GetString(c.type)));
        // GetChunkBytes returns only the payload, without the padding.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, root.children[0].GetChunkBytes());
        Assert.Equal(new byte[] { 9 }, root.children[1].children[0].GetChunkBytes());
        uint name = 0;
        // The reader reads the 4 bytes of "head" as a UInt32, which is compared with
        // BitConverter's reading of the same bytes.
        root.children[2].MakeReader().ReadUInt32().MatchVal(v => name = v);
        Assert.Equal(BitConverter.ToUInt32(Ascii("head"), 0), name);

        string Code(byte[] bytes) => MarmLoader.Parse(bytes, url).Match(c => "ok", e => e.code);
        byte[] overrun = Data("VERT", 1, 2, 3);
        // Overwriting the first byte of the length field makes the chunk claim more bytes than its
        // container holds.
        overrun[4] = 200;
        Assert.Equal("ML-7", Code(Marm("MESH", overrun)));
        // One extra byte after the root chunk is refused.
        Assert.Equal("ML-6", Code(file.Concat(new byte[] { 0 }).ToArray()));
        // A data chunk with no MARM container at the top is refused.
        Assert.Equal("ML-5", Code(Data("MESH", 1)));
    }

    [Fact]
    public void LoadSettingsTakeStoredValuesAndDropOneThatFailsToParse()
    {
        // Each setting is stored as JSON text, and "no" is not a valid JSON value for the boolean.
        PlayerPrefs.SetString(LoadSettings.lodSettingsKey, "[{\"lodLevel\": \"Low\", \"maxCoveragePercent\": 50}]");
        PlayerPrefs.SetString(LoadSettings.materialTypeKey, "\"PhysicallyLit\"");
        PlayerPrefs.SetString(LoadSettings.startBlinksTypeKey, "false");
        PlayerPrefs.SetString(LoadSettings.loadSolbenixAnimsTypeKey, "no");

        LoadSettings settings = LoadSettings.LoadWithLocalSettings();
        Assert.Equal(LodLevel.Low, settings.lodSettings.Single().lodLevel);
        Assert.Equal(50f, settings.lodSettings[0].maxCoveragePercent);
        Assert.Equal(MaterialType.PhysicallyLit, settings.materialType);
        Assert.False(settings.autoStartBlinks);
        // The setting that failed to parse falls back to true, and its key is deleted, while the
        // valid keys stay.
        Assert.True(settings.loadSolbenixAnimations);
        // A setting with nothing stored is true.
        Assert.True(settings.autoStartAttachmentIdles);
        Assert.False(PlayerPrefs.HasKey(LoadSettings.loadSolbenixAnimsTypeKey));
        Assert.True(PlayerPrefs.HasKey(LoadSettings.materialTypeKey));
    }
}
