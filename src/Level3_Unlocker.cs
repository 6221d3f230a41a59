/*
 * On each Player-tagged trigger entry, calls LevelLeader.ScoreSend3 and stores 3 under the
 * SavedLevel3 PlayerPrefs key.
 */
using UnityEngine;

public class Level3_Unlocker : MonoBehaviour {
	public LevelLeader obj;
	// Use this for initialization
	void Start ()
	{
		
	}
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player") {
			obj.ScoreSend3 ();
			PlayerPrefs.SetInt ("SavedLevel3" , 3);
			print ("SavedLevel = 3");
		}
		
	}
}
