/*
 * Runs a one-time end-point cutscene. A Player-tagged entry switches to the end-point camera,
 * plays its animation and shows the end-point info and arrow at reduced speed. MainCameraSwitch
 * then restores the player camera and hides both hints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndTutorial : MonoBehaviour
{
    public Camera EndPointCamera;
    public Camera PlayerCamera;
    public GameObject EndpoinData;
    public GameObject EndPointArrow;
    // Start is called before the first frame update
    void Start()
    {
        EndPointCamera.GetComponent<Camera>().enabled = false;
        EndpoinData.gameObject.SetActive(false);
        EndPointArrow.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            EndPointCamera.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            EndPointCamera.GetComponent<Animation>().Play();
            EndpoinData.gameObject.SetActive(true);
            EndPointArrow.gameObject.SetActive(true);
            // Half speed makes the one-second scaled wait last two real seconds.
            Time.timeScale = 0.5f;
            yield return new WaitForSeconds(1);
            Time.timeScale = 1f;
            MainCameraSwitch();
            // Turning the trigger into a solid collider means later entries no longer start the
            // sequence.
            GetComponent<BoxCollider>().isTrigger = false;
            
        }
    }

    void MainCameraSwitch()
    {
        EndPointCamera.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
        EndpoinData.gameObject.SetActive(false);
        EndPointArrow.gameObject.SetActive(false);

    }
}
