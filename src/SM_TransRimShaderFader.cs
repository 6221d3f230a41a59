/*
 * Drives the material's _AllPower value down from startStr at a rate of speed times startStr per
 * second, with no lower clamp.
 */
using UnityEngine;

[System.Serializable]
public class SM_TransRimShaderFader : MonoBehaviour
{
   public float startStr =2;
   public float speed =3;
   private float timeGoes = 0;
   private float currStr;
   public virtual void Update () 
   {
      // With the defaults of 2 and 3, the value drops by 6 per second, reaching 0 after a third of
      // a second and then going negative.
      timeGoes += Time.deltaTime* speed*startStr;
      currStr = startStr-timeGoes;
      GetComponent<Renderer>().material.SetFloat("_AllPower",currStr);
   }
}
