/*
 * When a Player-tagged collider enters, plays the switch clip once, starts Revolve on the target
 * object, blends five more clips in, then makes this mesh collider solid so it stops acting as a
 * trigger.
 */
using UnityEngine;

public class TriggerColliderSwitch : MonoBehaviour {

	public GameObject obj;
    public AudioClip switchpress;
	// Use this for initialization
	void Start () 
	{
	
	}
	
		
	void OnTriggerEnter(Collider other)
	{


		print ("Enter Trigger");
		//starts animation
		if (other.gameObject.tag=="Player") 
		{
            GetComponent<AudioSource>().PlayOneShot(switchpress);
			//Animations
			   obj.GetComponent<Animation>().Play("Revolve");
				// Blend fades each further clip in alongside Revolve rather than replacing it.
				obj.GetComponent<Animation>().Blend("Revolve2");
				obj.GetComponent<Animation>().Blend("PlatformRotate1");
				obj.GetComponent<Animation>().Blend("BotMovement2");
				obj.GetComponent<Animation>().Blend("BotMovementBack");
				obj.GetComponent<Animation>().Blend("RotateNode");
					
				//Collider changed to solid


				GetComponent<MeshCollider>().isTrigger = false;
			}
		}
	void Update()
	{
	}
}
