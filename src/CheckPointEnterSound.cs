/*
 * Plays a sound when the Player enters this trigger, then disables its BoxCollider after anything
 * leaves it, so the trigger stays silent until a ControlCheckPoint reset turns the collider back
 * on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheckPointEnterSound : MonoBehaviour
{
    public AudioClip CheckPointSound;
    void Start()
    {

    }


    void Update()
    {

    }
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            GetComponent<AudioSource>().PlayOneShot(CheckPointSound);
        }
    }

    void OnTriggerExit()
    {
        GetComponent<BoxCollider>().enabled = false;
    }
}
