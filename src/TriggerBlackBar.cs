/*
 * On player entry, this switches to the cutscene camera, plays its default animation and FinalBar
 * and removes the particle effect at once, then after three seconds destroys the trigger and
 * restores the player camera.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class TriggerBlackBar : MonoBehaviour
{
    public Camera CutCamera;

    public Camera PlayerCamera;

    public GameObject anim;

    public GameObject partEffect;

    public virtual IEnumerator OnTriggerEnter(Collider col1)
    {
        if (col1.gameObject.tag == "Player")
        {
            CutCamera.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            CutCamera.GetComponent<Animation>().Play();
            anim.GetComponent<Animation>().Play("FinalBar");
            // The effect is removed at the start rather than after the wait, so it is already gone
            // during the cutscene.
            UnityEngine.Object.Destroy(partEffect.gameObject);
            yield return new WaitForSeconds(3);
            UnityEngine.Object.Destroy(this.gameObject);
            maincameraswitch();
        }
    }

    public virtual void maincameraswitch()
    {
        CutCamera.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
