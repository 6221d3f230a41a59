using UnityEngine;
using System.Linq;

/// <summary>
/// Camera rig: this object follows target, rotationObject (the pivot) turns with the mouse within
/// the Horizontal and Vertical limits, and scroller, the camera's parent, is moved along its local
/// z by MCScroll. MCScroll and MCLOSFade on the same object use the members below.
/// </summary>
[System.Serializable]
public class MasterCamera : MonoBehaviour
{
	public Transform target;
	public float preferredDistance = 5.0F;

	public GameObject rotationObject;
	public GameObject scroller;
	public GameObject cam;

	public LayerMask collisionLayerMask;
	public GameObject[] cameraColliders;

	public CameraColliders cameraCollisionPoints = new CameraColliders();
	public Smooth smooth = new Smooth();
	public Horizontal horizontal = new Horizontal();
	public Vertical vertical = new Vertical();

	private float x;
	private float y;

	void Awake()
	{
		// The collision rays aim at the points set around the view.
		cameraColliders = new GameObject[] { cameraCollisionPoints.castUpLocation, cameraCollisionPoints.castDownLocation,
			cameraCollisionPoints.castLeftLocation, cameraCollisionPoints.castRightLocation }.Where(p => p != null).ToArray();
	}

	void LateUpdate()
	{
		x = Mathf.Clamp(x + Input.GetAxis("Mouse X") * horizontal.mouseSensitivity, horizontal.minimumAngle, horizontal.maximumAngle);
		y = Mathf.Clamp(y - Input.GetAxis("Mouse Y") * vertical.mouseSensitivity, vertical.minimumAngle, vertical.maximumAngle);

		Quaternion wanted = Quaternion.Euler(y, x, 0);
		rotationObject.transform.rotation = Quaternion.Slerp(rotationObject.transform.rotation, wanted, smooth.Rotation * Time.deltaTime);
		if (target)
			transform.position = Vector3.Lerp(transform.position, target.position, smooth.Location * Time.deltaTime);
	}
}
