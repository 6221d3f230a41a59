/*
 * Places level-end triggers along x: win at 10, game end at 20, world end screen at 30 and world
 * end at 40. Level clears PlayerPrefs down to one mode key and builds the two rigs, their cameras
 * and the two triggers that both modes use. The test adds the other two triggers and moves the rig
 * into each one in turn. Each screen should freeze time at scale 0, and a button handler should
 * then request the next scene and restore scale 1. The level is rebuilt in the second mode to
 * check the avatar rig.
 */
using UnityEngine;
using Xunit;

public class LevelEndTests : SceneTest
{
    /// <summary>
    /// End names the trigger box after the script type and gives it an AudioSource for the script's
    /// sounds.
    /// </summary>
    static T End<T>(float x) where T : Component
    {
        var box = Make<BoxCollider>(typeof(T).Name, new Vector3(x, 0, 0));
        box.isTrigger = true;
        box.gameObject.AddComponent<AudioSource>();
        return box.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Each camera carries an Animation so pans such as EndPan1 can be read back.
    /// </summary>
    static Camera Cam(string name)
    {
        var cam = Make<Camera>(name);
        cam.gameObject.AddComponent<Animation>();
        return cam;
    }

    /// <summary>
    /// Rigs carry the parts the scripts act on: an AudioSource that is disabled on a win, an
    /// Animation that plays GoUp and a Rigidbody that is given an upward velocity.
    /// </summary>
    static GameObject Rig(string name)
    {
        var rig = Make<BoxCollider>(name, default, "Player").gameObject;
        rig.AddComponent<AudioSource>();
        rig.AddComponent<Animation>();
        rig.AddComponent<Rigidbody>();
        return rig;
    }

    /// <summary>A level in the given mode ending in a win trigger at x 10 and a world-end trigger at x 30.</summary>
    static (CheckPlayerOrCube, LoadWinScreen, WorldEndScreen) Level(string mode)
    {
        // Deleting all keys first means the level sees only the one mode key set here.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt(mode, 1);
        var rigs = Make<CheckPlayerOrCube>("Players");
        rigs.PlayerCube = Rig("Cube");
        rigs.Avatar = Rig("Avatar");
        Cam("PlayerCamera");
        Cam("AvatarCamera");
        var win = End<LoadWinScreen>(10);
        win.CheckObj = rigs;
        win.obj = Make<ApplicationLoad>("ApplicationLoad");
        win.obj.JoyObj = Make("Joystick");
        win.WinScreen = Make("WinScreen");
        win.WinScreen.SetActive(false);
        win.endParticle = Make("EndParticle");
        var world = End<WorldEndScreen>(30);
        world.EndCutScene = Cam("EndCutScene");
        world.CubePlayer = rigs.PlayerCube;
        world.AvatarPlayer = rigs.Avatar;
        world.BlackFadePlain = Make("BlackFadePlain");
        world.ds = Make("ds");
        // In the avatar mode, entering this trigger is expected to leave the avatar's velocity at
        // (0, 2, 0).
        world.speed = 2;
        return (rigs, win, world);
    }

    [Fact]
    public void EndTriggersFreezeOnTheirScreensAndTheButtonsLoadTheNextLevel()
    {
        // The played-movies list belongs to the Handheld type rather than the scene, so it is
        // cleared before use.
        Handheld.moviesPlayed.Clear();
        var (rigs, win, world) = Level("PlayNormal");
        var cube = rigs.PlayerCube;
        var gameEnd = End<GameEndScreen>(20);
        gameEnd.WorldEndScreen = Make("EndScreen");
        gameEnd.DeathScore = Make("DeathScore");
        gameEnd.PauseButton = Make("PauseButton");
        var worldEnd = End<WorldEnd>(40);
        worldEnd.EndCutScene = Cam("EndCutScene2");
        worldEnd.PlayerCamera = GameObject.Find("PlayerCamera").GetComponent<Camera>();
        worldEnd.Player = cube;
        worldEnd.BlackFadePlain = Make<Animator>("BlackFadePlain2").gameObject;
        worldEnd.WorldEndScreen = Make("WorldEndScreen");
        worldEnd.endParticle = Make("EndParticle2");
        Host.Step();
        // Non-player objects pass through all four triggers. 5.2 s later nothing has shown, time
        // runs normally and no movie has played.
        PassOther(10, 20, 30, 40);
        Host.Run(5.2f);
        Assert.False(win.endParticle.activeSelf || win.WinScreen.activeSelf || gameEnd.WorldEndScreen.activeSelf || world.ds.activeSelf || worldEnd.WorldEndScreen.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(Handheld.moviesPlayed);

        // Entering the win trigger shows the particle at once, disables the cube's AudioSource and
        // plays the win sound. After 1.1 s, time is frozen on the win screen with the joystick
        // hidden.
        MoveTo(cube, 10);
        Assert.True(win.endParticle.activeSelf);
        Assert.False(cube.GetComponent<AudioSource>().enabled);
        Assert.Single(win.GetComponent<AudioSource>().played);
        Host.Run(1.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(win.WinScreen.activeSelf);
        Assert.False(win.obj.JoyObj.activeSelf);
        // WinScreen1(2) requests Level2. WinScreen2 and WinScreen3 add the W2_ and W3_ prefixes,
        // as in W2_Level1 and W3_Level4.
        win.WinScreen1(2);
        Assert.Equal(("Level2", 1f), (Host.requestedScene, Time.timeScale));

        // The game-end trigger plays one movie and freezes on its screen within 2.1 s, hiding the
        // death score and the pause button.
        MoveTo(cube, 20);
        Host.Run(2.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(new[] { "world 3.mp4" }, Handheld.moviesPlayed);
        Assert.True(gameEnd.WorldEndScreen.activeSelf);
        Assert.False(gameEnd.DeathScore.activeSelf || gameEnd.PauseButton.activeSelf);
        win.WinScreen2(1);
        Assert.Equal(("W2_Level1", 1f), (Host.requestedScene, Time.timeScale));

        // The world-end screen trigger switches to its cut camera, playing EndPan1 while the cube
        // plays GoUp. After 5.1 s, time is frozen with the black fade and ds shown.
        MoveTo(cube, 30);
        Assert.True(world.EndCutScene.enabled && !worldEnd.PlayerCamera.enabled);
        Assert.Equal("EndPan1", world.EndCutScene.GetComponent<Animation>().playing);
        Assert.Equal("GoUp", cube.GetComponent<Animation>().playing);
        Host.Run(5.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(world.BlackFadePlain.activeSelf && world.ds.activeSelf);
        win.WinScreen3(4);
        Assert.Equal(("W3_Level4", 1f), (Host.requestedScene, Time.timeScale));

        MoveTo(cube, 40);
        Assert.True(worldEnd.endParticle.activeSelf && worldEnd.EndCutScene.enabled);
        Host.Run(5.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(worldEnd.BlackFadePlain.activeSelf && worldEnd.WorldEndScreen.activeSelf);

        // No errors may have been logged before the scene is replaced.
        Assert.Empty(Host.errors);
        Host.NewScene();
        (rigs, win, world) = Level("PlaySOLBENIX");
        var avatar = rigs.Avatar;
        Host.Step();
        MoveTo(avatar, 10);
        Assert.False(avatar.GetComponent<AudioSource>().enabled);
        Host.Run(1.1f);
        win.WinScreen1(3);
        MoveTo(avatar, 30);
        Assert.False(GameObject.Find("AvatarCamera").GetComponent<Camera>().enabled);
        Assert.Equal(new Vector3(0, 2, 0), avatar.GetComponent<Rigidbody>().velocity);
        Host.Run(5.1f);
        world.WinScreen2(5);
        Assert.Equal(("W2_Level5", 1f), (Host.requestedScene, Time.timeScale));
    }
}
