using UnityEngine;

/// <summary>
/// Plays a clip on each hit with an "Enemy"-tagged object.
/// </summary>
public class RollerSound : MonoBehaviour
{
    public AudioClip rollingsound;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Enemy")
        {
            // PlayOneShot lets rapid hits overlap instead of cutting each other off.
            GetComponent<AudioSource>().PlayOneShot(rollingsound);

        }
    }
}
