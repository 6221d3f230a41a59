/*
 * At start, turns the object once by a random angle on each axis, drawn from the range minus max
 * to plus max degrees.
 */
using UnityEngine;

[System.Serializable]
public class SM_randomRotation : MonoBehaviour
{
	public float rotationMaxX;
	public float rotationMaxY = 360;
	public float rotationMaxZ;
	// ROTATES OBJECT RANDOMLY BY N DEGREASE


	public virtual void Start ()
	{
	
		// A max of 0 gives a range of 0 to 0, so that axis stays as it was.
		var randomX = Random.Range(-rotationMaxX, rotationMaxX );
		
		var randomY = Random.Range(-rotationMaxY, rotationMaxY );
		
		var randomZ = Random.Range(-rotationMaxZ, rotationMaxZ );
		
		transform.Rotate(randomX,randomY,randomZ);
		
	}

}
