/*
 * Serializable mouse-look settings for each axis: a sensitivity plus a minimum and maximum angle.
 */
using UnityEngine;

[System.Serializable]
public class Horizontal
{
	public float mouseSensitivity = 15.0F;
	public float minimumAngle = -360.0F;
	public float maximumAngle = 360.0F;
}

[System.Serializable]
public class Vertical
{
	public float mouseSensitivity = 15.0F;
	public float minimumAngle = -60.0F;
	public float maximumAngle = 60.0F;
}
