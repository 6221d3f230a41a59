/*
 * Fades out objects on fadeLayer that lie between the camera and the MasterCamera's
 * rotationObject, so the target stays visible. Each frame Update first restores every renderer
 * faded on the previous frame, then raycasts from camera to target. It switches each newly hit
 * renderer to fadeShader at fadeOutAlpha and saves its original shader and alpha. Awake also adds
 * fadeLayer to the MasterCamera's collisionLayerMask.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MCLOSFade : MonoBehaviour
{
	public float fadeOutAlpha = 0.2F;
	public LayerMask fadeLayer;
	public string fadeShader = "Transparent/Diffuse";
	
	private MasterCamera camController;
	private RaycastHit[] fadeHits;
	/// <summary>
	/// These lists are parallel: index k of each one describes the same faded renderer.
	/// </summary>
	private List<Collider> fadeHitCollider;
	private List<Renderer> fadeHitRenderer;
	private List<Shader> fadeHitShader;
	private List<float> fadeHitShaderAlpha;
	
	void Awake()
	{
		camController = GetComponent<MasterCamera>();
		
    	fadeHitCollider = new List<Collider>();
		fadeHitRenderer = new List<Renderer>();
		fadeHitShader = new List<Shader>();
		fadeHitShaderAlpha = new List<float>();
		  
		int fadeBitMask = fadeLayer.value;
		  
		int camBitMask = camController.collisionLayerMask.value;
		
		// OR keeps every layer the camera already collided with and adds the fade layers; e.g.
		// 0b0100 | 0b0001 gives 0b0101.
		int bitmask = fadeBitMask | camBitMask;
			
		camController.collisionLayerMask = bitmask;
	}
	
	void Update ()
	{		
		// Points from the camera to the target; its length caps the raycast, so objects behind the
		// target are not faded.
		Vector3 distanceVector = (camController.rotationObject.transform.position - camController.cam.transform.position);
			
		Debug.DrawRay(camController.cam.transform.position, distanceVector, Color.green);
		
		// Find all of the objects hit by raycast
		fadeHits = Physics.RaycastAll(camController.cam.transform.position, distanceVector, distanceVector.magnitude, fadeLayer);
		
		// First, clear out the drawn hitlist collection
		if (fadeHitCollider.Count > 0)
		{
			// Walks the lists backwards so the last entry can be removed each pass; each entry
			// holds one faded renderer with its own shader and alpha.
			for (int i = fadeHitCollider.Count; i > 0; i--)
			{		
				int j = i-1;
				
				Renderer rd = fadeHitRenderer[j];
				if (rd)
				{
					// Restores the shader and alpha saved when this renderer was faded.
					rd.material.shader = fadeHitShader[j];
					if (rd.material.HasProperty("_Color"))
					{
						Color restoredColor = rd.material.color;
						restoredColor.a = fadeHitShaderAlpha[j];
						rd.material.color = restoredColor;
					}
				}
				
  				fadeHitShader.RemoveAt(fadeHitShader.Count-1);
				fadeHitShaderAlpha.RemoveAt(fadeHitShaderAlpha.Count-1);
				fadeHitCollider.RemoveAt(fadeHitCollider.Count-1);
				fadeHitRenderer.RemoveAt(fadeHitRenderer.Count-1);
			}
		}
		
		if (fadeHits.Length > 0)
		{
		  foreach (RaycastHit hit in fadeHits)
  		  {
			List<Renderer> rend = new List<Renderer>();
			
			if (hit.collider.GetComponent<Renderer>())
				rend.Add(hit.collider.GetComponent<Renderer>());
			
			// Uses the collider's own renderer, and only when it has none does it fade every
			// renderer in its object's hierarchy.
			if (rend.Count == 0)
			{
				Component[] rends = hit.collider.gameObject.GetComponentsInChildren(typeof(Renderer));
				foreach (Renderer rd in rends)
					rend.Add(rd);
			}
			
			for (int i = 0; i < rend.Count; i++)
			{
		        // Skips a renderer that already shows fadeShader at fadeOutAlpha, for example one
		        // reached through two hits this frame, so the faded look is never saved as its
		        // original.
		        if (rend[i].material.shader.name == fadeShader && rend[i].material.color.a == fadeOutAlpha)
				     continue;
				
				fadeHitCollider.Add(hit.collider);
				fadeHitRenderer.Add(rend[i]);
				
			    if (rend[i])
			    {				
					fadeHitShader.Add(rend[i].material.shader);
					// Records 1 when the material has no _Color, so the alpha list still gets one
					// entry for each saved shader.
					if (rend[i].material.HasProperty("_Color"))
						fadeHitShaderAlpha.Add(rend[i].material.color.a);
					else
						fadeHitShaderAlpha.Add(1);
				
					// Shader.Find looks the shader up by name; the original was saved just above
					// so the next frame can restore it.
					rend[i].material.shader = Shader.Find (fadeShader);
					Color fadedColor = rend[i].material.color;
					fadedColor.a = fadeOutAlpha;
					rend[i].material.color = fadedColor;
				}
			}
		  }
		}
	}
}
