/*
 * Entering as the Player resets checkpoints 1 and 2 of the ControlCheckPoint3 set and leaves
 * checkpoint 3 as it is.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Tri3 : MonoBehaviour
{
    public ControlCheckPoint3 check;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            check.resetCheckPoint1();
            check.resetCheckPoint2();
        }
    }

}
