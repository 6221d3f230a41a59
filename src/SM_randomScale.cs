/*
 * At start, sets a uniform random scale between minScale and maxScale, replacing the existing
 * localScale.
 */
using UnityEngine;

[System.Serializable]	
public class SM_randomScale : MonoBehaviour
{
   public float minScale = 1;
   public float maxScale = 2;
   
   public virtual void Start ()
   {
      var scaleValue = Random.Range(minScale,maxScale);
      
      transform.localScale = new Vector3(scaleValue,scaleValue,scaleValue);
   }
   
   public virtual void Update ()
   {   
   }
}
