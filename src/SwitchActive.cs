/*
 * Hides the assigned object at start and shows it once a Player-tagged collider enters this
 * trigger.
 */
using UnityEngine;

public class SwitchActive : MonoBehaviour {

	public GameObject switchActive;

	// Use this for initialization
	void Start () {
		
		switchActive.SetActive (false);
	}
	
	void OnTriggerEnter(Collider Col){

		if (Col.gameObject.tag == "Player")  {
			switchActive.SetActive (true);
		}
	}




}
