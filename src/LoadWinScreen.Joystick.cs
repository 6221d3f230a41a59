/*
 * Adds a joystick object reference to the partial LoadWinScreen component.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public partial class LoadWinScreen : MonoBehaviour
{
	public GameObject JoyObj;
}
