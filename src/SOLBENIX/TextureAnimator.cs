using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// Moves the texture of one material layer as an AnimatorDef describes: "animation" steps
    /// through the cells of a sprite sheet, "squirrel" scrolls the texture; other types leave it
    /// still. Layer 0 is the main texture, layer 1 the overlay or, without one, the detail map.
    /// Cells and offsets are in source texture coordinates (v down), like the mesh UVs before
    /// their flip.
    /// </summary>
    public class TextureAnimator {
        private Material material;
        private AnimatorDef def;
        private string property;
        private float elapsed = 0.0f;

        public TextureAnimator(Material material, AnimatorDef def, int layer) {
            this.material = material;
            this.def = def;
            if (layer == 0) {
                property = "_MainTex";
            } else {
                property = material.HasProperty("_Overlay") ? "_Overlay" : "_DetailAlbedoMap";
            }
            Apply();
        }

        public void Update(float deltaTime) {
            elapsed += deltaTime;
            Apply();
        }

        private void Apply() {
            if (def.type == "animation") {
                float cellWidth = At(def.cellSize, 0, 1), cellHeight = At(def.cellSize, 1, 1);
                // stepsPerSecond wins; secondsPerCell is the other way to give the rate.
                float rate = def.stepsPerSecond > 0 ? def.stepsPerSecond : def.secondsPerCell > 0 ? 1 / def.secondsPerCell : 0;
                int cell = def.firstCellIndex + (int)(elapsed * rate);
                if (def.cellCount > 0) {
                    cell %= def.cellCount;
                }
                // The first row starts at firstCellOffset and holds firstRowColumnCount cells;
                // later rows start at the left edge.
                float x, y;
                if (cell < def.firstRowColumnCount || def.otherRowColumnCount <= 0) {
                    x = At(def.firstCellOffset, 0, 0) + cell * cellWidth;
                    y = At(def.firstCellOffset, 1, 0);
                } else {
                    int rest = cell - def.firstRowColumnCount;
                    x = (rest % def.otherRowColumnCount) * cellWidth;
                    y = At(def.firstCellOffset, 1, 0) + (1 + rest / def.otherRowColumnCount) * cellHeight;
                }
                material.SetTextureScale(property, new Vector2(cellWidth, cellHeight));
                material.SetTextureOffset(property, new Vector2(x, 1 - y - cellHeight));
            } else if (def.type == "squirrel") {
                float x = At(def.initialOffset, 0, 0) + At(def.scrollRate, 0, 0) * elapsed;
                float y = At(def.initialOffset, 1, 0) + At(def.scrollRate, 1, 0) * elapsed;
                material.SetTextureOffset(property, new Vector2(x - Mathf.FloorToInt(x), Mathf.FloorToInt(y) - y));
            }
        }

        private static float At(System.Collections.Generic.List<float> values, int index, float fallback) {
            return values != null && values.Count > index ? values[index] : fallback;
        }
    }
}
