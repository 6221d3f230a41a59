// Plain stand-in for Unity's animation curves (UnityEngine): keyframed curves evaluated linearly,
// clips writing curves into Transform fields by path, and legacy Animation states playing their
// clips over game time (sampled after Update; a clip plays once, then its state stops).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between keys, held at the end keys outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t < keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public partial class AnimationClip
    {
        readonly List<(string path, string property, AnimationCurve curve)> curves = new List<(string, string, AnimationCurve)>();

        /// <summary>Only Transform's localPosition.* and localRotation.* are animated.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.RemoveAll(c => c.path == relativePath && c.property == propertyName);
            curves.Add((relativePath, propertyName, curve));
            length = curves.Max(c => c.curve.keys.Length == 0 ? 0 : c.curve.keys[c.curve.keys.Length - 1].time);
        }

        /// <summary>Puts the transforms under go in their pose at time; rotations are normalised.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var group in curves.GroupBy(c => c.path))
            {
                Transform t = go.transform;
                foreach (string part in group.Key.Split('/').Where(p => p != ""))
                    t = t?.Find(part);
                if (t == null) continue;
                foreach (var c in group)
                {
                    float v = c.curve.Evaluate(time);
                    int axis = "xyzw".IndexOf(c.property[c.property.Length - 1]);
                    if (c.property.StartsWith("localPosition.")) { Vector3 p = t.localPosition; p[axis] = v; t.localPosition = p; }
                    else if (c.property.StartsWith("localRotation.")) { Quaternion q = t.localRotation; q[axis] = v; t.localRotation = q; }
                }
                Quaternion r = t.localRotation;
                float m = Mathf.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
                if (m > 0) t.localRotation = new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
            }
        }
    }

    public partial class AnimationState
    {
        public float time;
        public bool enabled;
        public float length => clip == null ? 0 : clip.length;
    }

    public partial class Animation
    {
        /// <summary>Puts the object in the pose of every enabled state at its time.</summary>
        public void Sample()
        {
            foreach (var s in states.Values.Where(s => s.enabled && s.clip != null)) s.clip.SampleAnimation(gameObject, s.time);
        }

        void LateUpdate()
        {
            foreach (var s in states.Values.Where(s => s.enabled && s.clip != null).ToList())
            {
                s.time += Time.deltaTime * s.speed;
                s.clip.SampleAnimation(gameObject, Math.Min(s.time, s.length));
                if (s.time < s.length) continue;
                s.enabled = false;
                if (playing == s.name) playing = null;
            }
        }
    }
}
