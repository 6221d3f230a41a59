/*
 * Turns a trigger pad into a checkpoint that the player activates by pressing a button. Entering
 * the pad as the Player shows the button and wires it to createCheckPoint; any collider leaving
 * the pad hides the button again. Pressing the button spawns the CheckPointScript prefab at the
 * pad, swaps the pad's material and plays a sound. The ControlCheckPoint classes later put the
 * default material back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ActivateCheckPoint : MonoBehaviour
{
    public GameObject CheckPointScript;
    Vector3 pos;
    Vector3 fwd;
    float unit;
    public Material CheckPointTexture;

    [SerializeField]
    Button MyButton;
    public GameObject CheckPointButton;
    public AudioClip CheckPointSound;

    void Start()
    {
        CheckPointButton.gameObject.SetActive(false);

    }


    void Update()
    {

    }

    public void createCheckPoint()
    {
        // Restores normal time speed before spawning, whatever Time.timeScale was set to when the
        // button was pressed.
        Time.timeScale = 1f;
        // unit is never set, so it stays 0 and the spawn point is the pad's own
        // position.
        fwd = transform.TransformDirection(Vector3.forward) * unit;
        pos = transform.position + fwd;
        Instantiate(CheckPointScript, pos, Quaternion.identity);
        GetComponent<Renderer>().material = CheckPointTexture;
        GetComponent<AudioSource>().PlayOneShot(CheckPointSound);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            CheckPointButton.gameObject.SetActive(true);
            // Clearing the button's runtime listeners first means a button shared by several pads
            // only fires this pad's createCheckPoint, not every pad entered before it.
            MyButton.onClick.RemoveAllListeners();
            MyButton.onClick.AddListener(() => createCheckPoint());
        }
    }
    void OnTriggerExit(Collider other)
    {
        // Runs for any collider that leaves the pad, not only the Player.
        CheckPointButton.gameObject.SetActive(false);
    }
}
