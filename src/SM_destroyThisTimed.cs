using UnityEngine;


[System.Serializable]
public class SM_destroyThisTimed : MonoBehaviour
{
   public float destroyTime = 30;
   // Use this for initialization
   
   public virtual void Start ()
   {
      // Removes the object destroyTime seconds after Start, measured in scaled game time.
      Destroy(gameObject, destroyTime);
   }
   
   // Update is called once per frame
   
   public virtual void Update ()
   {  
   }
}
