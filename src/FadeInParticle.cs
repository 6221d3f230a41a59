/*
 * Counts timer down by one per frame, from 500 to 0. The tint alpha is timer/50 in integer steps,
 * so it falls from 10 to 0 over 500 frames.
 */
using UnityEngine;


[System.Serializable]
public class FadeInParticle : MonoBehaviour 
{
 private int timer = 500;
 private Color32 color;
 
 public virtual void Update () 
 {
	 if (timer > 0) timer -= 1;
	 color = new Color32(120,120,108,11);
	 color.a = ((byte)(timer/50));
	 GetComponent<Renderer>().material.SetColor("_TintColor",(UnityEngine.Color)color);
 }
}
