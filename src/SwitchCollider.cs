/*
 * Holds one object reference and a switch sound clip, and Start, FixedUpdate and Main do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SwitchCollider : MonoBehaviour
{
    public GameObject obj2;

    public AudioClip switchpress;

    public virtual void Start()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void Main()
    {
    }
}
