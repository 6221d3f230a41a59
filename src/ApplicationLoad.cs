using UnityEngine;

/// <summary>
/// Holds the on-screen joystick, which GOGame and LoadWinScreen hide and show.
/// </summary>
public class ApplicationLoad : MonoBehaviour
{
	public GameObject JoyObj;
}
