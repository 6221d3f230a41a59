/*
 * Plays a checkpoint sound and a two-step on-screen message when the player enters this trigger,
 * slowing game time while the message shows. Once anything leaves the trigger, it disables the
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckPointTutorial : MonoBehaviour
{
    public GameObject CheckPointData;
    public AudioClip CheckPointSound;
    public GameObject CheckPointSaveText;

    void Start()
    {
        CheckPointData.gameObject.SetActive(false);
        CheckPointSaveText.gameObject.SetActive(false); 
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// At time scale 0.8, each one-second scaled wait lasts 1.25 real seconds. This needs an
    /// AudioSource on this object.
    /// </summary>
    private IEnumerator OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            GetComponent<AudioSource>().PlayOneShot(CheckPointSound);
            CheckPointData.gameObject.SetActive(true);
            Time.timeScale = 0.8f;
            yield return new WaitForSeconds(1);
            CheckPointData.gameObject.SetActive(false);
            CheckPointSaveText.gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            CheckPointSaveText.gameObject.SetActive(false);
            Time.timeScale = 1f;
        }
    }

    
    void OnTriggerExit(Collider col)
    {
        // Runs for any exiting collider and restores normal speed, even while the message sequence
        // is still waiting.
        GetComponent<BoxCollider>().enabled = false;
        Time.timeScale = 1f;
    }


}
