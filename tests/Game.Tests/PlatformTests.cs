/*
 * Tests the platform pieces: a pole trigger that starts a moving platform and makes a bridge
 * solid, switch triggers that play clips and show objects, a spline interpolator, and a player
 * riding a platform. Set writes non-public instance fields by reflection, which is how the
 * platform's points and speed are given.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlatformTests : SceneTest
{
    /// <summary>
    /// GetField returns null when no non-public instance field has that name, so a misspelt field
    /// fails at SetValue.
    /// </summary>
    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

    static T Trigger<T>(string name, Vector3 at) where T : MonoBehaviour
    {
        var box = Make<BoxCollider>(name, at);
        box.isTrigger = true;
        return box.gameObject.AddComponent<T>();
    }

    [Fact]
    public void PoleStartsThePlatformShuttlingBetweenItsPointsSwitchesShowAndTheSplinePassesItsPoints()
    {
        var platform = Make<Rigidbody>("Platform");
        platform.isKinematic = true;
        var mover = platform.gameObject.AddComponent<MovingPlatform>();
        Set(mover, "platform", platform.transform);
        Set(mover, "startTransform", Make("Start").transform);
        Set(mover, "endTransform", Make("End", new Vector3(4, 0, 0)).transform);
        Set(mover, "platformSpeed", 2f);
        var pole = Trigger<EndPole>("Pole", new Vector3(0, 0, 10));
        pole.move1 = mover;
        var bridge = Make<MeshCollider>("Bridge", new Vector3(0, 0, -10));
        bridge.isTrigger = true;
        pole.obj = bridge.gameObject;
        var press = Make<MeshCollider>("Switch", new Vector3(0, 0, 20));
        press.isTrigger = true;
        press.gameObject.AddComponent<AudioSource>();
        var rotator = press.gameObject.AddComponent<TriggerColliderSwitch>();
        rotator.switchpress = new AudioClip();
        rotator.obj = Make<Animation>("Machine").gameObject;
        var later = Trigger<EnableSwitch>("Later", new Vector3(0, 0, 20));
        later.Switch = Make("Lever");
        var shown = Trigger<SwitchActive>("Shown", new Vector3(0, 0, 20));
        shown.switchActive = Make("Button");
        // A crate, not the player, is moved from the pole into the switches. 1.1 s later nothing
        // may have started: the platform is at the origin, the switch objects are hidden, no press
        // has sounded and both colliders are still triggers.
        var crate = Make<BoxCollider>("Crate", new Vector3(0, 0, 10));
        Host.Step();
        crate.transform.position = new Vector3(0, 0, 20);
        Host.Run(1.1f);
        // The crate is removed before the player enters.
        UnityEngine.Object.Destroy(crate.gameObject);
        Assert.Equal(Vector3.zero, platform.transform.position);
        Assert.False(later.Switch.activeSelf || shown.switchActive.activeSelf || press.GetComponent<AudioSource>().played.Count > 0);
        Assert.True(bridge.isTrigger && press.isTrigger);

        // The player entering the pole makes the bridge solid. At the switches it plays the press
        // sound, enables six machine clips, makes the switch solid and shows the button, while the
        // lever appears only after another second.
        var player = Make<CharacterController>("Player", new Vector3(0, 0, 10), "Player");
        Host.Step();
        Assert.False(bridge.isTrigger);
        player.transform.position = new Vector3(0, 0, 20);
        Host.Step();
        Assert.Contains(rotator.switchpress, press.GetComponent<AudioSource>().played);
        foreach (string clip in new[] { "Revolve", "Revolve2", "PlatformRotate1", "BotMovement2", "BotMovementBack", "RotateNode" })
            Assert.True(rotator.obj.GetComponent<Animation>()[clip].enabled, clip);
        Assert.False(press.isTrigger);
        Assert.True(shown.switchActive.activeSelf);
        Assert.False(later.Switch.activeSelf);
        Host.Run(1);
        Assert.True(later.Switch.activeSelf);

        // Over 250 frames, y + z must stay 0 while x shuttles between about 0 and 4. back is set
        // only once x has passed 3.9 and then dropped below 0.1.
        float min = 0, max = 0;
        bool back = false;
        for (int i = 0; i < 250; i++)
        {
            Host.Step();
            Vector3 p = platform.transform.position;
            Assert.Equal(0, p.y + p.z, 4);
            min = Math.Min(min, p.x);
            max = Math.Max(max, p.x);
            back |= max > 3.9f && p.x < 0.1f;
        }
        Assert.InRange(min, -0.05f, 0);
        Assert.InRange(max, 3.9f, 4.05f);
        Assert.True(back);

        // Interp(0) must give the second point and Interp(1) the fifth. Interp(0.5) falls midway
        // between (2,0,0) and (3,0,0), at (2.5, −0.125, 0): it dips below their y 0 because the
        // neighbours on either side sit at y 1.
        var spline = new SplineBuilder(new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(2, 0, 0),
            new Vector3(3, 0, 0), new Vector3(4, 1, 0), new Vector3(5, 0, 0));
        Assert.Equal(new Vector3(1, 1, 0), spline.Interp(0));
        Assert.Equal(new Vector3(2.5f, -0.125f, 0), spline.Interp(0.5f));
        Assert.Equal(new Vector3(4, 1, 0), spline.Interp(1));
    }

    [Fact]
    public void PlayerStandingOnAMovingPlatformRidesItToItsEnd()
    {
        // The 2 by 2 platform runs from x 10 to 13 at speed 1, so after 2.9 s it should be near x
        // 12.9. The player, started 1.5 above it, must have kept the same x and be grounded.
        var platform = Make<BoxCollider>("Platform", new Vector3(10, 0, 0));
        platform.transform.localScale = new Vector3(2, 1, 2);
        platform.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var mover = platform.gameObject.AddComponent<MovingPlatform>();
        Set(mover, "platform", platform.transform);
        Set(mover, "startTransform", Make("Start", new Vector3(10, 0, 0)).transform);
        Set(mover, "endTransform", Make("End", new Vector3(13, 0, 0)).transform);
        Set(mover, "platformSpeed", 1f);
        var player = Make<FPSInputController>("Player", new Vector3(10, 1.5f, 0), "Player");
        Host.Run(2.9f);
        Assert.InRange(platform.transform.position.x, 12.8f, 13);
        Assert.Equal(platform.transform.position.x, player.transform.position.x, 2);
        Assert.True(player.GetComponent<CharacterMotor>().grounded);
    }
}
