/*
 * On Player entry, resets checkpoints 1, 3 and 4 of the ControlCheckPoint4 set, restoring their
 * materials and sound colliders but not checkpoint 2's.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Trigger2 : MonoBehaviour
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
            check.resetCheckPoint3();
            check.resetCheckPoint4();
        }
    }

}
