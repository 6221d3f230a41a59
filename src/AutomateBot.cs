/*
 * Hands the view from the player to a bot when the player enters this trigger: the trigger
 * coroutine swaps cameras and scenery, plays BotStart, waits 2.5 seconds, then starts four more
 * animations and deactivates itself.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AutomateBot : MonoBehaviour
{
    public Camera BotCam;

    public Camera PlayerCam;

    public GameObject anim;

    public GameObject anim1;

    public GameObject anim2;

    public GameObject anim3;

    public GameObject anim4;

    public GameObject stopmovingplatform;

    public GameObject blackBox;

    public GameObject baseCubes;

    /// <summary>
    /// Hides the bot camera and the black box so play begins in the player view until the trigger
    /// fires.
    /// </summary>
    public virtual void Start()
    {
        BotCam.GetComponent<Camera>().enabled = false;
        blackBox.SetActive(false);
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Unity runs an IEnumerator OnTriggerEnter as a coroutine, so the wait below does not stall
    /// the frame.
    /// </summary>
    public virtual IEnumerator OnTriggerEnter(Collider col1)
    {
        if (col1.gameObject.tag == "Player")
        {
            stopmovingplatform.SetActive(false);
            blackBox.SetActive(true);
            baseCubes.SetActive(false);
            PlayerCam.GetComponent<Camera>().enabled = false;
            BotCam.GetComponent<Camera>().enabled = true;
            anim1.GetComponent<Animation>().Play("BotStart");
            yield return new WaitForSeconds(2.5f);
            anim2.GetComponent<Animation>().Play("BotSlide");
            anim3.GetComponent<Animation>().Play("SurfaceUp");
            anim4.GetComponent<Animation>().Play("PlaneDown");
            anim.GetComponent<Animation>().Play("MainBot");
            gameObject.SetActive(false);
        }
    }

    public virtual void Main()
    {
    }
}
