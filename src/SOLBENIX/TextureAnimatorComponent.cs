using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// Runs the texture animators of one object's materials every frame.
    /// </summary>
    public class TextureAnimatorComponent : MonoBehaviour {
        private List<TextureAnimator> animators = new List<TextureAnimator>();

        public void AddAnimator(TextureAnimator animator) {
            animators.Add(animator);
        }

        void Update() {
            foreach (var animator in animators) {
                animator.Update(Time.deltaTime);
            }
        }
    }
}
