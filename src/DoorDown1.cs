/*
 * Plays a door cutscene when the player enters the trigger: the cutscene camera replaces the
 * player camera, Pan1 and Door1 play, and after two seconds obj2 and the trigger are hidden and
 * the player camera returns.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DoorDown1 : MonoBehaviour
{
    public Camera CutScene;

    public Camera PlayerCamera;

    public GameObject anim1;

    public GameObject obj2;

    public virtual void Start()
    {
    }

    public virtual IEnumerator OnTriggerEnter(Collider obj1)
    {
        if (obj1.gameObject.tag == "Player")
        {
            CutScene.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            CutScene.GetComponent<Animation>().Play("Pan1");
            anim1.GetComponent<Animation>().Play("Door1");
            // The cutscene camera stays active for these two seconds.
            yield return new WaitForSeconds(2);
            obj2.gameObject.SetActive(false);
            gameObject.SetActive(false);
            maincameraswitch();
        }
    }

    /// <summary>
    /// Reverses the camera switch made at the top of the trigger.
    /// </summary>
    public virtual void maincameraswitch()
    {
        CutScene.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
