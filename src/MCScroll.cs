/*
 * Sets how far the camera sits from its target by moving the MasterCamera's scroller along local
 * z. Each frame Update combines the mouse-wheel preferredDistance, the nearest camera-collision
 * hit, LimitInner and an optional fixed FPS distance into setDistance. It then moves the scroller
 * halfway toward that distance. While the scroller is closer than MeshHideDistance it disables the
 * chosen mesh renderers, and otherwise enables them again.
 */
using UnityEngine;

[System.Serializable]
public class ToggleDistance
{
	public bool enableToggleDistance = true;
	
	public bool lockDistanceWhenToggled = false;
	
	public string FPSKeyInput = "g";
	public float FPSDistance;
}

[System.Serializable]
public class MeshHiding
{
	public bool enableMeshHiding = false;
	
	public float MeshHideDistance = 0.5F;
	
	public GameObject meshObject;
	public bool hideAllChildMesh = true;
}

[System.Serializable]
public class MCScroll : MonoBehaviour
{
	public bool enableWheelScrolling = true;
	
	public bool enableCameraCollision = false;
	
	public float Speed = 0.5F;
	
	public float LimitInner;
	public float LimitOuter = 15.0F;
	
	public MeshHiding meshHiding = new MeshHiding();
	public ToggleDistance toggleDistance = new ToggleDistance();
	
	private bool activateFPS = false;
	private float setDistance = 0.0F;
	
	private MasterCamera mc;
	
	private Component[] rends;
	
	void Awake()
	{
		mc = GetComponent<MasterCamera>();
	}
	
	void Update()
	{		
		if (toggleDistance.enableToggleDistance == true)
		{
			// Each press of FPSKeyInput switches between the fixed FPS distance and the normal
			// distance.
			if (Input.GetKeyDown(toggleDistance.FPSKeyInput)) activateFPS = !activateFPS;
		}
		
		if (enableWheelScrolling == true)
		{
			// The inner check allows one step below LimitInner, which the clamp below undoes; e.g.
			// with Speed 0.5 and LimitInner 1, 1.2 drops to 0.7 and is set back to 1.
			if (Input.GetAxis("Mouse ScrollWheel") > 0 && mc.preferredDistance >= LimitInner)
			{
				mc.preferredDistance = mc.preferredDistance - Speed;
			} else
			{
				if (Input.GetAxis("Mouse ScrollWheel") < 0 && mc.preferredDistance < LimitOuter)
				{
					mc.preferredDistance = mc.preferredDistance + Speed;
				}
			}
			if (mc.preferredDistance < LimitInner) mc.preferredDistance = LimitInner;
		}
		
		if (enableCameraCollision == true)
		{
			bool hitSomething = false;
			Vector3 distanceVector = new Vector3();
			RaycastHit hit = new RaycastHit();
			
			// Starts at LimitOuter, the ray length, so a hit can only lower it.
			float distanceFromTarget = LimitOuter;
			
			// Casts from the target toward each cameraColliders point and keeps the shortest hit
			// distance.
			for (int i = 0; i < mc.cameraColliders.Length; i++)
			{
				distanceVector = mc.cameraColliders[i].transform.position - mc.rotationObject.transform.position;
				
				Debug.DrawRay(mc.rotationObject.transform.position, distanceVector, Color.red);			
		
				if (Physics.Raycast(mc.rotationObject.transform.position, distanceVector, out hit, LimitOuter, mc.collisionLayerMask))
				{
					if (distanceFromTarget > hit.distance)
					{
						distanceFromTarget = hit.distance;
					}
					hitSomething = true;
				}
			}
			
			// The camera moves in to a hit only when it is closer than the chosen distance.
			if (hitSomething == true && distanceFromTarget < mc.preferredDistance)
			{
				setDistance = distanceFromTarget;
			} else setDistance = mc.preferredDistance;
		} else setDistance = mc.preferredDistance;
		
		if (setDistance < LimitInner) setDistance = LimitInner;
		
		// FPS mode overrides every other distance, LimitInner included.
		if (activateFPS == true) setDistance = toggleDistance.FPSDistance;
		
		Vector3 scrollerPosition = mc.scroller.transform.localPosition;
		// A Lerp factor of 0.5 closes half the gap each frame: from 4 toward 2 it gives 3, 2.5,
		// 2.25. The result is negated so the scroller sits on negative z.
		scrollerPosition.z = Mathf.Lerp(Mathf.Abs(mc.scroller.transform.localPosition.z), setDistance, 0.5F) * -1;
		mc.scroller.transform.localPosition = scrollerPosition;
		
		// Mesh Hiding
		
		if (meshHiding.enableMeshHiding)
		{
			// Because z is negative, z above -MeshHideDistance means closer than that distance;
			// e.g. with 0.5, z = -0.3 hides the mesh and z = -0.8 shows it.
			if (mc.scroller.transform.localPosition.z > meshHiding.MeshHideDistance * -1)
			{
				if (meshHiding.hideAllChildMesh == true)
				{
					rends = meshHiding.meshObject.GetComponentsInChildren(typeof(Renderer));
				  	for (int i = 0; i < rends.Length; i++)
						rends[i].GetComponent<Renderer>().enabled = false;
				}
				else meshHiding.meshObject.GetComponent<Renderer>().enabled = false;
			} else
			{
				if (meshHiding.hideAllChildMesh == true)
				{
					rends = meshHiding.meshObject.GetComponentsInChildren(typeof(Renderer));
				  	for (int i = 0; i < rends.Length; i++)
						rends[i].GetComponent<Renderer>().enabled = true;
				}
				else meshHiding.meshObject.GetComponent<Renderer>().enabled = true;
			}
		}
	}
}
