/*
 * Plays DoorNormal on obj2 the first time the player enters this trigger, then deactivates the
 * trigger.
 */
using System;
using UnityEngine;

[Serializable]
public class DoorTrigger : MonoBehaviour
{
    public GameObject obj2;

    public virtual void OnTriggerEnter(Collider col1)
    {
        if (col1.gameObject.tag == "Player")
        {
            obj2.GetComponent<Animation>().Play("DoorNormal");
            gameObject.SetActive(false);
        }
    }

    public virtual void Main()
    {
    }
}
