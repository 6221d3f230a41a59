/*
 * On each Player-tagged trigger entry, calls LevelLeader.ScoreSend2 and stores 2 under the
 * SavedLevel2 PlayerPrefs key.
 */
using UnityEngine;

public class Level2_Unlocker : MonoBehaviour {
	public LevelLeader obj;
	// Use this for initialization
	void Start ()
	{
		
	}
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player") {
			obj.ScoreSend2 ();
			PlayerPrefs.SetInt ("SavedLevel2" , 2);
			print ("SavedLevel = 2");
		}
		
	}
}
