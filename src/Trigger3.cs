/*
 * On Player entry, resets checkpoints 1, 2 and 4 of the ControlCheckPoint4 set, restoring their
 * materials and sound colliders but not checkpoint 3's.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Trigger3 : MonoBehaviour
{
    public ControlCheckPoint4 check;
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
            check.resetCheckPoint4();
        }
    }

}
