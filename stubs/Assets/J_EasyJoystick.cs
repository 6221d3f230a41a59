// Plain stand-in for the on-screen joystick of a touch-controls asset (the J_Easy*Template shells
// are named after it): each frame it moves, or with turn set turns, what it drives by the host's
// input on the stick times speed, so a speed of 0 locks it.
using UnityEngine;

public class J_EasyJoystick : MonoBehaviour
{
	public Vector2 speed;
	public Transform target;
	public bool turn;
	/// <summary>Set by the host: where the finger holds the stick, -1 to 1 on each axis.</summary>
	public Vector2 input;

	void Update()
	{
		if (target == null)
			return;
		Vector2 step = new Vector2(input.x * speed.x, input.y * speed.y) * Time.deltaTime;
		if (turn)
			target.Rotate(-step.y, step.x, 0);
		else if (target.GetComponent<CharacterController>())
			target.GetComponent<CharacterController>().Move(new Vector3(step.x, 0, step.y));
		else
			target.Translate(new Vector3(step.x, 0, step.y));
	}
}
