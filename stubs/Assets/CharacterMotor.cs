// Plain stand-in for the character motor of Unity's standard character controllers, which
// FPSInputController requires: it moves the CharacterController by inputMoveDirection, jumps on
// inputJump, falls with gravity and is carried along by what it stands on.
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
	private Transform ground;
	private Vector3 groundPosition;

	void Awake()
	{
		controller = GetComponent<CharacterController>();
	}

	void Update()
	{
		if (ground)
			controller.Move(ground.position - groundPosition);
		velocity.x = inputMoveDirection.x * maxSpeed;
		velocity.z = inputMoveDirection.z * maxSpeed;
		if (grounded && inputJump)
			velocity.y = Mathf.Sqrt(2 * jumpHeight * gravity);
		velocity.y -= gravity * Time.deltaTime;
		CollisionFlags flags = controller.Move(velocity * Time.deltaTime);
		grounded = (flags & CollisionFlags.Below) != 0;
		if (grounded && velocity.y < 0 || (flags & CollisionFlags.Above) != 0 && velocity.y > 0)
			velocity.y = 0;
		RaycastHit hit;
		ground = grounded && Physics.Raycast(transform.position, -Vector3.up, out hit, controller.height) ? hit.transform : null;
		if (ground)
			groundPosition = ground.position;
	}
}
