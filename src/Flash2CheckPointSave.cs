/*
 * Briefly shows a saved-checkpoint message when a Player-tagged collider enters this trigger;
 * Start hides the text beforehand.
 */
using UnityEngine;
using System.Collections;

public class Flash2CheckPointSave : MonoBehaviour {
	public GameObject CheckPointSavedText;
	// Use this for initialization
	void Start () {
		CheckPointSavedText.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator OnTriggerEnter(Collider Col){

		if (Col.gameObject.tag == "Player") {
			print("Enter CheckPointSave");
			// Unity runs this trigger as a coroutine, so the text appears at 1.5 s and hides at
			// 2.5 s.
			yield return new WaitForSeconds(1.5f);
			CheckPointSavedText.gameObject.SetActive (true);
			yield return new WaitForSeconds(1f);
			CheckPointSavedText.gameObject.SetActive (false);
		}
	}
}
