// Plain stand-in for the character motor of Unity's standard character controllers, which
// FPSInputController requires: it moves the CharacterController by inputMoveDirection, jumps on
// inputJump and falls with gravity.
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
	public Vector3 inputMoveDirection = Vector3.zero;
	public bool inputJump;
	public float maxSpeed = 6.0F;
	public float gravity = 20.0F;
	public float jumpHeight = 1.0F;
	public bool grounded;

	private Vector3 velocity;
	private CharacterController controller;

	void Awake()
	{
		controller = GetComponent<CharacterController>();
	}

	void Update()
	{
		velocity.x = inputMoveDirection.x * maxSpeed;
		velocity.z = inputMoveDirection.z * maxSpeed;
		if (grounded && inputJump)
			velocity.y = Mathf.Sqrt(2 * jumpHeight * gravity);
		velocity.y -= gravity * Time.deltaTime;
		CollisionFlags flags = controller.Move(velocity * Time.deltaTime);
		grounded = (flags & CollisionFlags.Below) != 0;
		if (grounded && velocity.y < 0 || (flags & CollisionFlags.Above) != 0 && velocity.y > 0)
			velocity.y = 0;
	}
}
