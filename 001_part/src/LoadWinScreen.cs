using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class LoadWinScreen : MonoBehaviour
{
	public GameObject WinScreen;
	public GameObject JoyObj;
	
	public void Start () 
	{
		
	}
	
	
	/// <summary>
	/// Unity runs an IEnumerator trigger handler as a coroutine. The log prints for any collider.
	/// </summary>
	public IEnumerator OnTriggerEnter(Collider col) 
	{
		print("WinScreen");
		
		if (col.gameObject.tag == "Player") 
		{
			// WaitForSeconds counts scaled time, so the wait must end before timeScale becomes 0.
			yield return new WaitForSeconds (1);
			Time.timeScale = 0;
			WinScreen.SetActive(true);
			JoyObj.SetActive(false);
		}
		
	}
	
}
