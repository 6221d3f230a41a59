/*
 * Moves a platform back and forth between two markers at constant speed through its Rigidbody,
 * reversing once it is within one physics step of its target.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField] Transform platform;
    [SerializeField] Transform startTransform;
    [SerializeField] Transform endTransform;

    [SerializeField] float platformSpeed;

    Vector3 direction;
    Transform destination;

    // Start is called before the first frame update
    void Start()
    {
        // The first leg heads to the start marker. If the platform is already there, direction is
        // zero and the next step flips the target.
        SetDestination(startTransform);
    }

    void FixedUpdate() 
    {
        platform.GetComponent<Rigidbody>().MovePosition(platform.position + direction * platformSpeed * Time.fixedDeltaTime);

        // Speed 2 at a 0.02 fixed step moves 0.04 per step, so a gap under 0.04 swaps targets.
        if (Vector3.Distance(platform.position, destination.position) < platformSpeed * Time.fixedDeltaTime)
            SetDestination(destination == startTransform ? endTransform : startTransform);
    
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(startTransform.position, platform.localScale);
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(endTransform.position, platform.localScale);
    }

    void SetDestination(Transform dest) 
    {
        destination = dest; 
        direction = (destination.position-platform.position).normalized;
    }
}
