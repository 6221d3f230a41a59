/*
 * Runs a door cutscene when the player enters: the cutscene camera replaces the bot camera, its
 * default animation and two door animations play along with SwitchDoor3 on this object, then after
 * three seconds the trigger is destroyed and the player camera is enabled.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class OpenDoorBot : MonoBehaviour
{
    public Camera CutScene1;

    public Camera BotCamera;

    public Camera PlayerCamera;

    public GameObject anim1;

    public GameObject anim2;

    public virtual void Start()
    {
    }

    public virtual IEnumerator OnTriggerEnter(Collider col1)
    {
        if (col1.gameObject.tag == "Player")
        {
            CutScene1.GetComponent<Camera>().enabled = true;
            BotCamera.GetComponent<Camera>().enabled = false;
            CutScene1.GetComponent<Animation>().Play();
            anim1.GetComponent<Animation>().Play("OpenDoor2Up");
            anim2.GetComponent<Animation>().Play("OpenDoor1");
            gameObject.GetComponent<Animation>().Play("SwitchDoor3");
            yield return new WaitForSeconds(3);
            // Unity destroys the object at the end of the frame, so maincameraswitch below still
            // runs.
            UnityEngine.Object.Destroy(this.gameObject);
            maincameraswitch();
        }
    }

    public virtual void maincameraswitch()
    {
        CutScene1.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
