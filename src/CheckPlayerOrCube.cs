using UnityEngine;

/// <summary>
/// Holds the two player rigs and shows the one the play mode chose: the cube for "PlayNormal", the
/// avatar for "PlaySOLBENIX".
/// </summary>
public class CheckPlayerOrCube : MonoBehaviour
{
	public GameObject PlayerCube;
	public GameObject Avatar;

	void Awake()
	{
		if (PlayerPrefs.HasKey("PlayNormal"))
		{
			PlayerCube.SetActive(true);
			Avatar.SetActive(false);
		}
		else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
		{
			PlayerCube.SetActive(false);
			Avatar.SetActive(true);
		}
	}
}
