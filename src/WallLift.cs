/*
 * Holds one object reference, and Start, Update and Main are empty.
 */
using System;
using UnityEngine;

[Serializable]
public class WallLift : MonoBehaviour
{
    public GameObject obj2;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}
