/*
 * Tests the tutorial flow. GameTutorial opens after about 5 s and runs through its tap-to-continue
 * panels in a fixed order. After the GO text it restores the joysticks and plays the coin camera
 * pan at a slower time scale, then makes the active mode's collider solid. A second scene checks
 * the GOGame path and the coin and end pans, which run when the player tag enters their trigger
 * boxes. Each pan sets its own time scale, hands the view back to the player camera afterwards and
 * turns its trigger solid.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : SceneTest
{
    /// <summary>
    /// The Animation's clip is named after the camera plus "Pan", so a test can see which pan is
    /// playing.
    /// </summary>
    static Camera Cam(string name)
    {
        var cam = Make<Camera>(name);
        cam.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = name + "Pan" };
        return cam;
    }

    /// <summary>
    /// The cube and avatar cameras are one shared object, so the camera checks work in either mode.
    /// </summary>
    static Player Rig(string name)
    {
        var player = Make<Player>(name, default, "Player");
        player.movementJoy = Make<J_EasyJoystick>(name + "MoveJoy");
        player.camerJoy = Make<J_EasyJoystick>(name + "CameraJoy");
        player.CubeCamera = player.AvatarCamera = Make<Camera>(name + "Camera").gameObject;
        return player;
    }

    /// <summary>
    /// Puts a trigger box with component T at x on the line.
    /// </summary>
    static T Pan<T>(float x) where T : Component
    {
        var box = Make<BoxCollider>(typeof(T).Name, new Vector3(x, 0, 0));
        box.isTrigger = true;
        return box.gameObject.AddComponent<T>();
    }

    [Fact]
    public void TutorialPanelsGoInOrderUntilGoThenTheCoinPanAndTheStartAndEndPans()
    {
        foreach (string mode in new[] { "PlayNormal", "PlaySOLBENIX" })
        {
            Assert.Empty(Host.errors);
            Host.NewScene();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt(mode, 1);
            var t = Make<GameTutorial>("Tutorial", new Vector3(0, 50, 0));
            // Every public GameObject field gets an empty object named after the field, so the
            // flow can turn each panel on and off.
            foreach (var f in typeof(GameTutorial).GetFields())
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(t, Make(f.Name));
            t.TapToContinueGame.AddComponent<Button>();
            // Both colliders start as triggers; at the end only the one for the active mode (box
            // for the cube, capsule for the avatar) becomes solid.
            var box = t.gameObject.AddComponent<BoxCollider>();
            var capsule = t.gameObject.AddComponent<CapsuleCollider>();
            box.isTrigger = capsule.isTrigger = true;
            t.CoinCamera = Cam("CoinCamera");
            t.PlayerCube = Rig("Cube").gameObject;
            t.Avatar = Rig("Avatar").gameObject;
            var player = (mode == "PlayNormal" ? t.PlayerCube : t.Avatar).GetComponent<Player>();
            var camera = player.CubeCamera.GetComponent<Camera>();
            Host.Step();
            Assert.False(t.TransparentBackground.activeSelf || t.GOText.activeSelf || t.CoinCamera.enabled);

            // 5.1 s is just past the point where the tutorial opens.
            Host.Run(5.1f);
            Assert.True(t.TransparentBackground.activeSelf && t.PlayerMovementData.activeSelf && t.TapToContinueCamera.activeSelf);
            // Each tap hides the panel before it and shows the next one, in this order: camera,
            // death, pause, game.
            t.TaptoContinueCamera();
            Assert.True(t.TapToContinueDeath.activeSelf && !t.PlayerMovementData.activeSelf);
            t.TaptoContinueDeath();
            Assert.True(t.TapToContinuePause.activeSelf && !t.CameraMovementData.activeSelf);
            t.TaptoContinuePause();
            Assert.True(t.TapToContinueGame.activeSelf && !t.DeathInfo.activeSelf);
            t.TapToContinueGame.GetComponent<Button>().onClick.Invoke();
            Assert.True(t.GOText.activeSelf && !t.TransparentBackground.activeSelf);
            // The movement joystick stays still while GO shows.
            Assert.Equal(Vector2.zero, player.movementJoy.speed);

            Host.Run(1.1f);
            Assert.False(t.GOText.activeSelf);
            // After GO the joystick speeds are set to 3,3 for movement and 80,40 for the camera.
            Assert.Equal(new Vector2(3, 3), player.movementJoy.speed);
            Assert.Equal(new Vector2(80, 40), player.camerJoy.speed);
            Assert.True(t.CoinCamera.enabled && !camera.enabled);
            Assert.Equal("CoinCameraPan", t.CoinCamera.GetComponent<Animation>().playing);
            // The coin pan runs at 0.4 speed for about 2.5 s.
            Assert.Equal(0.4f, Time.timeScale);
            Host.Run(2.6f);
            Assert.True(camera.enabled && !t.CoinCamera.enabled && t.DeactivateDamp.activeSelf);
            Assert.Equal(mode == "PlayNormal", !box.isTrigger);
            Assert.Equal(mode == "PlaySOLBENIX", !capsule.isTrigger);
        }

        Assert.Empty(Host.errors);
        Host.NewScene();
        var go = Make<GOGame>("GOGame");
        go.GOText = Make("GOText");
        go.obj = Make<ApplicationLoad>("ApplicationLoad");
        go.obj.JoyObj = Make("Joystick");
        var playerCamera = Make<Camera>("PlayerCamera");
        var coin = Pan<CoinTutorial>(10);
        coin.CoinCamera = Cam("CoinCamera");
        coin.PlayerCamera = playerCamera;
        coin.CoinData = Make("CoinData");
        coin.CoinArrow = Make("CoinArrow");
        var end = Pan<EndTutorial>(20);
        end.EndPointCamera = Cam("EndPointCamera");
        end.PlayerCamera = playerCamera;
        end.EndpoinData = Make("EndpoinData");
        end.EndPointArrow = Make("EndPointArrow");
        var cube = Make<BoxCollider>("Cube", default, "Player").gameObject;
        Host.Step();
        // Boxes that aren't tagged Player pass both pans and must start neither.
        PassOther(10, 20);
        Assert.False(go.obj.JoyObj.activeSelf || go.GOText.activeSelf || coin.CoinCamera.enabled || end.EndpoinData.activeSelf);
        Host.Run(5.1f);
        Assert.True(go.GOText.activeSelf);
        // GO shows for about 1 s, and then the joystick comes back.
        Host.Run(1);
        Assert.True(go.obj.JoyObj.activeSelf && !go.GOText.activeSelf);

        MoveTo(cube, 10);
        Assert.True(coin.CoinCamera.enabled && coin.CoinData.activeSelf && !playerCamera.enabled);
        // The coin pan runs at 0.4 speed; the end pan at 20 runs at 0.5 for about 2 s, then the
        // time scale returns to 1.
        Assert.Equal(0.4f, Time.timeScale);
        Host.Run(2.6f);
        Assert.True(playerCamera.enabled && !coin.CoinData.activeSelf && !coin.GetComponent<BoxCollider>().isTrigger);
        MoveTo(cube, 20);
        Assert.True(end.EndPointCamera.enabled && !playerCamera.enabled);
        Assert.Equal(0.5f, Time.timeScale);
        Host.Run(2.1f);
        // Each pan makes its own trigger solid afterwards, so it can't run a second time.
        Assert.True(playerCamera.enabled && !end.EndpoinData.activeSelf && !end.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal(1, Time.timeScale);
    }
}
