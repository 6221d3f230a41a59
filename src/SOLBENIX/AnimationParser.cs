/*
 * Converts animation data into a SolbenixAnimationDef from three sources: an already-parsed JSON
 * definition, a binary chunk whose keys are fixed-stride records, and a compact chunk whose
 * channels are quantized and delta-encoded. The two chunk-based paths share a shape. Each scans
 * the chunk's children for exactly one DATA and one JSON child. It parses the JSON through
 * ObjectParser into a layout description and validates that layout against the data bytes. It then
 * walks the bytes and adds one track at a time to the result. Skeletal keys are reflected on the x
 * axis and have their times halved, while morph keys pass through unchanged. Problems come back as
 * coded Err results; only a big-endian host throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

using SOLBENIX.JSON;

namespace SOLBENIX {
  public class AnimationParser {

    /// <summary>
    /// Convert the JSON-derived animation definition into a Runtime definition.
    /// </summary>
    /// <param name="animDef">parsed JSON definition</param>
    /// <param name="isSkeletal">true if the definition is for a skeletal animation</param>
    /// <returns>a Result with a converted SolbenixAnimationDef, or with Error if there was a problem</returns>
    public static Result<SolbenixAnimationDef> ParseJsonAnimation(JsonAnimationDef animDef, bool isSkeletal) {
      SolbenixAnimationDef retval = new SolbenixAnimationDef(isSkeletal);

      // Every entry of animDef.tracks becomes one track named by its dictionary key, and every
      // track takes the same animDef.duration. The isSkeletal flag alone decides whether the keys
      // are read as transforms or as weights.
      if (isSkeletal) {
        foreach (KeyValuePair<string, JsonKeyDef[]> jsonTrack in animDef.tracks) {
          List<SkelAnimationKey> skelAnimKeys = new List<SkelAnimationKey>();
          string name = jsonTrack.Key;
          JsonKeyDef[] jsonKeys = jsonTrack.Value;

          for (int i = 0; i < jsonKeys.Length; ++i) {
            TransformDef transformDef = jsonKeys[i].transform;

            // orientation system conversion
            Quaternion rotation = new Quaternion(transformDef.rotation.x, -transformDef.rotation.y, -transformDef.rotation.z, transformDef.rotation.w);
            // Negating translation x reflects positions across the x = 0 plane, and the matching
            // change to a quaternion negates its y and z parts. For example, rotation (0.1, 0.2,
            // 0.3, 0.9) becomes (0.1, -0.2, -0.3, 0.9), and translation (1, 2, 3) becomes (-1, 2,
            // 3).
            Vector3 translation = new Vector3(-transformDef.translation.x, transformDef.translation.y, transformDef.translation.z);
            // For example, a stored time of 3.0 becomes 1.5.
            float time = jsonKeys[i].time * 0.5f; // convert from original time units to real seconds

            SkelAnimationKey animKey = new SkelAnimationKey {
              rotation = rotation,
              translation = translation,
              time = time
            };
            skelAnimKeys.Add(animKey);
          }

          // The duration is halved like the key times, so keys and duration stay in the same unit.
          float duration = animDef.duration * 0.5f;  // convert from original time units to real seconds
          SkelAnimationTrack track = new SkelAnimationTrack {
            name = name,
            duration = duration,
            keys = skelAnimKeys
          };
          retval.AddTrack(track);
        }
      } else {
        foreach (KeyValuePair<string, JsonKeyDef[]> jsonTrack in animDef.tracks) {
          List<MorphAnimationKey> morphAnimKeys = new List<MorphAnimationKey>();
          string name = jsonTrack.Key;
          JsonKeyDef[] jsonKeys = jsonTrack.Value;

          for (int i = 0; i < jsonKeys.Length; ++i) {
            // Morph time and weight are copied unscaled, and the track duration below is not
            // halved either, unlike the skeletal branch.
            MorphAnimationKey keyframe = new MorphAnimationKey {
              time = jsonKeys[i].time,
              weight = jsonKeys[i].weight
            };
            morphAnimKeys.Add(keyframe);
          }

          MorphAnimationTrack track = new MorphAnimationTrack {
            name = name,
            duration = animDef.duration,
            keys = morphAnimKeys
          };
          retval.AddTrack(track);
        }
      }

      // This path has no failing case, so it always returns a value.
      return Result<SolbenixAnimationDef>.Val(retval);
    }


    /// <summary>
    /// Convert a decompressed and parsed Marm representation into a
    /// runtime-friendly Animation Definition.
    /// </summary>
    /// <param name="marm">Parsed Marm representation of an animation</param>
    /// <returns>The equivalent animation definition, or an Error</returns>
    public static Result<SolbenixAnimationDef> ParseMarmAnimation(MarmLoader.IChunk marm) {
      // BitConverter reads in the host's byte order, and every read below assumes little-endian
      // data. On other hosts this throws instead of returning an Err.
      if (!BitConverter.IsLittleEndian) {
        throw new Exception("Animation loader does not support big-endian platforms yet");
      }

      bool isSkeletal = marm.MatchesType("SKEL");
      bool isMorph = marm.MatchesType("MORP");

      // A chunk that matches neither signature is rejected here. Past this point, isSkeletal alone
      // selects the branch.
      if (!isSkeletal && !isMorph) {
        return Result<SolbenixAnimationDef>.Err(new Error("Unexpected animation signature", "MARMANIM-0"));
      }

      List<MarmLoader.IChunk> children = marm.children;
      int childIndex = 0;
      // The closure captures childIndex, so each call resumes after the last child it returned. It
      // skips children of any other type and returns null once the list is exhausted.
      Func<MarmLoader.IChunk> getNextDataOrJson = () => {
        while (childIndex < children.Count) {
          MarmLoader.IChunk child = children[childIndex];
          childIndex++;
          if (child.MatchesType("DATA") || child.MatchesType("JSON")) {
            return child;
          }
        }
        return null;
      };

      MarmLoader.IChunk dataChunk = null;
      MarmLoader.IChunk jsonChunk = null;
      // Collects at most one DATA and one JSON child. A second child of either type fails at once,
      // whichever order they appear in.
      while (true) {
        MarmLoader.IChunk chunk = getNextDataOrJson();
        if (chunk == null) {
          break;
        }
        if (chunk.MatchesType("DATA")) {
          if (dataChunk != null) {
            return Result<SolbenixAnimationDef>.Err(new Error("Multiple DATA chunks in binary animation", "MARMANIM-2"));
          }
          dataChunk = chunk;
        } else if (chunk.MatchesType("JSON")) {
          if (jsonChunk != null) {
            return Result<SolbenixAnimationDef>.Err(new Error("Multiple JSON chunks in binary animation", "MARMANIM-5"));
          }
          jsonChunk = chunk;
        }
      }
      if (dataChunk == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Missing DATA chunk in binary animation", "MARMANIM-1"));
      }
      // The null check on bytes comes before GetChunkBytes is called. The JSON text is decoded
      // straight from the offset/count slice of its chunk's buffer.
      if (dataChunk.bytes == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Expected DATA chunk to contain data", "MARMANIM-3"));
      }
      byte[] dataBytes = dataChunk.GetChunkBytes();
      if (jsonChunk == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Missing JSON chunk in binary animation", "MARMANIM-4"));
      }
      if (jsonChunk.bytes == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Expected JSON chunk to contain data", "MARMANIM-6"));
      }
      string jsonString = Encoding.UTF8.GetString(jsonChunk.bytes, jsonChunk.offset, jsonChunk.count);

      var animDef = new MarmAnimationDef();
      // Match copies the verified definition into animDef and yields null. Otherwise it yields the
      // parse or validation Error, which is passed up unchanged.
      Error error = VerifyMarmAnimationDef(jsonString, dataBytes, isSkeletal).Match<Error>(def => { animDef = def; return null; }, err => err);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      var retval = new SolbenixAnimationDef(isSkeletal);
      // One stride, taken from the time attribute, is used for every record.
      // VerifyMarmAnimationDef has checked that it is positive and that each attribute fits inside
      // it.
      int stride = animDef.attributes["time"].stride;
      int currentOffset = 0;

      if (isSkeletal) {
        int rotationOffset = animDef.attributes["rotation"].offset;
        int posOffset = animDef.attributes["translation"].offset;
        int timeOffset = animDef.attributes["time"].offset;

        for (int trackIndex = 0; trackIndex < animDef.trackCount; ++trackIndex) {
          // decode track header
          if ((long)currentOffset + animDef.trackHeaderSize > dataBytes.Length) {
            return Result<SolbenixAnimationDef>.Err(new Error("Track Count exceeds data available", "MARMANIM-25"));
          }
          int readTrackID = BitConverter.ToInt32(dataBytes, currentOffset);
          int readKeyCount = BitConverter.ToInt32(dataBytes, currentOffset + 4);
          // The track ID indexes trackNames, so tracks in the data can appear in any order
          // relative to that list.
          if (readTrackID < 0 || readTrackID >= animDef.trackNames.Count) {
            return Result<SolbenixAnimationDef>.Err(new Error("Keyframe TrackID out of range", "MARMANIM-8"));
          }
          // Checking the whole key block before reading means no BitConverter call in the loop
          // below can run past the end of dataBytes.
          if (readKeyCount < 0 || (long)currentOffset + animDef.trackHeaderSize + ((long)readKeyCount * stride) > dataBytes.Length) {
            return Result<SolbenixAnimationDef>.Err(new Error("Keyframe Count exceeds data available", "MARMANIM-9"));
          }
          string name = animDef.trackNames[readTrackID];
          currentOffset += animDef.trackHeaderSize;           // advance past header

          // decode keyframes
          var skelAnimKeys = new List<SkelAnimationKey>();
          for (int keyIndex = 0; keyIndex < readKeyCount; ++keyIndex) {
            // Attribute offsets are relative to the start of the current record. The quaternion y
            // and z are negated, matching the JSON path.
            float x = BitConverter.ToSingle(dataBytes, currentOffset + rotationOffset);
            float y = -BitConverter.ToSingle(dataBytes, currentOffset + rotationOffset + 4);
            float z = -BitConverter.ToSingle(dataBytes, currentOffset + rotationOffset + 8);
            float w = BitConverter.ToSingle(dataBytes, currentOffset + rotationOffset + 12);
            var rotation = new Quaternion(x, y, z, w);

            // Only translation x is negated, as in the JSON path.
            float px = -BitConverter.ToSingle(dataBytes, currentOffset + posOffset);
            float py = BitConverter.ToSingle(dataBytes, currentOffset + posOffset + 4);
            float pz = BitConverter.ToSingle(dataBytes, currentOffset + posOffset + 8);
            var translation = new Vector3(px, py, pz);

            float time = BitConverter.ToSingle(dataBytes, currentOffset + timeOffset); // convert from original time units to real seconds
            time *= 0.5f;
            var skeletalKey = new SkelAnimationKey {
              rotation = rotation,
              translation = translation,
              time = time
            };
            skelAnimKeys.Add(skeletalKey);
            // Stepping by stride moves to the next record, and after the last key currentOffset
            // points at the next track header.
            currentOffset += stride;
          }

          float duration = animDef.duration * 0.5f;  // convert from original time units to real seconds
          var track = new SkelAnimationTrack {
            name = name,
            duration = duration,
            keys = skelAnimKeys
          };
          retval.AddTrack(track);
        }
      } else {
        // Same header and record layout as the skeletal branch, with its own error codes.
        int timeOffset = animDef.attributes["time"].offset;
        int weightOffset = animDef.attributes["weight"].offset;

        for (int trackIndex = 0; trackIndex < animDef.trackCount; ++trackIndex) {
          // decode track header
          if ((long)currentOffset + animDef.trackHeaderSize > dataBytes.Length) {
            return Result<SolbenixAnimationDef>.Err(new Error("Track Count exceeds data available", "MARMANIM-26"));
          }
          int readTrackID = BitConverter.ToInt32(dataBytes, currentOffset);
          int readKeyCount = BitConverter.ToInt32(dataBytes, currentOffset + 4);
          if (readTrackID < 0 || readTrackID >= animDef.trackNames.Count) {
            return Result<SolbenixAnimationDef>.Err(new Error("Keyframe TrackID out of range", "MARMANIM-10"));
          }
          if (readKeyCount < 0 || (long)currentOffset + animDef.trackHeaderSize + ((long)readKeyCount * stride) > dataBytes.Length) {
            return Result<SolbenixAnimationDef>.Err(new Error("Keyframe Count exceeds data available", "MARMANIM-11"));
          }
          string name = animDef.trackNames[readTrackID];
          currentOffset += animDef.trackHeaderSize;           // advance past header

          // decode keyframes
          var morphAnimKeys = new List<MorphAnimationKey>();
          // Time and weight are read without any reflection or halving.
          for (int keyIndex = 0; keyIndex < readKeyCount; ++keyIndex) {
            // morph animations match the unity model, and don't need conversion or interpretation
            float time = BitConverter.ToSingle(dataBytes, currentOffset + timeOffset);
            float weight = BitConverter.ToSingle(dataBytes, currentOffset + weightOffset);
            var morphKey = new MorphAnimationKey {
              time = time,
              weight = weight
            };
            morphAnimKeys.Add(morphKey);
            currentOffset += stride;
          }

          var track = new MorphAnimationTrack {
            name = name,
            duration = animDef.duration,
            keys = morphAnimKeys
          };
          retval.AddTrack(track);
        }
      }

      return Result<SolbenixAnimationDef>.Val(retval);
    }


    /// <summary>
    /// Check that the animation definitions, parsed from json, are valid
    /// </summary>
    /// <param name="jsonString">JSON metadata from the Animation file</param>
    /// <param name="dataBytes">Byte representation of animation data from the Animation file</param>
    /// <param name="isSkeletal">true if the definition is for a skeletal animation</param>
    /// <returns>the parsed definition, or an Error</returns>
    private static Result<MarmAnimationDef> VerifyMarmAnimationDef(string jsonString, byte[] dataBytes, bool isSkeletal) {
      // A parse failure from ObjectParser goes through the err branch unchanged. Only a successful
      // parse is checked further.
      return ObjectParser.Load<MarmAnimationDef>(jsonString).Match(
        animDef => {
          if (animDef == null) {
            return Result<MarmAnimationDef>.Err(new Error("No binary animation keyframe data", "MARMANIM-23"));
          }
          if (animDef.attributes == null) {
            return Result<MarmAnimationDef>.Err(new Error("No binary animation attribute dictionary", "MARMANIM-24"));
          }

          // Requires the three named attributes, with 4, 3 and 1 float elements. These are exactly
          // the counts and types that ParseMarmAnimation reads with fixed offsets.
          if (isSkeletal) {
            // verify expected keys are there
            if (!animDef.attributes.ContainsKey("rotation")) {
              return Result<MarmAnimationDef>.Err(new Error("Missing rotation attribute", "MARMANIM-12"));
            }

            if (!animDef.attributes.ContainsKey("translation")) {
              return Result<MarmAnimationDef>.Err(new Error("Missing translation attribute", "MARMANIM-13"));
            }

            if (!animDef.attributes.ContainsKey("time")) {
              return Result<MarmAnimationDef>.Err(new Error("Missing time attribute", "MARMANIM-14"));
            }

            if (animDef.attributes["rotation"].elementCount != 4 ||
                animDef.attributes["translation"].elementCount != 3 ||
                animDef.attributes["time"].elementCount != 1) {
              return Result<MarmAnimationDef>.Err(new Error("Unexpected size attribute", "MARMANIM-16"));
            }

            if (animDef.attributes["rotation"].type != "float" ||
                animDef.attributes["translation"].type != "float" ||
                animDef.attributes["time"].type != "float") {
              return Result<MarmAnimationDef>.Err(new Error("Unexpected type attribute", "MARMANIM-17"));
            }
          } else {
            // verify expected keys are there
            if (!animDef.attributes.ContainsKey("time")) {
              return Result<MarmAnimationDef>.Err(new Error("Missing time attribute", "MARMANIM-18"));
            }

            if (!animDef.attributes.ContainsKey("weight")) {
              return Result<MarmAnimationDef>.Err(new Error("Missing weight attribute", "MARMANIM-19"));
            }

            if (animDef.attributes["time"].elementCount != 1 ||
                animDef.attributes["weight"].elementCount != 1) {
              return Result<MarmAnimationDef>.Err(new Error("Unexpected size attribute", "MARMANIM-21"));
            }

            if (animDef.attributes["time"].type != "float" ||
                animDef.attributes["weight"].type != "float") {
              return Result<MarmAnimationDef>.Err(new Error("Unexpected type attribute", "MARMANIM-22"));
            }
          }

          // verify the keyframe layout fits within each record
          int stride = animDef.attributes["time"].stride;
          // trackHeaderSize must be at least 8 because each header is read as two int32 values.
          if (stride <= 0 || animDef.trackHeaderSize < 8) {
            return Result<MarmAnimationDef>.Err(new Error("Unexpected keyframe layout", "MARMANIM-27"));
          }
          string[] attributeNames = isSkeletal ? new string[] { "rotation", "translation", "time" } : new string[] { "time", "weight" };
          foreach (string attributeName in attributeNames) {
            var attribute = animDef.attributes[attributeName];
            // Floats are 4 bytes, so an attribute spans elementCount × 4 bytes from its offset and
            // must end within the record. For example, rotation at 0 (16 bytes), translation at 16
            // (12 bytes) and time at 28 (4 bytes) end at 32. A stride of 32 passes, while a stride
            // of 30 fails on time.
            if (attribute.offset < 0 || (long)attribute.offset + (long)attribute.elementCount * 4 > stride) {
              return Result<MarmAnimationDef>.Err(new Error("Unexpected keyframe layout", "MARMANIM-27"));
            }
          }

          return Result<MarmAnimationDef>.Val(animDef);
        },
        err => Result<MarmAnimationDef>.Err(err));
    }


    /// <summary>
    /// Convert a decompressed and parsed Marm representation of a Compressed pose into
    /// a runtime-friendly Animation Definition.
    /// </summary>
    /// <param name="marm">Parsed Marm representation of an animation</param>
    /// <returns>The equivalent animation definition, or an Error</returns>
    public static Result<SolbenixAnimationDef> ParseCompactAnimation(MarmLoader.IChunk marm) {
      if (!BitConverter.IsLittleEndian) {
        throw new Exception("Animation loader does not support big-endian platforms yet");
      }

      bool isSkeletal = marm.MatchesType("SKEL");
      bool isMorph = marm.MatchesType("MORP");

      // Only skeletal compact data is accepted. With morph rejected first, the next check triggers
      // only when the SKEL signature is absent.
      if (isMorph) {
        return Result<SolbenixAnimationDef>.Err(new Error("Unexpected compressed morph animation", "COMPANIM-0"));
      }

      if (!isSkeletal && !isMorph) {
        return Result<SolbenixAnimationDef>.Err(new Error("Unexpected animation signature", "COMPANIM-1"));
      }

      List<MarmLoader.IChunk> children = marm.children;
      int childIndex = 0;
      // Same child scan and single DATA/JSON rule as ParseMarmAnimation.
      Func<MarmLoader.IChunk> getNextDataOrJson = () => {
        while (childIndex < children.Count) {
          MarmLoader.IChunk child = children[childIndex];
          childIndex++;
          if (child.MatchesType("DATA") || child.MatchesType("JSON")) {
            return child;
          }
        }
        return null;
      };

      MarmLoader.IChunk dataChunk = null;
      MarmLoader.IChunk jsonChunk = null;
      while (true) {
        MarmLoader.IChunk chunk = getNextDataOrJson();
        if (chunk == null) {
          break;
        }
        if (chunk.MatchesType("DATA")) {
          if (dataChunk != null) {
            return Result<SolbenixAnimationDef>.Err(new Error("Multiple DATA chunks in compact animation", "COMPANIM-3"));
          }
          dataChunk = chunk;
        } else if (chunk.MatchesType("JSON")) {
          if (jsonChunk != null) {
            return Result<SolbenixAnimationDef>.Err(new Error("Multiple JSON chunks in compact animation", "COMPANIM-6"));
          }
          jsonChunk = chunk;
        }
      }
      if (dataChunk == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Missing DATA chunk in binary animation", "COMPANIM-2"));
      }
      if (dataChunk.bytes == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Expected DATA chunk to contain data", "COMPANIM-4"));
      }
      byte[] dataBytes = dataChunk.GetChunkBytes();
      if (jsonChunk == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Missing JSON chunk in binary animation", "COMPANIM-5"));
      }
      if (jsonChunk.bytes == null) {
        return Result<SolbenixAnimationDef>.Err(new Error("Expected JSON chunk to contain data", "COMPANIM-7"));
      }
      string jsonString = Encoding.UTF8.GetString(jsonChunk.bytes, jsonChunk.offset, jsonChunk.count);

      var animDef = new CompactAnimationDef();
      Error error = VerifyCompactAnimationDef(jsonString, dataBytes).Match<Error>(def => { animDef = def; return null; }, err => err);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }

      int trackCount = animDef.tracks.Count;
      // The running total counts keys across all tracks. VerifyCompactAnimationDef has already
      // ensured no keyframeCount is negative and that the total does not exceed the data length.
      int totalKeyCount = 0;
      foreach (CompactAnimationTrackDef trackDef in animDef.tracks) {
        totalKeyCount += trackDef.keyframeCount;
      }
      // The data holds eight channels back to back: time, translation x, y and z, quaternion x, y
      // and z, and the index of the omitted quaternion component. Each channel has totalKeyCount
      // values covering every track in order. rangeArrayIndex selects the range and
      // maxQuantizedValue for each channel.
      int offset = 0;
      int rangeArrayIndex = 0;
      List<float> times = new List<float>(totalKeyCount);
      // offset is passed by ref, so each channel starts decoding at the byte where the previous
      // one stopped.
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref times, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> transXs = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref transXs, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> transYs = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref transYs, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> transZs = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref transZs, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> quatXs = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref quatXs, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> quatYs = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref quatYs, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> quatZs = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref quatZs, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      ++rangeArrayIndex;
      List<float> quatLargestThreeIndex = new List<float>(totalKeyCount);
      error = DecodePackedData(dataBytes, ref offset, animDef.ranges[rangeArrayIndex][0], animDef.ranges[rangeArrayIndex][1], animDef.maxQuantizedValues[rangeArrayIndex], ref quatLargestThreeIndex, totalKeyCount);
      if (error != null) {
        return Result<SolbenixAnimationDef>.Err(error);
      }
      // Every data byte must belong to some channel. Leftover bytes after the eighth channel fail
      // here.
      if (offset != dataBytes.Length) {
        return Result<SolbenixAnimationDef>.Err(new Error("Garbage at end of packed binary animation keyframe data", "COMPANIM-9"));
      }

      var animFormatRetVal = new SolbenixAnimationDef(true);
      // Each track's keys form a contiguous slice of the channel lists. For example, tracks with 3
      // and 5 keys use indices 0–2 and 3–7.
      int firstKeyframeIndex = 0;
      foreach (CompactAnimationTrackDef trackDef in animDef.tracks) {
        var keyframes = new List<SkelAnimationKey>(trackDef.keyframeCount);
        for (int keyframeIndex = firstKeyframeIndex; keyframeIndex < firstKeyframeIndex + trackDef.keyframeCount; ++keyframeIndex) {
          // Adding 0.5 before truncating rounds the decoded index, so 2.4 gives 2 and 2.6 gives 3.
          // A value outside 0–3 cannot name a quaternion component.
          int rotationElement = (int)(quatLargestThreeIndex[keyframeIndex] + 0.5f);
          if (rotationElement < 0 || rotationElement > 3) {
            return Result<SolbenixAnimationDef>.Err(new Error("animation rotation index out of range", "COMPANIM-10"));
          }
          // The three stored components fill the other slots in x, y, z, w order, and the omitted
          // one is recovered as sqrt(1 − sum of squares), so it is never negative. For example,
          // with index 3 and stored values 0.6, 0, 0, the result is x = 0.6, y = 0, z = 0 and w =
          // sqrt(1 − 0.36) = 0.8.
          float[] largestThree = new float[3] { quatXs[keyframeIndex], quatYs[keyframeIndex], quatZs[keyframeIndex] };
          int largestThreeIndex = 0;
          Quaternion rotation = new Quaternion();
          double calculatedLargest = 0;
          for (int iAxis = 0; iAxis < 4; ++iAxis) {
            if (iAxis == rotationElement) {
              continue;
            }
            float v = largestThree[largestThreeIndex++];
            // Unity's Quaternion indexer maps 0–3 to x, y, z and w.
            rotation[iAxis] = v;
            calculatedLargest += (double)v * v;
          }
          rotation[rotationElement] = (float)Math.Sqrt(1 - calculatedLargest);

          // Only x is negated here, after the omitted component has been rebuilt from the
          // unchanged values.
          rotation.x = -rotation.x; // correct orient for Unity

          float time = times[keyframeIndex];
          time *= 0.5f; // convert from original time units to real seconds, as per previous format
          // Translation x is negated as in the other two paths, and time is read from the same
          // keyframe index as every other channel.
          var newKeyframe = new SkelAnimationKey {
            time = time,
            translation = new Vector3(-transXs[keyframeIndex], transYs[keyframeIndex], transZs[keyframeIndex]),
            rotation = rotation
          };
          keyframes.Add(newKeyframe);
        }

        float duration = animDef.duration * 0.5f;  // convert from original time units to real seconds, as per previous format
        animFormatRetVal.AddTrack(new SkelAnimationTrack {
          name = trackDef.name,
          duration = duration,
          keys = keyframes
        });

        // Moves the slice start to the next track's first key.
        firstKeyframeIndex += trackDef.keyframeCount;
      }
      return Result<SolbenixAnimationDef>.Val(animFormatRetVal);
    }

    /// <summary>
    /// Feeds bytes to a fresh decoder until expected values exist, so each channel starts with zero
    /// accumulator and prev. It stops on the byte that completes the last value. With expected 0 it
    /// reads nothing, and running out of bytes first gives COMPANIM-16.
    /// </summary>
    private static Error DecodePackedData(byte[] dataBytes, ref int offset, float min, float max, float maxQuant, ref List<float> output, int expected) {
      MidiDecoder decoder = new MidiDecoder(min, max, (uint)maxQuant);
      while (output.Count < expected) {
        if (offset >= dataBytes.GetLength(0)) {
          return new Error("Missing Compact Animation Data", "COMPANIM-16");
        }
        Error error = decoder.process(dataBytes[offset++], ref output);
        if (error != null) {
          return error;
        }
      }
      return null;
    }
    /// <summary>
    /// Decodes a stream of variable-length integers. Each byte carries 7 bits, and a set high bit
    /// means more bytes follow, with earlier bytes as the higher bits. Each finished integer is
    /// zigzag-decoded into a signed delta, added to the previous quantized value, and mapped
    /// linearly onto the range from minimum to maximum.
    /// </summary>
    public class MidiDecoder {
      public MidiDecoder(float min, float max, uint maxQuantVal) {
        this.minimum = min;
        this.maximum = max;
        this.maxQuantizedValue = maxQuantVal;
        this.accumulator = 0;
        this.prev = 0;
      }

      /// <summary>
      /// Process another byte, potentially adding a channel sample to the output list.
      /// </summary>
      /// <param name="value">The value to process</param>
      /// <param name="output">List that receives decoded samples</param>
      /// <returns>Returns an Error if the decoded value is out of range, otherwise null</returns>
      public Error process(byte value, ref List<float> output) {
        // if continue flag is set
        if ((value & 0x80) != 0) {
          // Continuation bytes only grow the accumulator and produce no output. For example, 0x81
          // then 0x00 gives accumulator 1, then zigzag (1 << 7) | 0 = 128.
          this.accumulator = (this.accumulator << 7) | (uint)(value & 0x7F);
          return null;
        } else {
          uint zigzag = ((this.accumulator << 7) | value);
          this.accumulator = 0u;
          // Zigzag maps even n to n/2 and odd n to −(n/2) − 1, so 0, 1, 2, 3 and 128 give 0, −1,
          // 1, −2 and 64.
          int delta = ((zigzag & 1) != 0) ? (-(int)(zigzag / 2) - 1) : (int)zigzag / 2;
          // The sum uses uint arithmetic, so a delta that takes the value below zero wraps to a
          // huge number and fails the range check. For example, prev 0 with delta −1 gives
          // 4294967295. prev is updated before that check.
          uint quantized = (uint)delta + prev;
          this.prev = quantized;
          if (quantized > this.maxQuantizedValue) {
            return new Error("Quantized value out of range", "COMPANIM-11");
          }
          if (this.maxQuantizedValue != 0) {
            // For example, with minimum −1, maximum 1, maxQuantizedValue 100 and quantized 75, the
            // value normalizes to 0.75 and yields −1 × 0.25 + 1 × 0.75 = 0.5.
            float normalizedValue = (float)quantized / this.maxQuantizedValue;
            float denormalizedValue = this.minimum * (1f - normalizedValue) + this.maximum * normalizedValue;
            output.Add(denormalizedValue);
          } else {
            // With a maximum of 0, only quantized 0 passes the range check, and every value
            // becomes minimum.
            output.Add(this.minimum);
          }
          return null;
        }
      }

      private float minimum;
      private float maximum;
      private uint maxQuantizedValue;
      /// <summary>
      /// accumulator holds the bits of a value still being read, and prev holds the last quantized
      /// value, which the next delta is added to.
      /// </summary>
      private uint accumulator;
      private uint prev;
    };

/// <summary>
/// The eight ranges and eight maxQuantizedValues correspond, in order, to the eight
/// DecodePackedData calls in ParseCompactAnimation.
/// </summary>
private static Result<CompactAnimationDef> VerifyCompactAnimationDef(string jsonString, byte[] dataBytes) {
      return ObjectParser.Load<CompactAnimationDef>(jsonString).Match(
          animDef => {
              if (animDef == null) {
                  return Result<CompactAnimationDef>.Err(new Error("No binary animation keyframe data", "COMPANIM-15"));
              }

              int expectedRanges = 8;
              if (animDef.maxQuantizedValues.Count != expectedRanges) {
                  return Result<CompactAnimationDef>.Err(new Error("Bad maxQuantizedValues count in compact skeletal animation", "COMPANIM-12"));
              }
              if (animDef.ranges.Count != expectedRanges) {
                  return Result<CompactAnimationDef>.Err(new Error("Bad ranges count in compact skeletal animation", "COMPANIM-13"));
              }
              // A single-value range is widened in place to two equal bounds, so indices 0 and 1
              // always exist. For example, [2.5] becomes [2.5, 2.5], which gives a constant
              // channel.
              foreach (List<float> entry in animDef.ranges) {
                switch (entry.Count) {
                  case 0:
                    return Result<CompactAnimationDef>.Err(new Error("No values in range", "COMPANIM-16"));
                  case 1:
                    entry.Add(entry[0]);
                    break;
                  case 2:
                    if (entry[1] < entry[0]) {
                      return Result<CompactAnimationDef>.Err(new Error("Bad ranges bounds in compact skeletal animation", "COMPANIM-14"));
                    }
                    break;
                  default:
                    return Result<CompactAnimationDef>.Err(new Error("Too many values in range", "COMPANIM-17"));
                }
              }
              // every keyframe needs at least one byte of data per channel
              long totalKeys = 0;
              // Summing into a long keeps large counts from overflowing. The check runs after each
              // track, so a bad count stops the loop early.
              foreach (CompactAnimationTrackDef trackDef in animDef.tracks) {
                if (trackDef.keyframeCount < 0) {
                  return Result<CompactAnimationDef>.Err(new Error("Bad keyframe count in compact skeletal animation", "COMPANIM-18"));
                }
                totalKeys += trackDef.keyframeCount;
                if (totalKeys > dataBytes.Length) {
                  return Result<CompactAnimationDef>.Err(new Error("Bad keyframe count in compact skeletal animation", "COMPANIM-18"));
                }
              }
              return Result<CompactAnimationDef>.Val(animDef);
          },
          err => Result<CompactAnimationDef>.Err(err));
    }
  }
}
