/*
 * Scrolls the main texture of one material slot by adding speed times deltaTime to each offset
 * every frame. The offsets grow without bound, and the texture's wrap mode decides how they
 * repeat.
 */
using UnityEngine;

[System.Serializable]
public class SM_UVScroller : MonoBehaviour
{
   public int targetMaterialSlot = 0;
   public float speedY = 0.5f;
   public float speedX = 0;
   private float timeWentY;
   private float timeWentX;
   
   // Use this for initialization
   
   public virtual void Start ()
   {  
   }  
   
   public virtual void Update ()
   {
      timeWentY += Time.deltaTime * speedY;
      timeWentX += Time.deltaTime * speedX;
      
      GetComponent<Renderer>().materials[targetMaterialSlot].SetTextureOffset("_MainTex", new Vector2(timeWentX,timeWentY));
   }
}
