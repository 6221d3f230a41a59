/*
 * Serializable settings groups: four GameObjects marking camera cast points, and smoothing speeds
 * for location and rotation.
 */
using UnityEngine;

[System.Serializable]
public class CameraColliders
{
	public GameObject castUpLocation;
	public GameObject castDownLocation;
	public GameObject castLeftLocation;
	public GameObject castRightLocation;
}

[System.Serializable]
public class Smooth
{
	public float Location = 15.0F;
	public float Rotation = 5.0F;
}
