/*
 * Runs each cutscene trigger script through one parameterized test that works by reflection. The
 * test builds a trigger collider and fills each public Camera or GameObject field of the script
 * with a new object named after the field. It then asserts space-separated specs before the player
 * enters, during the cutscene and after its wait. Check parses and asserts those specs, or applies
 * them when inverted. State snapshots every field's object so the test can show that a non-player
 * passing through changes nothing.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CutsceneTests : SceneTest
{
    // Spec tokens: "field:+" camera enabled / object shown, "field:-" disabled / hidden or gone,
    // "field:Clip" clip playing on the field's Animation; "gameObject" is the trigger itself.
    static void Check(Component script, string spec, bool invert = false)
    {
        // Empty tokens are dropped, so an empty spec, such as the empty after column of the
        // zero-wait rows, asserts nothing.
        foreach (string token in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = token.Split(':');
            // A name other than gameObject must be a public field of the script, because GetField
            // returns null for an unknown name and GetValue is then called on null.
            object o = p[0] == "gameObject" ? script.gameObject : script.GetType().GetField(p[0]).GetValue(script);
            // A field may hold a GameObject or a Component, and both resolve to the owning
            // GameObject for the visibility and clip checks.
            var go = o as GameObject ?? ((Component)o).gameObject;
            // A value other than + or - is a clip name that must be enabled in that object's
            // Animation. For example, CutScene:Pan1 checks the Pan1 state on the CutScene camera.
            // For + and -, cameras are compared by enabled and other objects by activeInHierarchy.
            if (p[1] != "+" && p[1] != "-")
                Assert.True(go.GetComponent<Animation>()[p[1]].enabled, token);
            else if (invert)
                ((Camera)o).enabled = p[1] == "-";
            else
                Assert.True((p[1] == "+") == (o is Camera cam ? cam.enabled : go.activeInHierarchy), token);
        }
    }

    /// <summary>Each field's object: shown, clips played, camera enabled.</summary>
    static string State(Component script) => string.Join(" ", script.GetType().GetFields()
        .Select(f => f.GetValue(script) as GameObject ?? (f.GetValue(script) as Component)?.gameObject).Where(go => go != null)
        .Select(go => $"{go.activeSelf}/{go.GetComponent<Animation>().played.Count}/{go.GetComponent<Camera>()?.enabled}"));

    /// <summary>
    /// Each row holds the script type, the cutscene length in seconds, the during spec and the
    /// after spec. A wait of 0 expects the effects and the trigger's removal at once. A negative
    /// wait takes the path with no player entry.
    /// </summary>
    [Theory]
    [InlineData(typeof(CamerSwitch), 2.5f, "CutCam:+ MainCamera:- CutCam:Cut anm:Block anm:RotateUp", "CutCam:- MainCamera:+ gameObject:-")]
    [InlineData(typeof(AutomateBot), 2.5f, "BotCam:+ PlayerCam:- blackBox:+ baseCubes:- stopmovingplatform:- anim1:BotStart",
        "BotCam:+ PlayerCam:- anim:MainBot anim2:BotSlide anim3:SurfaceUp anim4:PlaneDown gameObject:-")]
    [InlineData(typeof(DoorDown1), 2f, "CutScene:+ PlayerCamera:- CutScene:Pan1 anim1:Door1 obj2:+", "CutScene:- PlayerCamera:+ obj2:- gameObject:-")]
    [InlineData(typeof(DoorDown2), 2f, "CutScene:+ PlayerCamera:- CutScene:Pan2 anim2:Door2", "CutScene:- PlayerCamera:+ gameObject:-")]
    [InlineData(typeof(OpenDoorBot), 3f, "CutScene1:+ BotCamera:- CutScene1:Cut anim1:OpenDoor2Up anim2:OpenDoor1 gameObject:SwitchDoor3",
        "CutScene1:- PlayerCamera:+ BotCamera:- gameObject:-")]
    [InlineData(typeof(TriangleSetup), 9f, "CutScene:+ PlayerCamera:- CutScene:Cut anim1:Triangle1 anim2:Triangle2", "CutScene:- PlayerCamera:+ anim3:PathAnim1 gameObject:-")]
    [InlineData(typeof(TriggerBlackBar), 3f, "CutCamera:+ PlayerCamera:- CutCamera:Cut anim:FinalBar partEffect:-", "CutCamera:- PlayerCamera:+ gameObject:-")]
    [InlineData(typeof(CarryTile), 0f, "anm:TileFloat anm:DoorUp gameObject:-", "")]
    [InlineData(typeof(DoorTrigger), 0f, "obj2:DoorNormal gameObject:-", "")]
    [InlineData(typeof(DestroyParticle), 0f, "partEffect:- gameObject:-", "")]
    // No wait: maincameraswitch, which nothing in these classes calls, as an animation event would.
    [InlineData(typeof(EnableBot), -1f, "", "BotCamera:- PlayerCamera:+")]
    [InlineData(typeof(Entry), -1f, "", "CutScene1:- PlayerCamera:+")]
    [InlineData(typeof(FinalDoor), -1f, "", "CutScene1:- BotCamera:+")]
    public void PlayerEntrySwitchesCamerasPlaysClipsThenReturnsTheViewAndTheTriggerIsGone(Type type, float wait, string during, string after)
    {
        // The trigger carries an Animation and an AudioSource from the start, because specs such
        // as gameObject:SwitchDoor3 check a clip on the trigger itself.
        var trigger = Make<BoxCollider>("Trigger");
        trigger.isTrigger = true;
        trigger.gameObject.AddComponent<Animation>();
        trigger.gameObject.AddComponent<AudioSource>();
        var script = trigger.gameObject.AddComponent(type);
        // Each camera gets an Animation whose clip is named Cut, which is what tokens like
        // CutCam:Cut check. Each GameObject field gets its own Animation object so anim:Clip
        // tokens can be read.
        foreach (var f in type.GetFields())
            if (f.FieldType == typeof(Camera))
            {
                var cam = Make<Camera>(f.Name);
                cam.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "Cut" };
                f.SetValue(script, cam);
            }
            else if (f.FieldType == typeof(GameObject))
                f.SetValue(script, Make<Animation>(f.Name).gameObject);
        // One frame lets the script run its start-up before anything is asserted.
        Host.Step();
        if (wait < 0)
        {
            // With invert, the camera tokens are applied rather than asserted, each set to the
            // opposite of the spec. For example, BotCamera:- leaves BotCamera enabled, so the
            // maincameraswitch message must flip every camera before the final Check passes.
            // Because this branch casts to Camera, the specs of these rows name only cameras.
            Check(script, after, invert: true);
            script.gameObject.SendMessage("maincameraswitch");
        }
        else
        {
            string before = State(script);
            // A non-player object passes through at x 0, and the trigger must survive with every
            // field's state unchanged, so only the player starts the cutscene.
            PassOther(0);
            Assert.True(trigger);
            Assert.Equal(before, State(script));
            // The player is a CharacterController made at the trigger's position under the Player
            // label.
            Make<CharacterController>("Player", Vector3.zero, "Player");
            Host.Step();
            Check(script, during);
            // Checking 0.1 s before the wait ends and again 0.2 s later brackets the switch-back.
            // For a 2.5 s row, the during spec must still hold at 2.4 s and the after spec at 2.6
            // s.
            Host.Run(wait - 0.1f);
            Check(script, during);
            Host.Run(0.2f);
        }
        Check(script, after);
    }
}
