/*
 * When the player touches this trigger, it plays TileFloat on the target, blends in DoorUp and
 * deactivates the trigger so it fires once.
 */
using System;
using UnityEngine;

[Serializable]
public class CarryTile : MonoBehaviour
{
    public GameObject anm;

    public virtual void OnTriggerEnter(Collider obj)
    {
        if (obj.gameObject.tag == "Player")
        {
            anm.GetComponent<Animation>().Play("TileFloat");
            anm.GetComponent<Animation>().Blend("DoorUp");
            gameObject.SetActive(false);
        }
    }

    public virtual void Main()
    {
    }
}
