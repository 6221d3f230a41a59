/*
 * Tests the input-driven player cube on a 100 by 100 floor, first with keyboard axes and the jump
 * button, then with touch on the iPhone platform. Cube places the floor under a cube made at y 0.6
 * under the Player label, and the cube is expected to settle at y 0.5.
 */
using UnityEngine;
using Xunit;

public class MovementTests : SceneTest
{
    FPSInputController Cube()
    {
        Make<BoxCollider>("Floor", new Vector3(0, -1, 0)).transform.localScale = new Vector3(100, 1, 100);
        return Make<FPSInputController>("Cube", new Vector3(0, 0.6f, 0), "Player");
    }

    [Fact]
    public void KeyboardMovesAndJumpsAndMoveStateLocksADirection()
    {
        var cube = Cube();
        Host.Run(0.5f);
        float ground = cube.transform.position.y;
        Assert.Equal(0.5f, ground, 2);

        Input.SetAxis("Horizontal", 1);
        Host.Run(0.5f);
        Assert.True(cube.transform.position.x > 2);
        Assert.Equal(1, cube.transform.forward.x, 3);

        Input.SetButton("Jump", true);
        Host.Run(0.1f);
        Assert.True(cube.transform.position.y > ground + 0.2f);
        Input.SetButton("Jump", false);
        Host.Run(1);
        Assert.Equal(ground, cube.transform.position.y, 2);

        // With the horizontal axis still at 1, setting moveState to LEFT must stop x from
        // changing.
        cube.moveState = PLAYER_DIRECTION.LEFT;
        Host.Step();
        float x = cube.transform.position.x;
        Host.Run(0.5f);
        Assert.Equal(x, cube.transform.position.x, 3);
    }

    [Fact]
    public void TouchOnTheLeftHalfMovesLeftOnIPhoneUntilItEnds()
    {
        var cube = Cube();
        Application.platform = RuntimePlatform.IPhonePlayer;
        Host.Run(0.2f);
        // A touch at x 100 counts as the left half of the screen, so within 0.5 s the cube must
        // pass x −2 facing −x. Once the touch ends, it stops.
        Input.SetTouches(new Touch(TouchPhase.Began, new Vector2(100, 500)));
        Host.Run(0.5f);
        float x = cube.transform.position.x;
        Assert.True(x < -2);
        Assert.Equal(-1, cube.transform.forward.x, 3);

        Input.SetTouches(new Touch(TouchPhase.Ended, new Vector2(100, 500)));
        Host.Step();
        x = cube.transform.position.x;
        Host.Run(0.5f);
        Assert.Equal(x, cube.transform.position.x, 3);

        // Jump toggles the motor's jump input: the first call sets it and the second clears it.
        cube.Jump();
        Host.Step();
        Assert.True(cube.GetComponent<CharacterMotor>().inputJump);
        cube.Jump();
        Assert.False(cube.GetComponent<CharacterMotor>().inputJump);
    }
}
