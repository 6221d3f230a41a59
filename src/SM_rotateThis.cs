/*
 * Spins the object continuously, with each speed given in degrees per second.
 */
using UnityEngine;

[System.Serializable]
public class SM_rotateThis : MonoBehaviour
{
	public float rotationSpeedX = 90;
	public float rotationSpeedY;
	public float rotationSpeedZ;
	private Vector3 rotationVector = new Vector3(90, 0, 0);
	
	public virtual void Update ()
	{
		// Multiplying by deltaTime makes the rotation rate independent of frame rate.
		transform.Rotate(new Vector3( rotationSpeedX, rotationSpeedY, rotationSpeedZ) * Time.deltaTime);
	}

}
