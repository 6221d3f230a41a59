/*
 * Keeps references to two checkpoint pads and their sound triggers, and returns either one to its
 * unused state when TriggerCheck1 or TriggerCheck2 asks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlCheckPoint2 : MonoBehaviour
{
    public GameObject Checkpoint1;
    public GameObject Checkpoint2;
    public Material defaultTexture;
    public GameObject Checkpoint1Sound;
    public GameObject Checkpoint2Sound;

    void Start()
    {

    }

    void Update()
    {

    }

    public void resetCheckPoint1()
    {
        // Turning the collider back on undoes CheckPointEnterSound's disabling, so the enter sound
        // can play again. Setting the material undoes the swap made by ActivateCheckPoint.
        Checkpoint1Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint1.GetComponent<Renderer>().material = defaultTexture;
    }

    public void resetCheckPoint2()
    {
        Checkpoint2Sound.GetComponent<BoxCollider>().enabled = true;
        Checkpoint2.GetComponent<Renderer>().material = defaultTexture;
    }

}
