/*
 * An empty component whose only member is a blank Main method.
 */
using System;
using UnityEngine;

[Serializable]
public class J_EasyJoystickTemplate : MonoBehaviour
{
    public virtual void Main()
    {
    }
}
