/*
 * On each Player-tagged trigger entry, calls LevelLeader.ScoreSend1 and stores 1 under the
 * SavedLevel1 PlayerPrefs key.
 */
using UnityEngine;

public class Level1_Unlocker : MonoBehaviour {
	public LevelLeader obj;
	// Use this for initialization
	void Start ()
	{
	
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player") {
			obj.ScoreSend1 ();
			PlayerPrefs.SetInt ("SavedLevel1" , 1);
			print ("SavedLevel = 1");
		}

	}
}
