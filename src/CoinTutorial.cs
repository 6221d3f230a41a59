/*
 * Turns a trigger into a one-time coin cutscene. When the player enters, it swaps to an animated
 * coin camera and shows the coin hint and arrow in slow motion. It then hands control back to the
 * player camera. MainCameraSwitch undoes exactly what the trigger turned on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinTutorial : MonoBehaviour
{
    public Camera CoinCamera;
    public Camera PlayerCamera;
    public GameObject CoinData;
    public GameObject CoinArrow;

    // Start is called before the first frame update
    void Start()
    {
        CoinCamera.GetComponent<Camera>().enabled = false;
        CoinData.gameObject.SetActive(false);
        CoinArrow.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            CoinCamera.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            CoinCamera.GetComponent<Animation>().Play();
            CoinData.gameObject.SetActive(true);
            CoinArrow.gameObject.SetActive(true);
            // At 0.4, the one-second scaled wait takes 2.5 real seconds.
            Time.timeScale = 0.4f;
            yield return new WaitForSeconds(1);
            Time.timeScale = 1f;
            MainCameraSwitch();
            // Making the box solid stops the cutscene from firing again on re-entry.
            GetComponent<BoxCollider>().isTrigger = false;
        }
    }

    void MainCameraSwitch()
    {
        CoinCamera.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
        CoinData.gameObject.SetActive(false);
        CoinArrow.gameObject.SetActive(false);
    }

   
}
