using UnityEngine;
using UnityEngine.UI;

public class DefaultCheckPoint : MonoBehaviour
{

	public AudioClip CheckPointSound;

    // Use this for initialization
    void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// When object collids with checkpoint.
    /// </summary>
    /// <param name="col"></param>
    void OnTriggerEnter (Collider col)
    {
        if(col.gameObject.tag == "Player")
        {
			// Needs an AudioSource on this object; PlayOneShot lets repeated entries overlap
			// instead of cutting the sound.
			GetComponent<AudioSource>().PlayOneShot(CheckPointSound);
        }
	}
}
