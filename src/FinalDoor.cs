/*
 * Holds cutscene, player and bot cameras and an animation object, and maincameraswitch ends the
 * cutscene by enabling the bot camera rather than the player camera.
 */
using System;
using UnityEngine;

[Serializable]
public class FinalDoor : MonoBehaviour
{
    public Camera CutScene1;

    public Camera PlayerCamera;

    public Camera BotCamera;

    public GameObject anim2;

    public virtual void Start()
    {
    }

    public virtual void maincameraswitch()
    {
        CutScene1.GetComponent<Camera>().enabled = false;
        BotCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
