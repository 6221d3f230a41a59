/*
 * When a collider tagged Enemy enters this trigger, the player is moved to SpawnPoint.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Respawn : MonoBehaviour
{
	public Transform SpawnPoint;
	public GameObject player;

	public virtual void OnTriggerEnter (Collider col) {
		if(col.tag =="Enemy")
		player.transform.position = SpawnPoint.position;
    }
}
