/*
 * When the Player enters, resets checkpoints 1, 3, 4 and 5 of the ControlCheckPoint5 set, leaving
 * checkpoint 2's material and sound collider unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Trig2 : MonoBehaviour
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
            check.resetCheckPoint1();
            check.resetCheckPoint3();
            check.resetCheckPoint4();
            check.resetCheckPoint5();
        }
    }

}
