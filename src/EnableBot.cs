/*
 * Holds the bot and player cameras and a bot animation object, and maincameraswitch moves the view
 * from the bot camera to the player camera.
 */
using System;
using UnityEngine;

[Serializable]
public class EnableBot : MonoBehaviour
{
    public Camera BotCamera;

    public Camera PlayerCamera;

    public GameObject BotAnim;

    public virtual void Start()
    {
    }

    public virtual void maincameraswitch()
    {
        BotCamera.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
    }

    public virtual void Main()
    {
    }
}
