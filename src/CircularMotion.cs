/*
 * Each frame, the up and down arrows move the object along its local forward axis. The horizontal
 * input axis then drives a CharacterController sideways while the object turns its forward toward
 * the target, so sideways motion circles around it. Hitting an object named Coin destroys it, and
 * touching an Enemy-tagged object loads Level2.
 */
using UnityEngine;

[System.Serializable]
public class CircularMotion : MonoBehaviour 
{	
	public float speed = 6.0f;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public Transform target;	
	private Vector3 moveDirection = Vector3.zero;	
	public float velocity = 1.0f;
	
	
	// Use this for initialization
	
	public virtual void Start ()
	{
	
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		if(Input.GetKey(KeyCode.UpArrow))
        {
			transform.Translate(Vector3.forward * velocity);
			print("up");
		}			
        if (Input.GetKey(KeyCode.DownArrow))
        {			
			transform.Translate(Vector3.back * velocity);			
			print("up");
		}		
		
		
		CharacterController controller = GetComponent<CharacterController>();
		
			moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
			
			// Target heading spin
			
			Vector3 _direction = target.position - transform.position;
            Vector3 relative = transform.InverseTransformDirection(_direction);
			// Dropping the local y component keeps the facing level, so height differences with
			// the target never tilt the object.
			relative.y = 0;
			
			transform.forward = transform.rotation * relative;
			
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= speed;	
			
			// Apply gravity
			moveDirection.y -= gravity * Time.deltaTime; 			
	
		// Move the controller
		
		controller.Move(moveDirection * Time.deltaTime);
	}
	public virtual void OnCollisionEnter(Collision other)
	{
		print(other.transform.name);		
		if(other.gameObject.name == "Coin")
		Destroy(other.transform.gameObject);
		
		if(other.transform.tag == "Enemy")
		{
			print("Heluulul");
			Application.LoadLevel("Level2");
		}
		
		
	}
}
