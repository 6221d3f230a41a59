/*
 * Returns any of five checkpoint pads to its unused state. Each resetCheckPointN re-enables the
 * BoxCollider on the matching sound object so CheckPointEnterSound can fire again, and sets the
 * pad's renderer back to defaultTexture. Trig1 through Trig5 each call the four resets other than
 * their own, so entering one checkpoint area clears the rest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlCheckPoint5 : MonoBehaviour
{
    public GameObject Checkpoint1;
    public GameObject Checkpoint2;
    public GameObject Checkpoint3;
    public GameObject Checkpoint4;
    public GameObject Checkpoint5;
    public Material defaultTexture;
    public GameObject Checkpoint1Sound;
    public GameObject Checkpoint2Sound;
    public GameObject Checkpoint3Sound;
    public GameObject Checkpoint4Sound;
    public GameObject Checkpoint5Sound;

    void Start()
    {

    }

    void Update()
    {

    }
    public void resetCheckPoint1()
    {
        // The collider re-enabled here is the one CheckPointEnterSound disables after the player
        // leaves. Without it, the sound for checkpoint 1 would not play on the next visit.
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
        Checkpoint4Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint4.GetComponent<Renderer>().material = defaultTexture;
    }
    public void resetCheckPoint5()
    {
        // Every Checkpoint and CheckpointSound field must be assigned, because GetComponent is
        // called on it directly.
        Checkpoint5Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint5.GetComponent<Renderer>().material = defaultTexture;
    }
}
