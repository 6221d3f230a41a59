/*
 * Runs the player cube through trigger columns at given x positions. It checks where the spawn
 * point moves, the respawn on hitting an enemy, the pad's button that places a checkpoint, the
 * tutorial's timed texts and slowdown, and the control scripts that reset checkpoint sets.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CheckpointTests : SceneTest
{
    /// <summary>
    /// Triggers sit at x 10 (checkpoint and its sound), 20 (enemy), 30 (pad) and 40 (tutorial).
    /// </summary>
    [Fact]
    public void CheckpointsMoveTheSpawnRespawnSendsBackAndThePadSpawnsACheckpoint()
    {
        var used = new Material(Shader.Find("Used"));
        var cube = Make<BoxCollider>("Cube", default, "Player").gameObject;
        var player = cube.AddComponent<Player>();
        var respawn = cube.AddComponent<Respawn>();
        respawn.player = cube;
        respawn.SpawnPoint = Make("SpawnPoint").transform;
        Trigger("Enemy", 20, "Enemy");

        var point = Trigger("Checkpoint1", 10).AddComponent<Checkpoint>();
        point.gameObject.AddComponent<MeshRenderer>();
        point.SpawnPoint = respawn.SpawnPoint;
        point.CheckPointTexture = used;
        var saved = point.gameObject.AddComponent<FlashCheckPointSave>().CheckPointSavedText = Make("Saved");
        var sound = Trigger("Checkpoint1Sound", 10).AddComponent<CheckPointEnterSound>();
        var audio = sound.gameObject.AddComponent<AudioSource>();

        var pad = Trigger("Pad", 30).AddComponent<ActivateCheckPoint>();
        pad.gameObject.AddComponent<MeshRenderer>();
        var padAudio = pad.gameObject.AddComponent<AudioSource>();
        pad.gameObject.AddComponent<DefaultCheckPoint>();
        pad.CheckPointTexture = used;
        pad.CheckPointScript = Host.Prefab("CheckPoint");
        var button = Make<Button>("CheckPointButton");
        pad.CheckPointButton = button.gameObject;
        // `MyButton` is non-public, so reflection links the pad to the button.
        typeof(ActivateCheckPoint).GetField("MyButton", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pad, button);

        var tutorial = Trigger("TutorialCheckPoint", 40).AddComponent<CheckPointTutorial>();
        tutorial.gameObject.AddComponent<AudioSource>();
        tutorial.CheckPointData = Make("CheckPointData");
        tutorial.CheckPointSaveText = Make("CheckPointSaveText");
        var box = tutorial.gameObject.AddComponent<CheckPointBoxTrigger>().Trigger1 = Make("Trigger1");
        var saved2 = tutorial.gameObject.AddComponent<Flash2CheckPointSave>().CheckPointSavedText = Make("Saved2");
        Host.Step();
        // Non-player objects passing every trigger change nothing: no texts, no spawn move, no
        // sounds, normal time scale.
        PassOther(10, 30, 40);
        Assert.False(saved.activeSelf || button.gameObject.activeSelf || box.activeSelf || saved2.activeSelf);
        Assert.Equal((0f, 1f, 0, 0), (respawn.SpawnPoint.position.x, Time.timeScale, audio.played.Count, padAudio.played.Count));
        Host.Run(2);
        Assert.False(saved2.activeSelf);

        // Entering the checkpoint moves the spawn to x 10, marks it used and shows the saved text.
        // The text hides again within a second of leaving.
        MoveTo(cube, 10);
        Assert.Equal(10, respawn.SpawnPoint.position.x);
        Assert.Same(used, point.GetComponent<Renderer>().material);
        Assert.True(saved.activeSelf);
        MoveTo(cube, 15);
        Host.Run(1);
        Assert.False(saved.activeSelf);
        // The enemy sends the cube back to x 10 and counts one death. The checkpoint sound played
        // once, on the first entry.
        MoveTo(cube, 20);
        Host.Step();
        Assert.Equal(10, cube.transform.position.x);
        Assert.Equal(1, player.deaths);
        Assert.Single(audio.played);

        MoveTo(cube, 30);
        Assert.Equal(30, cube.transform.position.x);
        Assert.True(button.gameObject.activeSelf);
        // Clicking places the CheckPoint prefab at the pad, and the pad's audio has played twice.
        button.onClick.Invoke();
        Assert.Equal(new Vector3(30, 0, 0), GameObject.Find("CheckPoint").transform.position);
        Assert.Same(used, pad.GetComponent<Renderer>().material);
        Assert.Equal(2, padAudio.played.Count);
        // The tutorial hides the pad button, shows its data and box, and slows time to 0.8. At 1.3
        // s the save text replaces the data, at 2.0 s the second saved text shows, and by 2.6 s
        // time runs at 1 again.
        MoveTo(cube, 40);
        Assert.False(button.gameObject.activeSelf);
        Assert.True(tutorial.CheckPointData.activeSelf && box.activeSelf);
        Assert.Equal(0.8f, Time.timeScale);
        Host.Run(1.3f);
        Assert.True(tutorial.CheckPointSaveText.activeSelf && !tutorial.CheckPointData.activeSelf);
        Host.Run(0.7f);
        Assert.True(saved2.activeSelf);
        Host.Run(0.6f);
        Assert.Equal(1, Time.timeScale);
        // Leaving the tutorial disables its collider, so it fires only once.
        MoveTo(cube, 50);
        Assert.False(tutorial.GetComponent<BoxCollider>().enabled);
    }

    [Theory]
    [InlineData(typeof(ControlCheckPoint2), "TriggerCheck")]
    [InlineData(typeof(ControlCheckPoint3), "Tri")]
    [InlineData(typeof(ControlCheckPoint4), "Trigger")]
    [InlineData(typeof(ControlCheckPoint5), "Trig")]
    public void EachTriggerResetsTheOtherCheckpoints(System.Type type, string trigger)
    {
        // The count comes from the type name's last digit, for example ControlCheckPoint4 gives 4.
        int n = type.Name.Last() - '0';
        var control = Make("Control").AddComponent(type);
        var fresh = new Material(Shader.Find("Default"));
        type.GetField("defaultTexture").SetValue(control, fresh);
        // Arrays are sized n + 1 so indexes match the 1-based names. Slot 0 stays empty and is
        // skipped.
        var points = new MeshRenderer[n + 1];
        var sounds = new BoxCollider[n + 1];
        for (int i = 1; i <= n; i++)
        {
            points[i] = Make<MeshRenderer>("Checkpoint" + i);
            sounds[i] = Make<BoxCollider>("Checkpoint" + i + "Sound", new Vector3(0, 10 * i, 0));
            type.GetField("Checkpoint" + i).SetValue(control, points[i].gameObject);
            type.GetField("Checkpoint" + i + "Sound").SetValue(control, sounds[i].gameObject);
            // The trigger type is looked up by name in the same assembly, for example "Tri3". Its
            // first field of the control type is pointed at `control`.
            var t = Trigger(trigger + i, 10 * i).AddComponent(type.Assembly.GetType(trigger + i));
            t.GetType().GetFields().First(f => f.FieldType == type).SetValue(t, control);
        }
        var cube = Make<BoxCollider>("Cube", default, "Player").gameObject;
        Host.Step();
        for (int k = 1; k <= n; k++)
        {
            for (int i = 1; i <= n; i++)
            {
                // Before each entry every checkpoint is marked used and every sound disabled, so
                // only the trigger entered can switch them back.
                points[i].material = new Material(Shader.Find("Used"));
                sounds[i].enabled = false;
            }
            PassOther(10 * k);
            // A non-player pass leaves all sounds off.
            Assert.All(sounds.Skip(1), s => Assert.False(s.enabled));
            MoveTo(cube, 10 * k);
            for (int i = 1; i <= n; i++)
            {
                // TriggerCheckN resets its own checkpoint; the others reset all but their own.
                bool reset = trigger == "TriggerCheck" ? i == k : i != k;
                Assert.Equal(reset, sounds[i].enabled);
                Assert.Equal(reset, points[i].material == fresh);
            }
        }
    }
}
