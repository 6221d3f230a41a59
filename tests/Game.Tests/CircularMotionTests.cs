/*
 * Checks that a player facing a target moves toward it with the arrow keys, circles it at a fixed
 * distance with the horizontal axis, collects a coin on the way, and loads Level2 on touching an
 * enemy.
 */
using UnityEngine;
using Xunit;

public class CircularMotionTests : SceneTest
{
    [Fact]
    public void ArrowsMoveTowardTheTargetSidewaysCirclesItCoinsGoAndAnEnemyLoadsLevel2()
    {
        var body = Make<CharacterController>("Player", Vector3.zero, "Player");
        var mover = body.gameObject.AddComponent<CircularMotion>();
        mover.target = Make("Target", new Vector3(10, 5, 0)).transform;
        var coin = Make<BoxCollider>("Coin", new Vector3(3, 0, 1.5f));
        Make<BoxCollider>("Spikes", new Vector3(3.6f, 0, 3.5f), "Enemy");
        Host.Step();
        // The target is at +x, so after the height difference is ignored the player faces x = 1.
        Assert.Equal(1, mover.transform.forward.x, 3);

        Input.SetKey(KeyCode.UpArrow, true);
        Host.Run(0.06f);
        Input.SetKey(KeyCode.UpArrow, false);
        // A short press moves the player straight toward the target, to x 3.
        Assert.Equal(3, body.transform.position.x, 2);

        // Circling keeps the horizontal distance at 7 (from x 10 minus 3), keeps the player facing
        // the target, and passes through the coin at (3,0,1.5).
        Input.SetAxis("Horizontal", -1);
        Host.Run(0.3f);
        Assert.True(coin == null);
        Assert.True(body.transform.position.z > 1);
        Vector3 toTarget = mover.target.position - body.transform.position;
        toTarget.y = 0;
        Assert.Equal(7, toTarget.magnitude, 0);
        Assert.True(Vector3.Dot(mover.transform.forward, toTarget.normalized) > 0.99f);
        Assert.Null(Host.requestedScene);

        // More circling reaches the spikes at (3.6,0,3.5), near the radius-7 circle, and Level2 is
        // requested.
        Host.Run(0.3f);
        Assert.Equal("Level2", Host.requestedScene);
    }
}
