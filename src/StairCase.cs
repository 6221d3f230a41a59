/*
 * Holds two object references and a switch sound clip, and its Start, Update and Main methods are
 * empty.
 */
using System;
using UnityEngine;

[Serializable]
public class StairCase : MonoBehaviour
{
    public GameObject obj2;

    public GameObject obj3;

    public AudioClip switchpress;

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
