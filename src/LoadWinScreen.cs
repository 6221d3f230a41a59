/*
 * Ends a level when a Player-tagged collider enters this trigger: it shows the end particle, mutes
 * the selected player object and plays the end sound, then after one second pauses time and shows
 * the win screen.
 */
using UnityEngine;
using System.Collections;

public partial class LoadWinScreen : MonoBehaviour
{   
    public GameObject WinScreen;
    public ApplicationLoad obj;
	public GameObject endParticle;
	public AudioClip EndLevelSound;
	public GameObject obj1;
	public CheckPlayerOrCube CheckObj;
	// Use this for initialization
	void Start ()
	{
		// With neither key saved, obj1 keeps its Inspector value; PlayNormal takes precedence when
		// both keys exist.
		if(PlayerPrefs.HasKey("PlayNormal"))
		{
			obj1=CheckObj.PlayerCube;
		}
		else if(PlayerPrefs.HasKey("PlaySOLBENIX"))
		{
			obj1=CheckObj.Avatar;
		}
		endParticle.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
    {
	
	}
	IEnumerator OnTriggerEnter(Collider col)
	{
		print("WinScreen");
		if(col.gameObject.tag =="Player")
		{
			endParticle.gameObject.SetActive(true);
			obj1.GetComponent<AudioSource>().enabled=false;
			GetComponent<AudioSource>().PlayOneShot(EndLevelSound);
			yield return new WaitForSeconds(1f);
			Time.timeScale=0;
			WinScreen.SetActive (true);
			obj.JoyObj.gameObject.SetActive(false);
		}
	}
	
	public void WinScreen1(int level) {
		// Undoes the trigger's pause, which would otherwise carry into the loaded scene; level 3
		// loads "Level3".
		Time.timeScale = 1;
		Application.LoadLevel("Level"+level);
	}
	public void WinScreen2(int level) {
		Time.timeScale = 1;
		Application.LoadLevel("W2_Level"+level);
	}
	public void WinScreen3(int level) {
		Time.timeScale = 1;
		Application.LoadLevel("W3_Level"+level);
	}
}
