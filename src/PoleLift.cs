/*
 * Holds a lift object reference set in the Inspector; its method is empty.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PoleLift : MonoBehaviour
{
	public GameObject lift;

	public void start()
	{
		
	}
}
