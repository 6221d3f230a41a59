/*
 * Applies morph effects to a skinned mesh each frame. Initialize stores the morph targets and a
 * copy of the mesh's base vertices and normals. PlayEffect registers an effect under its id.
 * Update rebuilds the mesh from that base copy plus the weighted offsets of every active effect,
 * then advances each effect's clock and drops the finished ones. Initialize must run before the
 * first Update that has an active effect, because Update reads the stored targets and base data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLBENIX {
    public class MorphController : MonoBehaviour {

        /// <summary>
        /// Keyed by track name, set by Initialize and looked up in Update for each track of each
        /// active effect.
        /// </summary>
        Dictionary<string, MorphTargetData> morphTargets;
        Dictionary<string, EffectInstance> activeEffects = new Dictionary<string, EffectInstance>();
        /// <summary>
        /// Base geometry that is never modified; each frame starts from a copy of it, so weights
        /// never pile up across frames.
        /// </summary>
        List<Vector3> originalVertices;
        List<Vector3> originalNormals;

        /// <summary>
        /// Returns the same component, so the call can be chained. Update indexes normals with
        /// vertex indices, so the mesh's normals must be at least as long as the vertex indices the
        /// offsets use.
        /// </summary>
        public MorphController Initialize(Mesh mesh, Dictionary<string, MorphTargetData> targets) {
            morphTargets = targets;
            originalVertices = new List<Vector3>(mesh.vertices);
            originalNormals = new List<Vector3>(mesh.normals);
            return this;
        }

        /// <summary>
        /// Per-play state: seconds elapsed since PlayEffect, and whether the effect still
        /// contributes. Entries marked inactive are removed at the end of Update.
        /// </summary>
        private class EffectInstance {
            public EffectDefObj effectDef;
            public float elapsed = 0.0f;
            public bool active = false;
        }

        void Start () {
        
        }
        /// <summary>
        /// Effects are keyed by effectId, so playing the same id again is ignored with a warning
        /// until the first play ends and is removed.
        /// </summary>
        public void PlayEffect(EffectDefObj effect) {
            if (activeEffects.ContainsKey(effect.effectId)) {
                Debug.Log("*Warning* effect " + effect.effectId + " is already active!");
                return;
            }
   
            EffectInstance newEffect = new EffectInstance() { effectDef = effect, active = true };
            activeEffects[effect.effectId] = newEffect;
        }


        // Update is called once per frame
        public void Update () {
            // With no active effects the mesh is left as it was last written, not reset to the
            // base geometry.
            if (activeEffects.Count > 0) {

                // update mesh
                SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null && skinnedMeshRenderer.enabled) {
                    // Fresh copies of the base data, so offsets written in earlier frames are not
                    // added again.
                    List<Vector3> vertices = new List<Vector3>(originalVertices);
                    List<Vector3> normals = new List<Vector3> (originalNormals);
                    foreach (var kvp in activeEffects) {
                        EffectInstance effect = kvp.Value;
                        if (effect.active) {
                            // Tracks with no matching morph target are skipped. The weight is
                            // sampled at the effect's elapsed time before that time advances in
                            // this frame.
                            foreach (MorphAnimationTrack track in effect.effectDef.morphTracks) {
                                if (morphTargets.ContainsKey(track.name)) {
                                    MorphTargetData morphTarget = morphTargets[track.name];
                                    float weight = track.getWeight(effect.elapsed);
                                    foreach (var offset in morphTarget.vertexOffsets) {
                                        int i = offset.vertexIndex;
                                        // Offsets from several tracks or effects on the same
                                        // vertex add up. For example, (0,1,0) at weight 0.5 plus
                                        // (1,0,0) at weight 1 moves the vertex by (1,0.5,0).
                                        vertices[i] += offset.position * weight;
                                        normals[i] += offset.normal * weight;
                                    }
                                }
                            }
                        }
                    }

                    // Writes into sharedMesh, so every renderer using this mesh asset shows the
                    // morph. Bounds are recomputed because the vertices moved.
                    Mesh mesh = skinnedMeshRenderer.sharedMesh;
                    mesh.vertices = vertices.ToArray();
                    mesh.normals = normals.ToArray();
                    mesh.RecalculateBounds();
                }

                // update effects 
                foreach (var kvp in activeEffects) {
                    EffectInstance effect = kvp.Value;
                    if (effect.active) {
                        // An effect ends one frame after elapsed reaches duration. With duration
                        // 1.0, elapsed is clamped to 1.0, the next frame draws the final weight
                        // once more, and only then is the effect marked inactive and removed.
                        if (effect.elapsed >= effect.effectDef.duration) {
                            effect.active = false;
                        } else {
                            effect.elapsed += Time.deltaTime;
                            if (effect.elapsed > effect.effectDef.duration) {
                                effect.elapsed = effect.effectDef.duration;
                            }
                        }
                    }
                }


                // remove inactive
                var toDelete = activeEffects.Where(kvp => !kvp.Value.active).ToList();
                foreach (var kvp in toDelete) {
                    activeEffects.Remove(kvp.Key);
                }
            }
        }
    }
}
