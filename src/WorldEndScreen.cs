/*
 * Runs the end-of-world sequence. Start picks the player object and main camera from PlayerPrefs
 * keys and hides the overlay objects. The trigger plays a camera pan, a sound and the player's
 * exit, then freezes time and shows the overlays. The WinScreen methods restore time scale and
 * load a level by name.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WorldEndScreen : MonoBehaviour
{
	public Camera EndCutScene;
	
	public Camera MainCamera;
	
	public GameObject Player;
	
	public GameObject CubePlayer; public GameObject AvatarPlayer; public GameObject BlackFadePlain; public GameObject ds;
	public AudioClip endSound;
	public float speed;
	
	void  Start (){
		// If neither key exists, Player and MainCamera keep their Inspector values.
		if(PlayerPrefs.HasKey ("PlayNormal")){
				Player = CubePlayer ;
				MainCamera = GameObject.Find ("PlayerCamera").GetComponent<Camera>();
		}
		else if(PlayerPrefs.HasKey ("PlaySOLBENIX")){
				Player = AvatarPlayer ;
				MainCamera = GameObject.Find ("AvatarCamera").GetComponent<Camera>();
		}
		EndCutScene.GetComponent<Camera>().enabled = false;
		BlackFadePlain.SetActive (false);ds.SetActive (false);
	}

	void  Update (){
	
	}
	
	IEnumerator  OnTriggerEnter ( Collider col  ){
	 print ("enterFinalTrigger");
		if(col.gameObject.tag =="Player"){
					EndCutScene.GetComponent<Camera>().enabled = true;
					MainCamera.enabled= false;
					EndCutScene.GetComponent<Animation>().Play("EndPan1");
					Player.GetComponent<AudioSource>().enabled = false;
					GetComponent<AudioSource>().PlayOneShot (endSound);
				if(PlayerPrefs.HasKey ("PlayNormal"))
				Player.GetComponent<Animation>().Play ("GoUp");
				else if(PlayerPrefs.HasKey ("PlaySOLBENIX"))
				Player.GetComponent<Rigidbody>().velocity = transform.up * speed;
					// The wait comes before the freeze because WaitForSeconds counts scaled time
					// and would not end once timeScale is 0.
					yield return new WaitForSeconds(5);
					Time.timeScale = 0;
					BlackFadePlain.SetActive (true);
					ds.SetActive (true);
	}
	
	}
	
	public void  WinScreen1 ( int level   ){
		// Time was frozen by the trigger, so it is restored before the next scene loads.
		Time.timeScale = 1;
		// The scene name is the prefix plus the number; e.g. level 3 gives "Level3", and in
		// WinScreen2 "W2_Level3".
		Application.LoadLevel ("Level" + level );
	}
	
	public void  WinScreen2 ( int level   ){
		Time.timeScale = 1;
		Application.LoadLevel ("W2_Level" + level );
	}
	
	public void  WinScreen3 ( int level   ){
		Time.timeScale = 1;
		Application.LoadLevel ("W3_Level" + level );
	}
	
	void  Main (){}
}
