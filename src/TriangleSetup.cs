/*
 * Plays a two-stage cutscene when the player enters: the cutscene camera takes over while two
 * triangle animations run, after six seconds a sound and the path animation start, and three
 * seconds later the trigger is destroyed and the player view returns.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class TriangleSetup : MonoBehaviour
{
    public Camera CutScene;

    public Camera PlayerCamera;

    public GameObject anim1;

    public GameObject anim2;

    public GameObject anim3;

    public AudioClip pathmovesound;

    public virtual void Start()
    {
    }

    public virtual IEnumerator OnTriggerEnter(Collider obj1)
    {
        if (obj1.gameObject.tag == "Player")
        {
            CutScene.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            CutScene.GetComponent<Animation>().Play();
            anim1.GetComponent<Animation>().Play("Triangle1");
            anim2.GetComponent<Animation>().Play("Triangle2");
            // The whole sequence lasts 6 + 3 = 9 seconds from entry to the camera switch.
            yield return new WaitForSeconds(6);
            // This needs an AudioSource on this same object.
            GetComponent<AudioSource>().PlayOneShot(pathmovesound);
            anim3.GetComponent<Animation>().Play("PathAnim1");
            yield return new WaitForSeconds(3);
            UnityEngine.Object.Destroy(this.gameObject);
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
