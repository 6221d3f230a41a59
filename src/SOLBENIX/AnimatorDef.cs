using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
  /// <summary>
  /// Holds base defintion properties
  /// </summary>
  public class AnimationTrack {
    /// <summary>
    /// The track name is used as the lookup key; the parsers set it from the file's track names.
    /// </summary>
    public string name;       // name of skeleton the anim is for
    public float duration;    // duration in seconds of the animation track
  }

  public class AnimatorDef {

    /// <summary>
    /// The following key values are supported.
    /// Note:  to make the root looping track NOT rotate in place,
    /// set FirstRowColumnCount to the number of rows that the
    /// root cover plus one, and add a null track for the first
    /// animation number.  See "null_action".
    ///
    /// * type (any: animation, transition, squirrel)
    /// * cellSize (any: [width, height])
    /// * stepsPerSecond (any: in real time seconds, steps -per second)
    /// * cellCount (any: number of total cells including in the first row)
    /// * firstCellIndex (animation only: index of first cell)
    /// * firstRowColumnCount (any: number of columns in first row)
    /// * otherRowColumnCount (any: number of columns in all other rows)
    /// * firstCellOffset (any: [position offset from (0,0) to first cell])
    /// </summary>
    public string type;
    /// <summary>
    /// A two-element list, [width, height].
    /// </summary>
    public List<float> cellSize = new List<float>();
    public float stepsPerSecond;
    public int cellCount;
    public int firstCellIndex;
    public int firstRowColumnCount;
    public int otherRowColumnCount;
    public List<float> firstCellOffset = new List<float>();

    // animation-only values
    public float secondsPerCell;

    // squirrel-only values
    public List<float> initialOffset = new List<float>();
    public List<float> scrollRate = new List<float>();

    /// <summary>
    /// A parameterless constructor so the JSON object loader can create instances.
    /// </summary>
    public AnimatorDef() { }
  }

  /// <summary>
  /// Holds the results of parsing the FSS file for use in the scene.
  /// Holds all atdefs in the atdef table.
  /// </summary>
  public class AssetInfo {
    public GameObject avatarObject;
    public List<GameObject> attachmentObjects;
    public List<SkeletonData> skeletons;

    public AssetInfo() {
      this.attachmentObjects = new List<GameObject>();
      this.skeletons = new List<SkeletonData>();
    }

    /// <summary>
    /// A paused animator is resumed where it left off. Otherwise the default idle actions are
    /// started. Attachments without a SolbenixAnimator are skipped.
    /// </summary>
    public void PlayAttachmentIdleActions() {
      foreach (GameObject gobj in this.attachmentObjects) {
        var anim = gobj.GetComponent<SolbenixAnimator>();
        if (anim != null) {
          if (anim.IsPaused()) {
            anim.SetPaused(false);
          } else {
            anim.SetDefaultIdleActions(true);
          }
        }
      }
    }

    public void PauseAttachmentIdleActions() {
      foreach (GameObject gobj in this.attachmentObjects) {
        var anim = gobj.GetComponent<SolbenixAnimator>();
        if (anim != null) {
          // Only animators that are running are paused, so ones already paused are left alone.
          if (!anim.IsPaused()) {
            anim.SetPaused(true);
          }
        }
      }
    }

    public void ResetAttachmentIdleActions() {
      foreach (GameObject gobj in this.attachmentObjects) {
        var anim = gobj.GetComponent<SolbenixAnimator>();
        if (anim != null) {
          // Applies to every attachment with an animator, whether it is paused or not.
          anim.Reset();
        }
      }
    }
  }
}
