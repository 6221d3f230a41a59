/*
 * Resets four checkpoint pads independently, one method per pad. Each method re-enables that pad's
 * sound-trigger BoxCollider, which CheckPointEnterSound turns off, and puts defaultTexture back on
 * the pad, replacing ActivateCheckPoint's material. Trigger1 through Trigger4 each call the three
 * resets that don't match their own number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlCheckPoint4 : MonoBehaviour
{
    public GameObject Checkpoint1;
    public GameObject Checkpoint2;
    public GameObject Checkpoint3;
    public GameObject Checkpoint4;
    public Material defaultTexture;
    public GameObject Checkpoint1Sound;
    public GameObject Checkpoint2Sound;
    public GameObject Checkpoint3Sound;
    public GameObject Checkpoint4Sound;

    void Start()
    {

    }

    void Update()
    {

    }
    public void resetCheckPoint1()
    {
        // Both assignments are needed. Without the collider the sound never replays, and without
        // the material the pad keeps its activated look.
        Checkpoint1Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint1.GetComponent<Renderer>().material = defaultTexture;
    }

    public void resetCheckPoint2()
    {
        Checkpoint2Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint2.GetComponent<Renderer>().material = defaultTexture;
    }
    public void resetCheckPoint3()
    {
        Checkpoint3Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint3.GetComponent<Renderer>().material = defaultTexture;
    }

    public void resetCheckPoint4()
    {
        // Checkpoint4 must be assigned in the Inspector even though only Trigger1 through Trigger3
        // call this reset.
        Checkpoint4Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint4.GetComponent<Renderer>().material = defaultTexture;
    }
}
