// The host's part: builds the title menu and one small level as their scenes would, presses the
// menu's buttons, drives the cube through the level with input and prints what happens.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static GameObject Make(string name, float x, float y = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static void Main()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "example-prefs-" + Guid.NewGuid() + ".txt");

        // Title scene: the menu on "Main Camera", its panels, and buttons wired to its methods.
        Host.NewScene();
        var menu = Add<OnGUI>(Make("Main Camera", 0, tag: "MainCamera"));
        Add<AudioSource>(menu.gameObject);
        foreach (var f in typeof(OnGUI).GetFields())
            if (f.FieldType == typeof(GameObject))
                f.SetValue(menu, Add<Animation>(Make(f.Name, 0)).gameObject);
        Button Wire(string label, Action onClick)
        {
            var b = Add<Button>(Make(label, 0));
            b.onClick.AddListener(() => { Console.WriteLine("[host] tap " + label); onClick(); });
            return b;
        }
        var play = Wire("Play", menu.Play);
        var world1 = Wire("World 1", menu.World1Select);
        var level2 = Wire("Level 2", () => menu.World1(2));
        Host.Step();
        Console.WriteLine("Title shown: " + menu.FlummoxTitle.activeSelf + ", world select shown: " + menu.WorldSelectionScreen.activeSelf);
        play.onClick.Invoke();
        Console.WriteLine("World select shown: " + menu.WorldSelectionScreen.activeSelf + ", mode PlayNormal: " + PlayerPrefs.HasKey("PlayNormal"));
        world1.onClick.Invoke();
        Console.WriteLine("World 1 levels shown: " + menu.World1Levels.activeSelf);
        level2.onClick.Invoke();
        Console.WriteLine("Scene asked for: " + Host.requestedScene);

        // Level2: floor, the cube, spawn point, checkpoint, two coins, an enemy and the goal.
        Host.NewScene();
        Add<Camera>(Make("Main Camera", 0, 3, "MainCamera"));
        Add<BoxCollider>(Make("Floor", 10, -1)).transform.localScale = new Vector3(60, 1, 10);
        var spawn = Make("SpawnPoint", 0, 0.5f);
        var cube = Make("PlayerCube", 0, 0.5f, "Player");
        var input = Add<FPSInputController>(cube);
        var player = Add<Player>(cube);
        Add<AudioSource>(cube);
        player.BestAttempts = Add<Text>(Make("BestAttempts", 0));
        var respawn = Add<Respawn>(cube);
        respawn.SpawnPoint = spawn.transform;
        respawn.player = cube;
        var avatar = Make("Avatar", 0, 0.5f, "Player");
        Add<Player>(avatar);
        var rigs = Add<CheckPlayerOrCube>(Make("Rigs", 0));
        rigs.PlayerCube = cube;
        rigs.Avatar = avatar;

        var coins = Add<FlashCoins>(cube);
        coins.TotalCoin = 2;
        coins.FlashCoinNo = Make("CoinPopup", 0);
        coins.countCoin = Add<Text>(Make("CoinCount", 0));
        coins.EndParticle = Make("EndParticle", 14);
        coins.EndPoint = Make("Exit", 14);
        foreach (float x in new[] { 2f, 6f })
        {
            var coin = Make("Coin", x, 0.5f, "Coin");
            Add<SphereCollider>(coin);
            Add<MeshRenderer>(coin);
        }

        var checkpoint = Add<Checkpoint>(Make("Checkpoint", 4, 0.5f));
        Add<BoxCollider>(checkpoint.gameObject).isTrigger = true;
        Add<MeshRenderer>(checkpoint.gameObject).material = new Material(Shader.Find("Diffuse")) { name = "CheckPointOff" };
        checkpoint.SpawnPoint = spawn.transform;
        checkpoint.CheckPointTexture = new Material(Shader.Find("Diffuse")) { name = "CheckPointOn" };

        var enemy = Make("Enemy", 9, -0.25f, "Enemy");
        enemy.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        Add<BoxCollider>(enemy).isTrigger = true;

        var goal = Make("Goal", 14, 0.5f);
        Add<BoxCollider>(goal).isTrigger = true;
        Add<AudioSource>(goal);
        var record = Add<LoadBest2>(goal);
        record.obj = rigs;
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
        Console.WriteLine("Playing as " + (cube.activeSelf ? "the cube" : "the avatar") + ", best attempts so far: " + player.bestattempts);
        Input.SetAxis("Horizontal", 1);
        int deaths = 0;
        bool jumped = false;
        for (int frame = 0; frame < 1500 && !win.WinScreen.activeSelf; frame++)
        {
            Host.Step();
            if (player.deaths != deaths)
            {
                deaths = player.deaths;
                Console.WriteLine($"Hit the enemy: death {deaths}, respawned at x = {cube.transform.position.x:F1}");
            }
            bool jump = deaths > 0 && !jumped && cube.transform.position.x > 7;
            Input.SetButton("Jump", jump);
            jumped |= jump;
            if (Time.frameCount % 25 == 0)
                Console.WriteLine($"  t = {Time.time:F1}s cube at x = {cube.transform.position.x:F1}, coins {coins.countCoin.text}, exit shown: {coins.EndPoint.activeSelf}");
        }
        Input.SetAxis("Horizontal", 0);
        Console.WriteLine("Checkpoint material: " + checkpoint.GetComponent<Renderer>().material.name);
        Console.WriteLine("Win screen shown: " + win.WinScreen.activeSelf + ", time scale " + Time.timeScale + ", joystick shown: " + win.obj.JoyObj.activeSelf);
        Console.WriteLine("Best attempts on Level2: " + PlayerPrefs.GetInt("attempts2") + " (shown: " + player.BestAttempts.text + ")");
        win.WinScreen1(3);
        Console.WriteLine("Next scene asked for: " + Host.requestedScene + ", time scale " + Time.timeScale);
        File.Delete(PlayerPrefs.path);
    }
}
