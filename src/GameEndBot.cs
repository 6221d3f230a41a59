/*
 * Plays the key-collect sound and destroys any Key-tagged object that physically collides with
 * this object.
 */
using UnityEngine;

public class GameEndBot : MonoBehaviour {

	public AudioClip KeyCollect;
	// Use this for initialization
	void Start () {
	
	}

	void OnCollisionEnter(Collision Col){

		if(Col.gameObject.tag == "Key"){
			GetComponent<AudioSource>().PlayOneShot(KeyCollect);
			Destroy(Col.gameObject);
		}
	}

}
