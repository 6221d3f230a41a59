/*
 * Loads everything one ObjectDef refers to in parallel and returns a promise for the filled
 * ObjectDesc. Expected counts are computed up front. Each finished load raises its counter and
 * calls accept, which resolves only when the skeleton, if defined, and every mesh, texture and
 * animation are done. Any failure goes through reject, which sets a flag that blocks later
 * acceptance. Mesh loads get a bone scaler promise that settles once the skeleton loads, or at
 * once with a default scaler when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLBENIX {
    class ObjectLoader {
        public Promise<ObjectDesc> Load(Uri baseUrl, ObjectDef def, List<LodLevel> lodLevels, bool parseAnimationData) {
            var promise = new Promise<ObjectDesc>();
            var failed = false;
            var objDesc = new ObjectDesc(def);
            // There is one texture per material stage: two materials with 3 and 1 stages expect 4.
            // Meshes number groups times LOD levels: 2 groups at 3 levels give 6.
            var textureCount = def.materials.Aggregate(0, (count, mat) => count + mat.Value.stages.Count);
            var meshCount = def.meshGroups.Count * lodLevels.Count;
            var animCount = def.effects.Count;
            var textureDoneCount = 0;
            var meshDoneCount = 0;
            var animDoneCount = 0;
            // This early accept does not look at effects, so an object with only effects resolves
            // here without loading its animations.
            if (def.skeleton == null && textureCount == 0 && meshCount == 0) {
                promise.Accept(objDesc);
                return promise;
            }

            // Sets failed, so accept calls from loads that finish after a failure do not accept.
            Action<Error> reject = delegate (Error err) {
                failed = true;
                promise.Reject(err);
            };

            Action accept = delegate () {
                // A def with a skeleton accepts only once it has loaded; one without accepts when
                // its meshes and textures are done.
                if (!failed &&
                    (def.skeleton == null || objDesc.skeleton != null) &&
                    meshDoneCount == meshCount &&
                    textureDoneCount == textureCount &&
                    animDoneCount == animCount) {
                    promise.Accept(objDesc);
                }
            };

            var boneScalerPromise = new Promise<BoneScaler>();
            if (def.skeleton == null) {
                boneScalerPromise.Accept(new BoneScaler());
            }
            else {
                // The skeleton URL resolves against baseUrl: a relative path is combined with it,
                // and an absolute one replaces it.
                ServiceProvider.Get().skeletonLoader.Load(new Uri(baseUrl, def.skeleton.url)).Match(skel => {
                    var scaler = new BoneScaler(skel, def.skeleton.boneScales);
                    boneScalerPromise.Accept(scaler);
                    objDesc.skeleton = skel;
                    objDesc.scaler = scaler;
                    accept();
                }, err => {
                    // Marks the whole load failed, then fails the scaler promise that was handed
                    // to the mesh loads.
                    reject(err);
                    boneScalerPromise.Reject(err);
                });
            }

            if (def.meshGroups != null) {
                foreach (var meshInfo in def.meshGroups) {
                    var rawUrl = meshInfo.url;
                    Uri url  = new Uri(baseUrl, rawUrl);
                    foreach (var lodLevel in lodLevels) {
                        // Each group is loaded once per LOD level. Results are stored under that
                        // level and the group's URL as written in the definition.
                        ServiceProvider.Get().meshLoader.Load(url, boneScalerPromise, lodLevel, parseAnimationData).Match(meshDescList => {
                            meshDoneCount++;
                            if (!objDesc.meshes.ContainsKey(lodLevel)) {
                                objDesc.meshes[lodLevel] = new Dictionary<string, List<MeshDesc>>();
                            }
                            objDesc.meshes[lodLevel][rawUrl] = meshDescList;
                            accept();
                        }, reject);
                    }
                }
            }

            if (def.materials != null) {
                foreach (var materialInfo in def.materials) {
                    foreach (StageDef stage in materialInfo.Value.stages) {
                        var rawUrl = stage.texture;
                        // Two stages with the same texture path load twice and both count toward
                        // the total, but only one entry remains in textures.
                        ServiceProvider.Get().textureLoader.Load(new Uri(baseUrl, stage.texture)).Match(texture => {
                            textureDoneCount++;
                            objDesc.textures[rawUrl] = texture;
                            accept();
                        }, reject);
                    }
                }
            }

            if (parseAnimationData) {
                foreach (KeyValuePair<string, EffectDef> effectDef in def.effects) {
                    var rawUrl = effectDef.Value.url;
                    // Each animation is stored under its effect name and tagged with the
                    // unresolved URL it came from.
                    ServiceProvider.Get().animationLoader.Load(new Uri(baseUrl, rawUrl), effectDef.Key).Match(animation => {
                        animDoneCount++;
                        animation.sourceUrl = rawUrl;
                        objDesc.animations[effectDef.Key] = animation;
                        accept();
                    }, reject);
                }
            } else {
                // Avoid effect loading, but pretend we finished, since this
                // loader does nothing with these URLs
                def.effects.Clear();
                // animCount was taken before the Clear, so setting the done count to it meets
                // accept's animation check.
                animDoneCount = animCount;
                // The other loads may all have finished already, before this count was set.
                accept();
            }

            // The promise may still be pending here; it settles through the callbacks above.
            return promise;
        }
    }
}
