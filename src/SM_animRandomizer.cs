/*
 * At start, plays one clip picked at random from animList at a random playback speed between
 * minSpeed and maxSpeed.
 */
using UnityEngine;

[System.Serializable]
public class SM_animRandomizer : MonoBehaviour
{
   public AnimationClip[] animList;
   public AnimationClip actualAnim;
   public float minSpeed = 0.7f, maxSpeed = 1.5f;
   // Use this for initialization
   
   public virtual void Start ()
   {
      // With int arguments, Random.Range excludes the upper bound, so the index runs from 0 to
      // Length minus 1.
      float r = Mathf.Round(Random.Range(0,animList.Length));
      
      actualAnim = animList[(int)r];
      
      GetComponent<Animation>().Play(actualAnim.name);
      GetComponent<Animation>()[actualAnim.name].speed = (Random.Range(minSpeed,maxSpeed));
   }
}
