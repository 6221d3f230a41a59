using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// waypoint where the player will spawn.
    /// </summary>
    public Transform SpawnPoint;
    public Material CheckPointTexture;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// When object collids with checkpoint.
    /// </summary>
    /// <param name="col"></param>
    void OnTriggerEnter(Collider col)
    {

        if (col.tag == "Player")
        {
            // Set the spawn point to the checkpoint.
            SpawnPoint.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            // Set the checkpoint texture to completed.
            GetComponent<Renderer>().material = CheckPointTexture;
          
        }
    }

}
