/*
 * Plays the world-ending sequence when the player reaches this trigger. It shows end particles,
 * switches to the cutscene camera and plays the camera pan and the player's rise animations. After
 * five seconds it freezes time and shows the fade plane and end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldEnd : MonoBehaviour
{

    public Camera EndCutScene;
    public Camera PlayerCamera;
    public GameObject Player;
    public GameObject BlackFadePlain;
    public GameObject WorldEndScreen;
    public GameObject endParticle;
    // Start is called before the first frame update
    void Start()
    {
        EndCutScene.GetComponent<Camera>().enabled = false;
        BlackFadePlain.SetActive(false);
        BlackFadePlain.GetComponent<Animator>().enabled = false;
        WorldEndScreen.SetActive(false);
        endParticle.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private IEnumerator OnTriggerEnter(Collider col)
    {
        // Logs for any collider entering, before the tag check.
        print("enterFinalTrigger");
        if (col.gameObject.tag == "Player")
        {
            endParticle.gameObject.SetActive(true);
            EndCutScene.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            EndCutScene.GetComponent<Animation>().Play("EndPan1");
            Player.GetComponent<Animation>().Play("GoUp");
            yield return new WaitForSeconds(5);
            // Time scale 0 stops scaled time and physics; nothing in this file restores it.
            Time.timeScale = 0f;
            BlackFadePlain.SetActive(true);
            WorldEndScreen.SetActive(true);
        }
    }

   
}
