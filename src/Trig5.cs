/*
 * When the Player enters, resets checkpoints 1 through 4 of the ControlCheckPoint5 set, leaving
 * checkpoint 5's material and sound collider unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Trig5 : MonoBehaviour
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
            check.resetCheckPoint2();
            check.resetCheckPoint3();
            check.resetCheckPoint4();

        }
    }

}
