/*
 * Plain data shapes for animation definitions: a duration plus named tracks of timed, weighted
 * keyframes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX
{
  public class JsonAnimationDef
  {
    public float duration;

    public Dictionary<string, JsonKeyDef[]> tracks = new Dictionary<string, JsonKeyDef[]>();
  }

  public class JsonKeyDef
  {
    public float time;

    public TransformDef transform;

    public float weight;
  }
}
