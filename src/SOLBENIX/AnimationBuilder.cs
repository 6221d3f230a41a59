/*
 * Converts parsed definitions into runtime objects: an effect definition with its animation tracks
 * becomes an EffectDefObj, and an action definition becomes an ActionDefObj listing the effects it
 * plays. Skeletal tracks become curves in a legacy AnimationClip, one per position and rotation
 * component, while morph tracks are handed to the effect object. Both methods wrap their object in
 * Result.Val and build no failure result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX
{
    public class AnimationBuilder
    {
        /// <summary>
        /// Copies timing and loop settings from effectDef, sets a type flag from its type string,
        /// then walks the animation's tracks. loopCount.range needs at least two entries: index 0
        /// is the minimum, index 1 the maximum. A type outside the three known strings leaves all
        /// three flags false.
        /// </summary>
        public static Result<EffectDefObj> BuildEffectDefinitionObject(
            string effectName, EffectDef effectDef, SolbenixAnimationDef anim, SkeletonData skeleton)
        {
            var obj = new EffectDefObj
            {
                effectId = effectName,
                duration = effectDef.duration,
                loopStart = effectDef.loopStart,
                loopEnd = effectDef.loopEnd,
                loopCountMin = effectDef.loopCount.range[0],
                loopCountMax = effectDef.loopCount.range[1],
                isSkeletal = effectDef.type == "skeletal",
                isMorph = effectDef.type == "morph",
                isParticle = effectDef.type == "particle"
            };

            // A mismatch is only logged; building goes on, and the animation's own flag decides
            // whether a clip is made.
            if (anim.isSkeletal != obj.isSkeletal) {
                Debug.LogError("BuildEffectDefinitionObject: Unexpected animation type mismatch");
            }
            if (anim.isSkeletal)
            {
                // Legacy is set because SetCurve works at runtime only on legacy clips; skeletal
                // tracks below write their curves into this clip.
                obj.mechAnimClip = new AnimationClip();
                obj.mechAnimClip.name = effectName;
                obj.mechAnimClip.legacy = true;
            }

            foreach (var pair in anim.GetTracks())
            {
                var track = pair.Value;
                if (track is SkelAnimationTrack)
                {
                    var boneName = pair.Key;
                    var skelTrack = (SkelAnimationTrack)track;

                    var bone = boneName;
                    if (skeleton.avatar.isHuman)
                    {
                        var boneMap = SkeletonParser.GetBoneMap();
                        if (!boneMap.ContainsKey(boneName))
                        {
                            continue;
                        }

                        bone = boneMap[boneName];
                        continue;
                    }

                    // Seven parallel key arrays, one per channel: three for local position, four
                    // for the rotation quaternion, all sharing the same times.
                    var keyCount = skelTrack.keys.Count;
                    var atKeysX = new Keyframe[keyCount];
                    var atKeysY = new Keyframe[keyCount];
                    var atKeysZ = new Keyframe[keyCount];
                    var rtKeysX = new Keyframe[keyCount];
                    var rtKeysY = new Keyframe[keyCount];
                    var rtKeysZ = new Keyframe[keyCount];
                    var rtKeysW = new Keyframe[keyCount];
                    for (var i = 0; i < keyCount; i++)
                    {
                        // Source key times are doubled, so a key at 0.25 lands at 0.5 in the clip.
                        var time = skelTrack.keys[i].time * 2f;
                        var pos = skelTrack.keys[i].translation;
                        var rot = skelTrack.keys[i].rotation;
                        atKeysX[i] = new Keyframe(time, pos.x);
                        atKeysY[i] = new Keyframe(time, pos.y);
                        atKeysZ[i] = new Keyframe(time, pos.z);
                        rtKeysX[i] = new Keyframe(time, rot.x);
                        rtKeysY[i] = new Keyframe(time, rot.y);
                        rtKeysZ[i] = new Keyframe(time, rot.z);
                        rtKeysW[i] = new Keyframe(time, rot.w);
                    }
                    // Curves bind to the bone's path in the skeleton, so they drive that transform
                    // relative to the object the clip plays on.
                    var path = skeleton.GetBonePath(boneName);
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localPosition.x", new AnimationCurve(atKeysX));
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localPosition.y", new AnimationCurve(atKeysY));
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localPosition.z", new AnimationCurve(atKeysZ));
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localRotation.x", new AnimationCurve(rtKeysX));
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localRotation.y", new AnimationCurve(rtKeysY));
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localRotation.z", new AnimationCurve(rtKeysZ));
                    obj.mechAnimClip.SetCurve(path, typeof(Transform), "localRotation.w", new AnimationCurve(rtKeysW));
                }
                else if (track is MorphAnimationTrack)
                {
                    // Morph tracks bypass the clip and go to the effect object as they are.
                    obj.AddMorphTrack((MorphAnimationTrack)track);
                }
            }
            
            return Result<EffectDefObj>.Val(obj);
        }

        /// <summary>
        /// Names the action after its description and gathers the effect ids of each "play" command
        /// run on entering each state of the first participant only, in state then command order,
        /// keeping duplicates. With no participants the list stays empty; flags keep their
        /// defaults.
        /// </summary>
        public static Result<ActionDefObj> BuildActionDefinitionObject(string name, ActionDef actionDef)
        {
            var obj = new ActionDefObj
            {
                name = actionDef.description,
                effectIds = new List<string>()
            };

            if (actionDef.participants.Count > 0)
            {
                var participant = actionDef.participants[0];
                foreach (var state in participant.states)
                {
                    foreach (var cmd in state.onenter)
                    {
                        if (cmd.command == "play")
                        {
                            obj.effectIds.Add(cmd.args.effectId);
                        }
                    }
                }
            }

            return Result<ActionDefObj>.Val(obj);
        }
    }
}
