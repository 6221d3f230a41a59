/*
 * Keeps a cutscene, player and bot camera and an animation object, and maincameraswitch ends the
 * cutscene view by enabling the player camera.
 */
using System;
using UnityEngine;

[Serializable]
public class Entry : MonoBehaviour
{
    public Camera CutScene1;

    public Camera PlayerCamera;

    public Camera BotCamera;

    public GameObject anim1;

    public virtual void Start()
    {
    }

    public virtual void maincameraswitch()
    {
        CutScene1.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
