/*
 * Keeps Switch hidden until a Player-tagged collider enters this trigger, then reveals it after
 * one second.
 */
using UnityEngine;
using System.Collections;

public class EnableSwitch : MonoBehaviour {
	public GameObject Switch;
	

	// Use this for initialization
	void Start ()
	{
		Switch.SetActive(false);
		

		
	}
	IEnumerator OnTriggerEnter(Collider Col)
	{
		

		if(Col.gameObject.tag =="Player")
		{                  
			print ("SwitchEnter");
			yield return new WaitForSeconds (1);
			Switch.SetActive(true);
		}
		
	}
}
