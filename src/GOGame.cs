using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GOGame : MonoBehaviour
{
    public GameObject GOText;
    public ApplicationLoad obj;
    // Start is called before the first frame update
    void Start()
    {
        // The coroutine runs up to its first yield at once, so the GO text is hidden before this
        // line.
        StartCoroutine(GO());
        obj.JoyObj.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator GO()
    {
        GOText.gameObject.SetActive(false);
        // Input is locked for 6 scaled seconds: 5 before GO appears and 1 while it shows.
        yield return new WaitForSeconds(5f);
        GOText.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        obj.JoyObj.gameObject.SetActive(true);
        GOText.gameObject.SetActive(false);
    }
}
