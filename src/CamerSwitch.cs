/*
 * Plays a cutscene when an object tagged Player enters this trigger: it shows and animates CutCam,
 * animates anm, then after 2.5 seconds turns this object off and returns the view to MainCamera.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CamerSwitch : MonoBehaviour
{
	public Camera CutCam;
	public Camera MainCamera;
	public GameObject anm;
	
	IEnumerator  OnTriggerEnter ( Collider obj   ){
		if (obj.gameObject.tag == "Player") {
			CutCam.GetComponent<Camera>().enabled = true;
			MainCamera.GetComponent<Camera>().enabled = false;
			CutCam.GetComponent<Animation>().Play ();
			anm.GetComponent<Animation>().Play ("Block");
			anm.GetComponent<Animation>().Blend ("RotateUp");
			yield return new WaitForSeconds(2.5f);
			// Inactive objects get no trigger events, so the cutscene does not repeat.
			gameObject.SetActive(false);
			maincameraswitch();
		}
	}
	
	void maincameraswitch(){
		print ("CameraSwitched");
		CutCam.GetComponent<Camera>().enabled = false;
		MainCamera.GetComponent<Camera>().enabled = true;
	}
	
	void  Main (){}
}
