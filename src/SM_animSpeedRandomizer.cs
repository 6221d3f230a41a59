/*
 * At start, sets the default Animation clip's playback speed to a random value between minSpeed
 * and maxSpeed.
 */
using UnityEngine;

[System.Serializable]
public class SM_animSpeedRandomizer : MonoBehaviour
{
   public float minSpeed = 0.7f, maxSpeed = 1.5f;
   // Use this for initialization
   
   public virtual void Start ()
   {
      GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = (Random.Range(minSpeed,maxSpeed));
   }
}
