/*
 * Shows a saved-checkpoint message for one second as soon as a Player-tagged collider enters this
 * trigger; Start hides it beforehand.
 */
using UnityEngine;
using System.Collections;

public class FlashCheckPointSave : MonoBehaviour {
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
			print("Enter CheckPointSave1");
			CheckPointSavedText.gameObject.SetActive (true);
			// A scaled-time wait, which works because Unity runs this trigger as a coroutine.
			yield return new WaitForSeconds(1f);
			CheckPointSavedText.gameObject.SetActive (false);
		}
	}
}
