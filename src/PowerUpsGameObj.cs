/*
 * Hides the ghost effect and the three bar visuals when the scene starts, so they stay hidden
 * until something activates them.
 */
using UnityEngine;

[System.Serializable]
public class PowerUpsGameObj : MonoBehaviour
{
	
	public GameObject ghostEffect;
	public GameObject bluebarGlow;
	public GameObject Borderbar;
	public GameObject redbarGlow;
	public void Start () 
	{
		ghostEffect.gameObject.SetActive(false);
		bluebarGlow.gameObject.SetActive(false);
		Borderbar.gameObject.SetActive(false);
		redbarGlow.gameObject.SetActive(false);
	}
	
	public void Update () 
	{

	}
}
