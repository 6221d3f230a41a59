/*
 * When the Player enters, resets checkpoints 2 through 5 of the ControlCheckPoint5 set, leaving
 * checkpoint 1's material and sound collider unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Trig1 : MonoBehaviour
{
    public ControlCheckPoint5 check;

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
            check.resetCheckPoint4();
            check.resetCheckPoint5();
        }
    }

}
