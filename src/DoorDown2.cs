/*
 * Uses Pan2 and Door2 for the same door cutscene: it switches to the cutscene camera, plays both
 * animations, waits two seconds, deactivates this trigger and restores the player camera.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DoorDown2 : MonoBehaviour
{
    public Camera CutScene;

    public Camera PlayerCamera;

    public GameObject anim2;

    public virtual IEnumerator OnTriggerEnter(Collider obj1)
    {
        if (obj1.gameObject.tag == "Player")
        {
            CutScene.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            CutScene.GetComponent<Animation>().Play("Pan2");
            anim2.GetComponent<Animation>().Play("Door2");
            yield return new WaitForSeconds(2);
            // Deactivating first keeps the player from starting the cutscene again, and the camera
            // switch still runs in this step.
            gameObject.SetActive(false);
            maincameraswitch();
        }
    }

    public virtual void maincameraswitch()
    {
        CutScene.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
