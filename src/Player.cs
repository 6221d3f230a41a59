using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the cube and on the avatar: counts deaths for the best-attempts records (LoadBestN) and holds
/// the rig's cameras and joysticks.
/// </summary>
public class Player : MonoBehaviour
{
	public int deaths;
	public int bestattempts;
	public Text BestAttempts;

	public GameObject CubeCamera;
	public GameObject AvatarCamera;

	public J_EasyJoystick movementJoy;
	public J_EasyJoystick camerJoy;

	void OnTriggerEnter(Collider col)
	{
		// A hit by an enemy is a death; Respawn sends the player back on the same hit.
		if (col.tag == "Enemy")
			deaths = deaths + 1;
	}
}
