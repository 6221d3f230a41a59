/*
 * Runs when a collider enters this trigger and, for the player only, plays a sound, waits, freezes
 * time, hides the score and pause button, plays a full-screen movie, then shows the screen that
 * Start hid.
 */
using UnityEngine;
using System.Collections;
using System;


[System.Serializable]
public class GameEndScreen : MonoBehaviour
{
	public GameObject WorldEndScreen;
	public AudioClip EndLevelSound;
	public GameObject DeathScore;
	public GameObject PauseButton;
	
	// Use this for initialization
	public void Start () 
	{
		WorldEndScreen.SetActive(false);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		
	}
	
	public IEnumerator OnTriggerEnter(Collider col) 
	{	
	print("WinScreen");
		
		if (col.gameObject.tag == "Player") 
		{
			GetComponent<AudioSource>().PlayOneShot (EndLevelSound);
		
			// WaitForSeconds counts scaled time, so the two-second wait has to finish before
			// timeScale is set to 0, or it would never end.
			yield return new WaitForSeconds (2);
			Time.timeScale = 0;
			DeathScore.SetActive(false);
			PauseButton.SetActive(false);
			
			Handheld.PlayFullScreenMovie ("world 3.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
			WorldEndScreen.SetActive(true);
		}
	}
}
