using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using SOLBENIX;
using SolbenixService;
using UnityEngine;
using Xunit;

/// <summary>A test against the web-service stand-in, started on a loopback port of the test's own and serving
/// a copy of its asset folder; the SDK's settings point at it.</summary>
public abstract class ServiceTest : SceneTest
{
    static readonly HttpClient browserClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
    protected readonly string assets = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid());
    protected readonly SolbenixServer server;
    readonly Action<string> hostOpenURL = Host.openURL;

    protected ServiceTest()
    {
        foreach (string file in Directory.GetFiles(AssetFolder(), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, Path.GetRelativePath(AssetFolder(), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        server = SolbenixServer.Start(0, assets);
        ServiceProvider.Get();
        Solbenix.Disconnect();
        Settings.oauth.authorizeUrl = server.AuthorizeUrl.ToString();
        Settings.oauth.bootstrapUrl = server.BootstrapUrl.ToString();
    }

    public override void Dispose()
    {
        Solbenix.Disconnect();
        server.Dispose();
        Directory.Delete(assets, true);
        Host.openURL = hostOpenURL;
        base.Dispose();
    }

    static string AssetFolder([CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "../../stubs/SolbenixService/assets");

    /// <summary>Steps frames until the promise settles (10 s at most).</summary>
    protected static (T val, Error err) Wait<T>(Promise<T> promise)
    {
        bool done = false; T val = default; Error err = null;
        promise.Match(v => { val = v; done = true; }, e => { err = e; done = true; });
        for (var until = DateTime.UtcNow.AddSeconds(10); !done && DateTime.UtcNow < until; Thread.Sleep(2)) Host.Step();
        Assert.True(done, "still pending");
        return (val, err);
    }

    protected static T Loaded<T>(Promise<T> promise)
    {
        var (val, err) = Wait(promise);
        Assert.Null(err);
        return val;
    }

    static HttpResponseMessage Open(string url) => browserClient.Send(new HttpRequestMessage(HttpMethod.Get, url));

    /// <summary>The browser's first step: the sign-in page answers with a redirect to the redirect URL and its fragment.</summary>
    protected static string SignInRedirect(string url) => Open(url).Headers.Location.OriginalString;

    /// <summary>A desktop browser: follows the redirect without its fragment, then does what the page's script does
    /// (window.location.assign(prefix + window.location.hash.substring(1))).</summary>
    protected static void Browse(string url)
    {
        string location = SignInRedirect(url);
        int hash = location.IndexOf('#');
        string page = Open(location.Substring(0, hash)).Content.ReadAsStringAsync().Result;
        var script = Regex.Match(page, @"assign\(\s*""([^""]*)""\s*\+\s*window\.location\.hash\.substring\(1\)");
        Assert.True(script.Success, page);
        Open(script.Groups[1].Value + location.Substring(hash + 1));
    }

    /// <summary>A token kept on the device from an earlier sign-in.</summary>
    protected void KeepToken() =>
        PlayerPrefs.SetString(OAuthSettings.tokenKey, SignInRedirect(server.AuthorizeUrl + "?client_id=test&redirect_uri=http://x/").Split("#token=")[1]);

    protected UserModel SignedIn()
    {
        KeepToken();
        return Loaded(Solbenix.Connect(true));
    }
}
