/*
 * Keeps Trigger1 hidden from the start until a Player-tagged collider enters this trigger, then
 * shows it for good.
 */
using UnityEngine;

public class CheckPointBoxTrigger : MonoBehaviour
{
    public GameObject Trigger1;

    void Start()
    {
        Trigger1.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            Trigger1.gameObject.SetActive(true);
        }
    }
}
