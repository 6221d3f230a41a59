/*
 * Plain data holders for animation effects. EffectDef carries a definition's raw fields.
 * EffectDefObj collects the loaded clip, morph tracks, loop bounds and kind flags of one effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX
{
  public class EffectDef {
    public string Definition;
    public string composition;
    public float duration;
    public LoopCountDef loopCount;
    public float loopStart;
    public float loopEnd;
    public float rampUp;
    public float rampDown;
    public float relativeWeight;
    public SpeedMultiplierDef speedMultiplier;
    public float amplitudeMultiplier;
    public float startDelay;
    public string type;
    public string url;
  }
  
  public class EffectDefObj
  {
    public string effectId;
    public AnimationClip mechAnimClip = null;
    public List<MorphAnimationTrack> morphTracks = new List<MorphAnimationTrack>();
    public float duration = 0.0f;
    public float loopStart = 0.0f;
    public float loopEnd = 0.0f;
    public int loopCountMin = 0;
    public int loopCountMax = 0;
    public bool isSkeletal = false;
    public bool isMorph = false;
    public bool isParticle = false;
    
    /// <summary>
    /// Adding a track grows duration to the longest track seen, e.g. tracks of 2, 5 and 3 seconds
    /// leave duration at 5. It never shrinks.
    /// </summary>
    public void AddMorphTrack(MorphAnimationTrack morphTrack)
    {
      this.morphTracks.Add(morphTrack);
      
      if (morphTrack.duration > this.duration)
      {
        this.duration = morphTrack.duration;
      }
    }
  }
}
