// The host's part: starts the web-service stand-in, builds the title menu and one small level as
// their scenes would, presses the menu's buttons (signing in and loading the avatar on the way),
// drives the player through the level with input and prints what happens.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using SOLBENIX;
using SOLBENIX.Demos;
using SolbenixService;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Every object built here lies in the z = 0 plane, and y defaults to 0, so a call like
    /// Make("Exit", 14) places the object at (14, 0, 0) with the tag "Untagged".
    /// </summary>
    static GameObject Make(string name, float x, float y = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// The button sits on its own new object named after the label. Invoking onClick prints the tap
    /// line first and then runs the action, so the host's log shows each press before its effects.
    /// </summary>
    static Button Wire(string label, Action onClick)
    {
        var b = Add<Button>(Make(label, 0));
        b.onClick.AddListener(() => { Console.WriteLine("[host] tap " + label); onClick(); });
        return b;
    }

    static void StepUntil(Func<bool> done)
    {
        // done is checked before each step, so no step runs if the condition already holds. Steps
        // are 2 ms apart, and the loop gives up silently after 20 seconds of wall time, so a
        // caller cannot tell a timeout from success.
        for (var until = DateTime.UtcNow.AddSeconds(20); !done() && DateTime.UtcNow < until; System.Threading.Thread.Sleep(2)) Host.Step();
    }

    static T Wait<T>(Promise<T> promise)
    {
        T val = default;
        bool done = false;
        // Either branch sets done, which ends the stepping. After a failure, or after StepUntil
        // times out, val is still default(T), so reference results come back null.
        promise.Match(v => { val = v; done = true; }, err => { Console.WriteLine("Failed: " + err); done = true; });
        StepUntil(() => done);
        return val;
    }

    /// <summary>The host's browser: loads the sign-in page, follows its redirect without the
    /// fragment, then does what the returned page's script does.</summary>
    static void Browse(string url)
    {
        Console.WriteLine("[browser] open " + url);
        // Automatic redirects are off so the redirect's Location header can be read.
        var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        string location = client.GetAsync(url).Result.Headers.Location.OriginalString;
        int hash = location.IndexOf('#');
        // A browser never sends the fragment to a server, so only the part before '#' is
        // requested. This line needs a '#' in the location.
        string page = client.GetStringAsync(location.Substring(0, hash)).Result;
        var script = Regex.Match(page, @"assign\(\s*""([^""]*)""\s*\+\s*window\.location\.hash\.substring\(1\)");
        // This request repeats what the page's script does: its captured literal followed by the
        // fragment without the '#'. For a location ending in "#x=1", the request goes to the
        // captured text followed by "x=1".
        client.GetStringAsync(script.Groups[1].Value + location.Substring(hash + 1)).Wait();
    }

    static void Main()
    {
        // A fresh prefs file for each run keeps play-mode keys from earlier runs out of this one.
        // The file is deleted only when Main reaches its last line.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "example-prefs-" + Guid.NewGuid() + ".txt");
        using var service = SolbenixServer.Start(0, Path.Combine(AppContext.BaseDirectory, "assets"));
        Settings.oauth.authorizeUrl = service.AuthorizeUrl.ToString();
        Settings.oauth.bootstrapUrl = service.BootstrapUrl.ToString();
        // Binding loopback port 0 makes the OS pick a free port. The listener is stopped right
        // away, so the redirect URL names a port that was free but is no longer held.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        Settings.oauth.winRedirectUrl = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        // Sign-in pages now go through Browse and never reach a real browser.
        Host.openURL = Browse;
        Console.WriteLine("Web-service stand-in at " + service.BaseUrl);

        UserModel user = Title();
        Level(user);
        File.Delete(PlayerPrefs.path);
    }

    /// <summary>Title scene: the menu on "Main Camera" with its panels, the SOLBENIX panels, and
    /// buttons wired to their methods.</summary>
    static UserModel Title()
    {
        Host.NewScene();
        var menu = Add<OnGUI>(Make("Main Camera", 0, tag: "MainCamera"));
        Add<AudioSource>(menu.gameObject);
        // Every public GameObject field of OnGUI gets a new object carrying an Animation and named
        // after the field. Fields the menu reads, such as FlummoxTitle and WorldSelectionScreen,
        // are included.
        foreach (var f in typeof(OnGUI).GetFields())
            if (f.FieldType == typeof(GameObject))
                f.SetValue(menu, Add<Animation>(Make(f.Name, 0)).gameObject);
        var solbenix = Add<ConnectSOLBENIX>(Make("SOLBENIX panels", 0));
        solbenix.ConnectWithSOLBENIX = Make("ConnectWithSOLBENIX", 0);
        solbenix.PlayWithSOLBENIX = Make("PlayWithSOLBENIX", 0);
        solbenix.UserInfoPanel = Make("UserInfoPanel", 0);
        solbenix.DisconnectSOLBENIXButton = Make("DisconnectSOLBENIX", 0);
        solbenix.avatar = Make("Avatar", 0);
        solbenix.userInfo = Add<Canvas>(Make("UserInfo", 0));
        // The user-info canvas starts disabled, so the printout after sign-in shows whether
        // sign-in turned it on.
        solbenix.userInfo.enabled = false;
        solbenix.userInfoUI = Add<UserInfoUI>(solbenix.UserInfoPanel);
        solbenix.userInfoUI.username = Add<Text>(Make("Username", 0));

        var connect = Wire("Connect with SOLBENIX", solbenix.Connect);
        var playAvatar = Wire("Play with SOLBENIX", menu.PlaySOLBENIX);
        var world1 = Wire("World 1", menu.World1Select);
        var level2 = Wire("Level 2", () => menu.World1(2));
        Host.Step();
        Host.Step();
        Console.WriteLine("Title shown: " + menu.FlummoxTitle.activeSelf + ", connect offered: " + solbenix.ConnectWithSOLBENIX.activeSelf);
        connect.onClick.Invoke();
        // This polls until a LocalAssetLoader shows up on the avatar object, and only then waits
        // on its promise. If the load fails, avatar stays null and the counts printed below cannot
        // be read.
        StepUntil(() => solbenix.avatar.GetComponent<LocalAssetLoader>() != null);
        AssetInfo avatar = Wait(solbenix.avatar.GetComponent<LocalAssetLoader>().assetPromise);
        Host.Step();
        Console.WriteLine("Signed in as " + solbenix.userInfoUI.username.text + " (user info shown: " + solbenix.userInfo.enabled + ")");
        Console.WriteLine("Play with avatar offered: " + solbenix.PlayWithSOLBENIX.activeSelf + ", avatar loaded with " +
            avatar.skeletons[0].bones.Length + " bones, " + avatar.attachmentObjects.Count + " attachment and " +
            solbenix.avatar.GetComponentsInChildren<SkinnedMeshRenderer>().Length + " meshes");
        playAvatar.onClick.Invoke();
        // The "PlaySOLBENIX" key is what CheckPlayerOrCube reads in the level to choose the avatar
        // rig over the cube.
        Console.WriteLine("World select shown: " + menu.WorldSelectionScreen.activeSelf + ", mode PlaySOLBENIX: " + PlayerPrefs.HasKey("PlaySOLBENIX"));
        world1.onClick.Invoke();
        level2.onClick.Invoke();
        Console.WriteLine("Scene asked for: " + Host.requestedScene);
        // This returns the signed-in user so the level can load the same avatar.
        return Wait(Solbenix.Connect(true));
    }

    /// <summary>A player rig: the cube, or the avatar with the user's SOLBENIX avatar inside.</summary>
    static GameObject Rig(string name, Transform spawn)
    {
        var rig = Make(name, 0, 0.5f, "Player");
        Add<FPSInputController>(rig);
        Add<AudioSource>(rig);
        // BestAttempts is a Text on a separate object.
        Add<Player>(rig).BestAttempts = Add<Text>(Make(name + " BestAttempts", 0));
        var respawn = Add<Respawn>(rig);
        respawn.SpawnPoint = spawn;
        // Respawn moves this rig itself back to the shared spawn point.
        respawn.player = rig;
        return rig;
    }

    /// <summary>Level2: floor, both rigs, spawn point, checkpoint, two coins, an enemy and the goal.</summary>
    static void Level(UserModel user)
    {
        Host.NewScene();
        Add<Camera>(Make("Main Camera", 0, 3, "MainCamera"));
        // The floor is centred at x = 10 with width 60, so it spans x = -20 to 40. At y = -1 with
        // height 1, its top is at y = -0.5.
        Add<BoxCollider>(Make("Floor", 10, -1)).transform.localScale = new Vector3(60, 1, 10);
        var spawn = Make("SpawnPoint", 0, 0.5f);
        var popup = Make("CoinPopup", 0);
        var count = Add<Text>(Make("CoinCount", 0));
        var exit = Make("Exit", 14);
        var exitParticle = Make("EndParticle", 14);
        var rigs = Add<CheckPlayerOrCube>(Make("Rigs", 0));
        rigs.PlayerCube = Rig("PlayerCube", spawn.transform);
        // CheckPlayerOrCube activates one rig from the prefs key. With neither key set, both rigs
        // stay active.
        rigs.Avatar = Rig("Avatar", spawn.transform);
        foreach (var r in new[] { rigs.PlayerCube, rigs.Avatar })
        {
            var counter = Add<FlashCoins>(r);
            // TotalCoin of 2 matches the two coins placed below, at x = 2 and x = 6. Each rig
            // counts separately but shares the popup, the text and the exit.
            counter.TotalCoin = 2;
            counter.FlashCoinNo = popup;
            counter.countCoin = count;
            counter.EndParticle = exitParticle;
            counter.EndPoint = exit;
        }
        var model = Make("SOLBENIX avatar", 0);
        // Passing false keeps the model's local position at zero, so it sits at the rig's origin.
        model.transform.SetParent(rigs.Avatar.transform, false);
        var loading = Add<LocalAssetLoader>(model).Load(user);

        foreach (float x in new[] { 2f, 6f })
        {
            var coin = Make("Coin", x, 0.5f, "Coin");
            Add<SphereCollider>(coin);
            Add<MeshRenderer>(coin);
        }

        // The checkpoint at x = 4 lies between the coins and the enemy at x = 9, so respawning
        // there means the player must pass the enemy again.
        var checkpoint = Add<Checkpoint>(Make("Checkpoint", 4, 0.5f));
        Add<BoxCollider>(checkpoint.gameObject).isTrigger = true;
        Add<MeshRenderer>(checkpoint.gameObject).material = new Material(Shader.Find("Diffuse")) { name = "CheckPointOff" };
        checkpoint.SpawnPoint = spawn.transform;
        checkpoint.CheckPointTexture = new Material(Shader.Find("Diffuse")) { name = "CheckPointOn" };

        var enemy = Make("Enemy", 9, -0.25f, "Enemy");
        // Half height at y = -0.25 puts the enemy's top at y = 0.
        enemy.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        Add<BoxCollider>(enemy).isTrigger = true;

        var goal = Make("Goal", 14, 0.5f);
        Add<BoxCollider>(goal).isTrigger = true;
        Add<AudioSource>(goal);
        Add<LoadBest2>(goal).obj = rigs;
        var win = Add<LoadWinScreen>(goal);
        win.WinScreen = Make("WinScreen", 0);
        win.WinScreen.SetActive(false);
        win.obj = Add<ApplicationLoad>(Make("ApplicationLoad", 0));
        win.obj.JoyObj = Make("Joystick", 0);
        win.endParticle = Make("LevelEndParticle", 14);
        win.EndLevelSound = new AudioClip { name = "EndLevel" };
        win.CheckObj = rigs;

        // Play: walk right, die on the enemy, come back at the checkpoint, jump the enemy, finish.
        Host.Step();
        // This is read after one step, so the rig shown by CheckPlayerOrCube decides which one is
        // driven. With both active, the avatar is chosen.
        GameObject rig = rigs.Avatar.activeSelf ? rigs.Avatar : rigs.PlayerCube;
        var player = rig.GetComponent<Player>();
        AssetInfo avatar = Wait(loading);
        Console.WriteLine("Playing as " + (rig == rigs.Avatar ? "the avatar of " + user.info.username + " (" + avatar.skeletons[0].bones.Length + " bones)" : "the cube"));
        Input.SetAxis("Horizontal", 1);
        int deaths = 0;
        bool jumped = false;
        // The loop stops when the win screen appears, or after 1500 frames.
        for (int frame = 0; frame < 1500 && !win.WinScreen.activeSelf; frame++)
        {
            Host.Step();
            if (player.deaths != deaths)
            {
                deaths = player.deaths;
                Console.WriteLine($"Hit the enemy: death {deaths}, respawned at x = {rig.transform.position.x:F1}");
            }
            // The first pass runs into the enemy. After respawning at the checkpoint, the jump
            // comes at x > 7, two units before the enemy. jumped latches after that frame, so Jump
            // is held for exactly one frame.
            bool jump = deaths > 0 && !jumped && rig.transform.position.x > 7;
            Input.SetButton("Jump", jump);
            jumped |= jump;
            // The position is logged every 25 frames.
            if (Time.frameCount % 25 == 0)
                Console.WriteLine($"  t = {Time.time:F1}s {rig.name} at x = {rig.transform.position.x:F1}, coins {count.text}, exit shown: {exit.activeSelf}");
        }
        Input.SetAxis("Horizontal", 0);
        Console.WriteLine("Checkpoint material: " + checkpoint.GetComponent<Renderer>().material.name);
        Console.WriteLine("Win screen shown: " + win.WinScreen.activeSelf + ", time scale " + Time.timeScale + ", joystick shown: " + win.obj.JoyObj.activeSelf);
        // "attempts2" is the Level2 record, compared with the text the rig's Player shows.
        Console.WriteLine("Best attempts on Level2: " + PlayerPrefs.GetInt("attempts2") + " (shown: " + player.BestAttempts.text + ")");
        // This presses the win screen's button and then reports which scene was asked for and the
        // time scale.
        win.WinScreen1(3);
        Console.WriteLine("Next scene asked for: " + Host.requestedScene + ", time scale " + Time.timeScale);
    }
}
