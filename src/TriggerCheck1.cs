/*
 * Entering as the Player resets checkpoint 1 of the two-checkpoint ControlCheckPoint2 set,
 * restoring its material and sound collider.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TriggerCheck1 : MonoBehaviour
{

    public ControlCheckPoint2 check1;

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
            check1.resetCheckPoint1();
        }
    }

}
