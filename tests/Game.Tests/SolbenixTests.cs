/*
 * Runs sign-in on each platform's reply path, and the REST models, against the local service that
 * ServiceTest starts. Each test gets a free loopback port for the editor's redirect URL. openURL
 * throws unless a test replaces it, so a test that opens a sign-in page without expecting one
 * fails. Mobile and WebGL tests capture the opened URL, step one frame, then send the reply to the
 * SDK object through SendMessage, as the native side would.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using SOLBENIX;
using SolbenixService;
using UnityEngine;
using Xunit;

/// <summary>Sign-in and the REST models against the web-service stand-in, on a loopback port of the test's own.</summary>
public class SolbenixTests : ServiceTest
{
    readonly GameObject sdk;

    public SolbenixTests()
    {
        sdk = ServiceProvider.Get().gameObject; // made on the desktop, so requests go through WWW
        // Binds port 0 to get a free port for the redirect URL, then frees it so the SDK can
        // listen there.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Settings.oauth.editorRedirectUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        // Any test that doesn't expect a sign-in page fails as soon as one is opened.
        Host.openURL = url => throw new InvalidOperationException("no sign-in expected: " + url);
    }

    [Fact]
    public void SignInInTheEditorThenSignOut()
    {
        Application.platform = RuntimePlatform.WindowsEditor;
        // Browse follows the sign-in page the way a desktop browser would, so the reply reaches
        // the editor redirect URL.
        Host.openURL = Browse;
        Assert.False(Solbenix.connected);
        var (user, err) = Wait(Solbenix.Connect(true));
        Assert.Null(err);
        Assert.Equal("ada", user.info.username);
        Assert.True(Solbenix.connected);
        Assert.True(PlayerPrefs.HasKey(OAuthSettings.tokenKey));
        Solbenix.Disconnect();
        Assert.False(Solbenix.connected);
        // Disconnecting also removes the stored token.
        Assert.False(PlayerPrefs.HasKey(OAuthSettings.tokenKey));
    }

    [Fact]
    public void ReturningUserIsConnectedWithoutSignIn()
    {
        KeepToken();
        // A stored token counts as connected even before Connect is called.
        Assert.True(Solbenix.connected);
        Assert.Equal("ada", Wait(Solbenix.Connect(true)).val.info.username);
    }

    [Fact]
    public void RefusedSignInIsRejectedWithItsError()
    {
        server.RefuseSignIn = true;
        Host.openURL = Browse;
        var (user, err) = Wait(Solbenix.Connect(true));
        // The server's refusal reaches the promise as OAN-1, with the OAuth error text as its
        // message.
        Assert.Equal("OAN-1", err.code);
        Assert.Equal("access_denied", err.message);
        Assert.False(Solbenix.connected);
    }

    [Fact]
    public void RelationsLeadToProductsLooksAndAssets()
    {
        var user = SignedIn();
        var cache = ServiceProvider.Get().restCache;
        // The relations map names to URLs, and the REST cache loads a typed model from a URL.
        var outfits = Wait(cache.Get<OutfitCollection, CollectionInfo<OutfitModel>>(user.relations["outfits"])).val;
        OutfitModel street = outfits.info.items[0];
        Assert.Equal(3, Wait(street.GetProducts()).val.info.items.Count);
        Assert.EndsWith("/assets/outfits/1.json", Wait(Look.Get(street)).val.assetUrl.ToString());
        var look = Wait(cache.Get<LookModel, LookInfo>(street.info.lookUrl)).val;
        Assert.EndsWith("/api/products/1001", Wait(look.GetProducts()).val.info.items[0].id.ToString());
        Assert.EndsWith("/assets/avatars/ada.json", Wait(user.GetAssetUrl()).val.ToString());
    }

    [Fact]
    public void PhotoIsPostedToTheFeedOnlyWhenConfirmed()
    {
        SignedIn();
        var bootstrap = Wait(ServiceProvider.Get().bootstrap.Get()).val;
        var feed = Wait(ServiceProvider.Get().restCache.Get<FeedModel, FeedInfo>(bootstrap.relations["feed"])).val;
        var elements = Wait(feed.GetElements()).val;
        var image = new Texture2D(4, 2);

        var declined = elements.PostImage(image);
        // Cancel on the confirmation UI rejects the post with FPUI-02.
        UnityEngine.Object.FindObjectOfType<FeedPostUI>().OnCancel();
        Assert.Equal("FPUI-02", Wait(declined).err.code);
        // Unity's Destroy takes effect at the end of the frame, so one step is needed before the
        // UI is gone.
        Host.Step();
        Assert.Null(UnityEngine.Object.FindObjectOfType<FeedPostUI>());
        // A declined post leaves the feed empty.
        Assert.Empty(Wait(feed.GetElements()).val.info.items);

        var posted = elements.PostImage(image);
        UnityEngine.Object.FindObjectOfType<FeedPostUI>().OnOk();
        var element = Wait(posted).val;
        Assert.Equal("ada", Wait(element.GetUser()).val.info.username);
        Assert.Equal(element.id, Assert.Single(Wait(feed.GetElements()).val.info.items).id);
    }

    [Fact]
    public void AndroidSignInReplyConnects()
    {
        Application.platform = RuntimePlatform.Android;
        string opened = null;
        Host.openURL = url => opened = url;
        var connect = Solbenix.Connect(true);
        Host.Step(); // the reply comes in a later frame
        // The Android reply is the redirect's fragment, the part after '#'.
        sdk.SendMessage("ReceiveAndroidOAuthResponse", SignInRedirect(opened).Split('#')[1]);
        Assert.Equal("ada", Wait(connect).val.info.username);

        // A reply may also carry a parameter with no value.
        Solbenix.Disconnect();
        var again = Solbenix.Connect(true);
        Host.Step();
        // "&remember" is a parameter with no '=' and no value, and it must not stop the token from
        // being read.
        sdk.SendMessage("ReceiveAndroidOAuthResponse", SignInRedirect(opened).Split('#')[1] + "&remember");
        Assert.Equal("ada", Wait(again).val.info.username);
    }

    [Fact]
    public void IOSWebViewSignInReplyGivesTheToken()
    {
        var oauth = Make<OAuthWebViewIOS>("sign-in");
        var url = new Uri(server.AuthorizeUrl + "?client_id=test&redirect_uri=" + Settings.oauth.iosRedirectUrl);
        var token = oauth.Get(url);
        Host.Step(); // the reply comes in a later frame
        oauth.gameObject.SendMessage("OnWebView", SignInRedirect(url.ToString()));
        // The token must be 48 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{48}$", Wait(token).val);
    }

    [Fact]
    public void RefusedIOSSignInReplyRejects()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        server.RefuseSignIn = true;
        string opened = null;
        Host.openURL = url => opened = url;
        var connect = Solbenix.Connect(true);
        Host.Step(); // the reply comes in a later frame
        // The iOS reply is the full redirect URL, which here carries the refusal.
        sdk.SendMessage("RecieveIOSOpenUrl", SignInRedirect(opened));
        var err = Wait(connect).err;
        Assert.Equal("OAI-1", err.code);
        Assert.Equal("access_denied", err.message);
    }

    [Fact]
    public void WebGLSignInReplyWithAnErrorRejects()
    {
        Application.platform = RuntimePlatform.WebGLPlayer;
        // The page answers the callback made next, the one after this probe's.
        int id = int.Parse(Regex.Match(ServiceProvider.Get().externalCallback.Make(data => { }), @"""id"":(\d+)").Groups[1].Value) + 1;
        var connect = Solbenix.Connect(true);
        Host.Step(); // the reply comes in a later frame
        // The callback data is a JSON string inside the JSON message; a null token with an error
        // must reject with OW-1.
        sdk.SendMessage("ExternalCallbackHandler", "{\"id\":" + id + ",\"data\":\"{\\\"token\\\":null,\\\"error\\\":\\\"access_denied\\\"}\"}");
        var err = Wait(connect).err;
        Assert.Equal("OW-1", err.code);
        Assert.False(Solbenix.connected);
    }
}
