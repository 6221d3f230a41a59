/*
 * Each frame casts a ray from the player toward this object and gives the first collider hit the
 * transparent material, keeping it in a list. Every listed entry is first flagged for reset, the
 * current hit clears its flag, and flagged entries get the default material back.
 */
using UnityEngine;
using System.Collections;

public class cameraRayW2_8 : MonoBehaviour {

	public Transform player;
	public Material transparentShader;
	public Material defaultShader;
	private RaycastHit hit;
	ArrayList hitColliders = new ArrayList();

	void Start ()
	{

	}

	void Update ()
	{
		foreach (ObjectInfo objInfo in hitColliders) {
			objInfo.resetCollider = true;
		}

		// The ray length is the player-to-object distance, so colliders beyond this object are not
		// hit.
		if(Physics.Raycast(player.position, transform.position - player.position, out hit, Vector3.Distance(player.position, transform.position)))
		{
			print ("EnterRay");
			//sets material of the collider hit by ray to transparent material defined in inspector
			hit.transform.gameObject.GetComponent<Renderer>().material = transparentShader;
			ObjectInfo objInfo = infoforGameObj (hit.transform.gameObject);
			if (objInfo == null) {
				objInfo = new ObjectInfo ();
				objInfo.obj = hit.transform.gameObject;
				hitColliders.Add (objInfo);
			}
			objInfo.resetCollider = false;
		}

		int removeidx = -1;
		foreach (ObjectInfo objInfo in hitColliders) {
			if (objInfo.resetCollider) {
				objInfo.obj.GetComponent<Renderer>().material = defaultShader;
				removeidx = hitColliders.IndexOf (objInfo);
			}
		}
		if (removeidx >= 0) {
			hitColliders.RemoveAt (removeidx);
		}
	}
		
	ObjectInfo infoforGameObj(GameObject obj) {
		foreach (ObjectInfo objInfo in hitColliders) {
			if (objInfo.obj == obj) {
				return objInfo;
			}
		}
		return null;
	}

	public class ObjectInfo {
		public GameObject obj;
		public bool resetCollider;
	}
}
