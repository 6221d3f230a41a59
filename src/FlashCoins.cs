/*
 * Counts coins and collectibles the player touches, updates a "collected/total" label and briefly
 * flashes a counter object. Once the count reaches TotalCoin, it reveals the end particle and end
 * point. The collision handler is a coroutine, so the one-second flash runs without blocking.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FlashCoins : MonoBehaviour
{

    int coinCounter;
    public int TotalCoin;
    public GameObject FlashCoinNo;
    public Text countCoin;
    public GameObject EndParticle;
    public GameObject EndPoint;
    public AudioClip CollectCoin;

    void Start()
    {
        // All three objects start hidden. Update reveals the end objects later, and each pickup
        // shows the flash object for one second.
        FlashCoinNo.gameObject.SetActive(false);
        EndParticle.gameObject.SetActive(false);
        EndPoint.gameObject.SetActive(false);
    }

    void Update()
    {
        // Checked every frame and only for equality. If TotalCoin is 0 the end appears on the
        // first frame. Otherwise it appears the frame the count reaches TotalCoin and stays active
        // after that.
        if (coinCounter == TotalCoin)
        {
            EndParticle.gameObject.SetActive(true);
            EndPoint.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Returning IEnumerator lets this collision message run as a coroutine, so the WaitForSeconds
    /// below pauses only this pickup's flash.
    /// </summary>
    IEnumerator OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Coin")
        {
            print("Collected Coin");
            GetComponent<AudioSource>().PlayOneShot(CollectCoin);
            // A coin stays active but is made invisible and non-colliding, so it can't be counted
            // twice.
            col.transform.gameObject.GetComponent<MeshRenderer>().enabled = false;
            col.transform.gameObject.GetComponent<SphereCollider>().enabled = false;
            coinCounter = coinCounter + 1;
            countCoin.text = coinCounter + "/" + TotalCoin;
            FlashCoinNo.gameObject.SetActive(true);
            // Two pickups less than a second apart share one flash object, so the first one's
            // timer can hide the flash that the second one showed.
            yield return new WaitForSeconds(1);
            FlashCoinNo.gameObject.SetActive(false);
        }

        if (col.gameObject.tag == "Collectible")
        {
            print("Collected Collectible");
            GetComponent<AudioSource>().PlayOneShot(CollectCoin);
            // Unlike a coin, a collectible deactivates its whole GameObject.
            col.transform.gameObject.SetActive(false);
            coinCounter = coinCounter + 1;
            countCoin.text = coinCounter + "/" + TotalCoin;
            FlashCoinNo.gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            FlashCoinNo.gameObject.SetActive(false);
        }

    }
}
