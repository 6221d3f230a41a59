using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLBENIX
{
  public class LodComponent: MonoBehaviour 
  {
    // The list of configured Level of Detail settings for this component. Cannot be null.
    public List<LodSetting> lodSettings;

    // Renderers for each level of LoD for this component and its children. Never null.
    private Dictionary<LodLevel, List<Renderer>> lodMeshRenderers;
    private LodLevel maxLevel;

    public LodComponent() {
    }

    // The level of detail that this component is currently rendering at.
    public LodLevel currentLevel { get; private set; }

    /// <summary>
    /// Every level must map to a non-null list. Levels that are absent are skipped when they are
    /// enabled or disabled.
    /// </summary>
    public void SetLodMeshRenderers(Dictionary<LodLevel, List<Renderer>> renderers) {
      foreach (var kvp in renderers) {
        if (kvp.Value == null) {
          throw new Exception("Expected non-null renderers");
        }
      }
      this.lodMeshRenderers = renderers;
      // The highest level present is used both as the starting level and as the source of the
      // bounds.
      this.maxLevel = GetMaxLevel(renderers.Keys);

      // Assume all renderers are initially active and gradually hide them as geometry makes the
      // view too high-detail for our liking.
      this.currentLevel = this.maxLevel;
      foreach (LodLevel level in this.lodMeshRenderers.Keys) {
        this.SetLevelEnabled(level, level == this.currentLevel);
      }
    }

    public void OnDrawGizmosSelected() {
      // Draw markers at the minimum corner of the combined bounds.
      Bounds bounds = GetCombinedBounds();
      Vector3 basePos = bounds.center - bounds.extents;
      float gizmoLength = 0.05f;
      // The white cube scales with the level's enum value divided by 3, so it matches the blue
      // cube at value 3.
      float lodLength = ((int)currentLevel / (float)LodLevel.Maximum) * gizmoLength;

      // On the corner, show a blue cube for scale
      Gizmos.color = Color.blue;
      Gizmos.DrawCube(basePos, new Vector3(gizmoLength, gizmoLength, gizmoLength));
      // Then a white cube sized in proportion to the current level
      Gizmos.color = Color.white;
      Gizmos.DrawCube(basePos, new Vector3(lodLength, lodLength, lodLength));
    }

    public void Update() {
      float coverage = GetCoveragePercent();
      LodLevel newLevel = GetLodLevel(coverage);
      if (newLevel != currentLevel) {
        // The new level is enabled before the old one is hidden, so the avatar is never left with
        // no renderer showing in between.
        this.SetLevelEnabled(newLevel, true);
        this.SetLevelEnabled(this.currentLevel, false);
        this.currentLevel = newLevel;
      }
    }

    /// <summary>
    /// This picks the setting with the smallest threshold that is at or above coverage. If coverage
    /// exceeds every threshold, Maximum is returned.
    /// </summary>
    private LodLevel GetLodLevel(float coverage) {
      float minNextCoverage = 100.0f;
      LodLevel nextLodLevel = LodLevel.Maximum;

      foreach (var lodSetting in lodSettings) {
        if (coverage <= lodSetting.maxCoveragePercent && lodSetting.maxCoveragePercent <= minNextCoverage) {
          minNextCoverage = lodSetting.maxCoveragePercent;
          nextLodLevel = lodSetting.lodLevel;
        }
      }

      return nextLodLevel;
    }

    private void SetLevelEnabled(LodLevel lodLevel, bool enabled) {
      if (!this.lodMeshRenderers.ContainsKey(lodLevel)) {
        return;
      }
      foreach (var renderer in this.lodMeshRenderers[lodLevel]) {
        renderer.enabled = enabled;
      }
    }

    // Computes the percent of screenspace that the avatar takes up.
    /// Does not account for partial occlusion.
    private float GetCoveragePercent() {
      if (Camera.main == null) {
        return 0.0f;
      }

      var camera = Camera.main;

      // Compute the radius and area of this object.
      var combinedBounds = GetCombinedBounds();
      // The bounds are treated as a disc whose radius is the half-diagonal. This overestimates the
      // area of elongated shapes.
      float radius = combinedBounds.extents.magnitude;
      float area = Mathf.PI * radius * radius;
      if (area == 0.0f) {
        return 0.0f;
      }

      // Compute the distance to this object.
      Vector3 viewpoint = camera.WorldToViewportPoint(combinedBounds.center);
      float z = viewpoint.z;

      // 100% coverage objects are too close to see.
      if (z <= camera.nearClipPlane) {
        return 100.0f;
      }

      // 0% coverage object are too far away to see.
      if (z > camera.farClipPlane) {
        return 0.0f;
      }

      // Compute the screen width and height of the camera at the object's depth.
      Vector3 center = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, z));
      Vector3 up = camera.ViewportToWorldPoint(new Vector3(0.5f, 1, z));
      Vector3 right = camera.ViewportToWorldPoint(new Vector3(1, 0.5f, z));
      // These are the distances from the viewport center to the top and right edges, each doubled
      // to give the full frustum size at depth z.
      float height = Vector3.Distance(center, up) * 2.0f;
      float width = Vector3.Distance(center, right) * 2.0f;
      float screenArea = width * height;
      if (screenArea == 0.0f) {
        return 100.0f;
      }

      // Calculate the percent of screenspace covered.
      return Math.Min(100.0f, area / screenArea * 100.0f);
    }

    // Walk each child and determine the bounds of their combined meshes. We don't do this that
    // often, but it could be cached for faster results if necessary.
    private Bounds GetCombinedBounds() {
      Bounds combinedBounds = new Bounds(this.gameObject.transform.position, Vector3.zero);

      // With no renderers, or only Hidden, the bounds have zero size and the coverage computes as
      // 0.
      if (this.lodMeshRenderers == null || this.maxLevel == LodLevel.Hidden) {
        return combinedBounds;
      }

      foreach (var renderer in this.lodMeshRenderers[maxLevel]) {
        combinedBounds.Encapsulate(renderer.bounds);
      }
      return combinedBounds;
    }

    private static LodLevel GetMaxLevel(ICollection<LodLevel> levels) {
      // An empty collection yields Hidden. This relies on Hidden comparing lowest among the enum
      // values.
      LodLevel maxLevel = LodLevel.Hidden;
      foreach (var level in levels) {
        if (level > maxLevel) {
          maxLevel = level;
        }
      }
      return maxLevel;
    }
  }
}
