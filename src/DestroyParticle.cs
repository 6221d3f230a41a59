/*
 * Removes the linked particle effect object when the player enters this trigger, then deactivates
 * the trigger itself.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyParticle : MonoBehaviour
{
    public GameObject partEffect;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnTriggerEnter(Collider obj)
    {
        if (obj.gameObject.tag == "Player")
        {
            UnityEngine.Object.Destroy(partEffect.gameObject);
            // Deactivated so the effect is destroyed only once.
            gameObject.SetActive(false);
        }
    }

    public virtual void Main()
    {
    }
}
