/*
 * Flips the attached Outline on or off when Toggle is called, but only while some active Animator
 * exists in the loaded scenes.
 */
using UnityEngine;
using UnityEngine.UI;


namespace SOLBENIX.Demos
{
    [RequireComponent(typeof(Outline))]
    public class ToggleOutline : MonoBehaviour
    {
        public void Toggle()
        {
            if (FindObjectOfType<Animator>() != null)
            {
                Outline outline = gameObject.GetComponent<Outline>();
                outline.enabled = !outline.enabled ? true : false;
            }
        }
    }
}
