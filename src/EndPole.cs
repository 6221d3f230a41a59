using UnityEngine;
    
public class EndPole : MonoBehaviour {
	public MovingPlatform move1;
	public GameObject obj;

	// Use this for initialization
	void Start ()
	{
		move1.enabled = false;	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player") {

			move1.enabled = true;
			// Clearing isTrigger makes obj's mesh collider block bodies instead of only reporting
			// overlaps.
			obj.GetComponent<MeshCollider> ().isTrigger = false;	
		}
	}
}
