/*
 * Tests the SDK demo components wired by hand as their scenes would wire them: buttons, panels, a
 * dropdown and a toggle are linked to the demo methods, then invoked like user clicks while
 * visible state is asserted. The constructor picks a free loopback port for the sign-in redirect
 * URL and routes URL opens to Browse. Until steps frames while polling for sign-in and asset
 * loading, and Loaded reads the finished asset from a promise.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SOLBENIX;
using SOLBENIX.Demos;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The SDK's demo scenes, built as their scenes would be, signing in through the desktop browser.</summary>
public class DemoTests : ServiceTest
{
    public DemoTests()
    {
        // Port 0 lets the operating system choose an unused port. The port is read back and the
        // listener stopped at once, leaving only the number for the redirect URL.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Settings.oauth.winRedirectUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        // Any URL the code under test opens goes to Browse.
        Host.openURL = Browse;
    }

    /// <summary>Steps frames until the condition holds (10 s at most).</summary>
    static void Until(Func<bool> done)
    {
        // The condition is polled between frames, with a 2 ms sleep each time. When the 10 s
        // deadline passes, the final assert fails with a message instead of looping forever.
        for (var until = DateTime.UtcNow.AddSeconds(10); !done() && DateTime.UtcNow < until; Thread.Sleep(2)) Host.Step();
        Assert.True(done(), "still waiting");
    }

    /// <summary>
    /// A null parent leaves the button at the scene root. Wiring onClick lets a test call Invoke as
    /// a click would.
    /// </summary>
    static Button Button(string name, UnityAction onClick, Transform parent = null)
    {
        var button = Make<Button>(name);
        button.transform.SetParent(parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    [Fact]
    public void TitleScreenConnectsShowsTheUserAndAvatarThenDisconnects()
    {
        // The menu needs an AudioSource and a tap clip for its sounds, and each of its GameObject
        // fields gets an Animation object so panel and clip calls work.
        var menu = Make<OnGUI>("Main Camera");
        menu.gameObject.AddComponent<AudioSource>();
        menu.tap = new AudioClip();
        foreach (var f in typeof(OnGUI).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            f.SetValue(menu, Make<Animation>(f.Name).gameObject);
        var title = Make<ConnectSOLBENIX>("SOLBENIX UI");
        // The play button calls the menu's mode handler, which hides the title panels. The
        // disconnect button is a child of the user info panel, so it shows only while that panel
        // is active.
        title.ConnectWithSOLBENIX = Button("Connect", title.Connect).gameObject;
        title.PlayWithSOLBENIX = Button("Play", menu.PlaySOLBENIX).gameObject;
        title.UserInfoPanel = Make("User Info");
        title.DisconnectSOLBENIXButton = Button("Disconnect", title.DisconnectSOLBENIX, title.UserInfoPanel.transform).gameObject;
        title.userInfo = Make<Canvas>("User Info Canvas");
        title.userInfo.enabled = false;
        title.userInfoUI = title.UserInfoPanel.AddComponent<UserInfoUI>();
        title.userInfoUI.username = Make<Text>("Username");
        title.avatar = Make("Avatar");
        // Panels reports activeInHierarchy in the order connect, play, user info, disconnect, so
        // the disconnect value also reflects its parent panel.
        bool[] Panels() => new[] { title.ConnectWithSOLBENIX, title.PlayWithSOLBENIX, title.UserInfoPanel, title.DisconnectSOLBENIXButton }
            .Select(p => p.activeInHierarchy).ToArray();

        Host.Step();
        // Before sign-in, only the connect button is shown.
        Assert.Equal(new[] { true, false, false, false }, Panels());

        title.ConnectWithSOLBENIX.GetComponent<Button>().onClick.Invoke();
        // Connecting is asynchronous. The avatar gaining a LocalAssetLoader marks that loading has
        // begun, and the loaded avatarObject must be that same GameObject.
        Until(() => title.avatar.GetComponent<LocalAssetLoader>() != null);
        Assert.Same(title.avatar, Loaded(title.avatar.GetComponent<LocalAssetLoader>().assetPromise).avatarObject);
        Assert.Equal("ada", title.userInfoUI.username.text);
        Assert.True(title.userInfo.enabled);
        Host.Step();
        // One frame after the load, connect is hidden and play, user info and disconnect are
        // shown.
        Assert.Equal(new[] { false, true, true, true }, Panels());

        // Play hides all four. Returning to the main menu restores the signed-in layout, not the
        // connect button.
        title.PlayWithSOLBENIX.GetComponent<Button>().onClick.Invoke();
        Host.Step();
        Assert.Equal(new[] { false, false, false, false }, Panels());
        menu.BacktoMainMenu();
        Host.Step();
        Assert.Equal(new[] { false, true, true, true }, Panels());

        // Disconnecting clears the connected flag and brings back the signed-out layout.
        title.DisconnectSOLBENIXButton.GetComponent<Button>().onClick.Invoke();
        Host.Step();
        Assert.False(Solbenix.connected);
        Assert.Equal(new[] { true, false, false, false }, Panels());
    }

    [Fact]
    public void ConnectionButtonLoadsTheAvatarAndRemovesItOnDisconnect()
    {
        // The test makes no buttons here; it clicks Connect and Disconnect by name through Host.
        Make<ConnectionController>("Demo");
        Host.Step();
        Host.Click("Connect");
        Host.Step();
        Until(() => UnityEngine.Object.FindObjectOfType<LocalAssetLoader>() != null);
        var loader = UnityEngine.Object.FindObjectOfType<LocalAssetLoader>();
        Assert.Single(Loaded(loader.assetPromise).attachmentObjects);
        Assert.True(Solbenix.connected);

        // After disconnecting, the loader must compare equal to null, as destroyed Unity objects
        // do, and no SolbenixAnimator may remain.
        Host.Click("Disconnect");
        Host.Step();
        Assert.False(Solbenix.connected);
        Assert.True(loader == null);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SolbenixAnimator>());
    }

    [Fact]
    public void OutlineButtonTogglesOnlyWhileAnAnimatorIsInTheScene()
    {
        // The Outline is read from the ToggleOutline's own object. With no Animator in the scene,
        // the click leaves the outline enabled; once one exists, each click flips it.
        var toggle = Make<ToggleOutline>("Outlined");
        var outline = toggle.GetComponent<Outline>();
        var button = Button("ToggleOutline", toggle.Toggle);
        button.onClick.Invoke();
        Assert.True(outline.enabled);
        Make<Animator>("Avatar");
        button.onClick.Invoke();
        Assert.False(outline.enabled);
        button.onClick.Invoke();
        Assert.True(outline.enabled);
    }

    [Fact]
    public void ActionControllerDrivesTheAttachmentIdlesBlinksControlsAndAvatar()
    {
        // The UI root starts inactive, and the test waits for the demo to show it after the avatar
        // loads.
        var ui = Make("UI");
        ui.SetActive(false);
        var demo = Make<ActionController>("Avatar");
        demo.ui = ui;
        var dropdown = Make<Dropdown>("AttachmentSelect");
        dropdown.captionText = Make<Text>("Caption");
        dropdown.options.Add(new Dropdown.OptionData { text = "Option A" });
        // The dropdown and blink listeners ignore their value argument and call the demo methods
        // directly.
        dropdown.onValueChanged.AddListener(_ => demo.AttachmentSelectDropdownChange());
        var start = Button("StartIdle", demo.StartIdle);
        var pause = Button("PauseIdle", demo.PauseIdle);
        var reset = Button("ResetIdle", demo.ResetIdle);
        var startAll = Button("StartAllIdles", demo.StartAllIdles);
        var pauseAll = Button("PauseAllIdles", demo.PauseAllIdles);
        var resetAll = Button("ResetAllIdles", demo.ResetAllIdles);
        var blink = Make<Toggle>("Blink");
        blink.onValueChanged.AddListener(_ => demo.ToggleBlinks());
        var panel = Make("Instruction Panel");
        var showControls = Button("ShowControls", demo.ShowControls);
        var label = Make<Text>("Label");
        label.transform.SetParent(showControls.transform);
        // States steps a frame before reading interactable, so changes the demo makes during its
        // frame update are seen.
        bool[] States(Button[] buttons)
        {
            Host.Step();
            return buttons.Select(b => b.interactable).ToArray();
        }
        var one = new[] { start, pause, reset };
        var all = new[] { startAll, pauseAll, resetAll };

        // Before loading finishes, the instruction panel is hidden and the dropdown caption says
        // nothing is loaded.
        Host.Step();
        Assert.False(panel.activeSelf);
        Assert.Equal("No attachments loaded", dropdown.captionText.text);
        // Once loaded, the single attachment's name must be the only dropdown option, which means
        // Option A was replaced.
        AssetInfo info = Loaded(demo.assetPromise);
        Until(() => ui.activeSelf);
        GameObject hat = info.attachmentObjects.Single();
        Assert.Equal(new[] { hat.name }, dropdown.options.Select(o => o.text));
        var idle = hat.GetComponent<SolbenixAnimator>();
        Assert.True(blink.isOn);

        // Each triple is start, pause, reset, with true meaning interactable. While idling, only
        // start is off; while paused, only pause is off. After a single reset, the all group also
        // turns reset off.
        Assert.Equal(new[] { false, true, true }, States(one));
        Assert.Equal(new[] { false, true, true }, States(all));
        pause.onClick.Invoke();
        Assert.True(idle.IsPaused());
        Assert.Equal(new[] { true, false, true }, States(one));
        Assert.Equal(new[] { true, false, true }, States(all));
        start.onClick.Invoke();
        Assert.False(idle.IsPaused());
        reset.onClick.Invoke();
        Assert.False(idle.IsActive());
        Assert.Equal(new[] { true, false, true }, States(one));
        Assert.Equal(new[] { true, false, false }, States(all));
        startAll.onClick.Invoke();
        Assert.Equal(new[] { false, true, true }, States(all));
        pauseAll.onClick.Invoke();
        Assert.True(idle.IsPaused());
        resetAll.onClick.Invoke();
        Assert.False(idle.IsActive() || idle.IsPaused());

        // Turning the toggle off must stop blinks on the avatar's own SolbenixAnimator, which is
        // separate from the hat's.
        blink.isOn = false;
        Assert.False(demo.GetComponent<SolbenixAnimator>().GetBlinksActive());
        showControls.onClick.Invoke();
        Assert.True(panel.activeSelf);
        Assert.Equal("Hide Controls", label.text);

        // After up and right are held for 0.2 s, z must be −0.25 and the yaw 340°. With
        // LeftControl also held for another 0.2 s, the position must be exactly (−0.25, 0.25,
        // −0.25).
        Input.SetKey(KeyCode.UpArrow, true);
        Input.SetKey(KeyCode.RightArrow, true);
        Host.Run(0.2f);
        Assert.Equal(-0.25f, demo.transform.position.z, 3);
        Assert.Equal(340f, demo.transform.eulerAngles.y, 1);
        Input.SetKey(KeyCode.LeftControl, true);
        Host.Run(0.2f);
        Assert.Equal(new Vector3(-0.25f, 0.25f, -0.25f), demo.transform.position);
    }
}
