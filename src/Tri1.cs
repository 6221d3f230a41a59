/*
 * Entering as the Player resets checkpoints 2 and 3 of the ControlCheckPoint3 set and leaves
 * checkpoint 1 untouched.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Tri1 : MonoBehaviour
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
            check.resetCheckPoint2();
            check.resetCheckPoint3();
        }
    }

}
