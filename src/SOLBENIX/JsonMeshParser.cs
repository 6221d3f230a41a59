/*
 * Turns parsed mesh definitions into Unity meshes, one MeshDesc per MeshDef in a group. ParseMesh
 * converts flat float and index lists into Unity arrays, mirrors X, flips V and reverses triangle
 * winding. It also builds up to four bone weights per vertex, passes each vertex through the
 * shared BoneScaler, and can gather morph target offsets.
 */
using System; 
using System.Collections.Generic;
using SOLBENIX;
using System.Linq;
using SOLBENIX.JSON;

namespace SOLBENIX {
public class JsonMeshParser {
  public JsonMeshParser() {
  }

  /// <summary>
  /// Unpacks a 0xAARRGGBB integer: red from bits 16–23, green from bits 8–15, blue from bits 0–7,
  /// alpha from the top byte. For example, 0x80FF0000 gives r 255, g 0, b 0, a 128.
  /// </summary>
  private static UnityEngine.Color32 BuildColor(uint baseColor) {
    return new UnityEngine.Color32(
        (byte) ((baseColor & 0xff0000) >> 16),
        (byte) ((baseColor & 0xff00) >> 8),
        (byte) (baseColor & 0xff),
        (byte) ((baseColor & 0xff000000) >> 24));
  }

  public static List<MeshDesc> ParseMeshGroup(MeshGroupDef meshGroup, BoneScaler scaler,
      bool parseMorphTargets) {
    return meshGroup.meshes.Select(def => ParseMesh(def, scaler, parseMorphTargets)).ToList();
  }

  private static MeshDesc ParseMesh(MeshDef meshDef, BoneScaler scaler, bool parseMorphTargets) {
    UnityEngine.Mesh mesh = new UnityEngine.Mesh();
    mesh.Clear();
    // Positions are a flat x,y,z list, and integer division drops a trailing partial triple. X is
    // negated here, and for normals and morph offsets too, so all of them stay in the same
    // mirrored space.
    UnityEngine.Vector3[] vertices = new UnityEngine.Vector3[meshDef.positions.Count() / 3];
    for (int i = 0; i < meshDef.positions.Count() / 3; ++i) {
      vertices[i] = new UnityEngine.Vector3(-meshDef.positions[i * 3],
          meshDef.positions[i * 3 + 1], meshDef.positions[i * 3 + 2]);
    }
    // Assigned early so Unity accepts the color, UV and normal arrays set below, which it checks
    // against the vertex count. The array is assigned again after bone scaling.
    mesh.vertices = vertices;

    if (meshDef.colors != null) {
      UnityEngine.Color32[] colors = new UnityEngine.Color32[meshDef.colors.Count()];
      for (int i = 0; i < meshDef.colors.Count(); ++i)
        colors[i] = JsonMeshParser.BuildColor(meshDef.colors[i]);
      mesh.colors32 = colors;
    }

    // UVs are flat u,v pairs, and V is flipped: a source v of 0.25 becomes 0.75.
    UnityEngine.Vector2[] uvs = new UnityEngine.Vector2[meshDef.tex0.Count() / 2];
    for (int i = 0; i < meshDef.tex0.Count() / 2; ++i) {
      uvs[i] = new UnityEngine.Vector2(meshDef.tex0[i * 2], 1f - meshDef.tex0[i * 2 + 1]);
    }
    mesh.uv = uvs;

    int[] indices = new int[meshDef.indices.Count()];
    // Swapping the first and third index of each triangle reverses its winding, which offsets the
    // face flip caused by negating X. Entries after the last full triple stay 0.
    for (int i = 0; i < meshDef.indices.Count() / 3; ++i) {
      indices[i * 3] = meshDef.indices[i * 3 + 2];
      indices[i * 3 + 1] = meshDef.indices[i * 3 + 1];
      indices[i * 3 + 2] = meshDef.indices[i * 3];
    }

    UnityEngine.Vector3[] normals = new UnityEngine.Vector3[meshDef.normals.Count() / 3];
    for (int i = 0; i < meshDef.normals.Count() / 3; ++i) {
      normals[i] = new UnityEngine.Vector3(-meshDef.normals[i * 3],
          meshDef.normals[i * 3 + 1], meshDef.normals[i * 3 + 2]);
    }
    mesh.normals = normals;

    UnityEngine.BoneWeight[] boneWeights = new UnityEngine.BoneWeight[meshDef.influences.Count()];

    // Influences are indexed like vertices, so their count must not exceed the vertex count. Each
    // list holds up to four weight,slot pairs, and each slot is mapped to a bone index through
    // influenceMap.
    for (int i = 0; i < meshDef.influences.Count(); ++i) {
      boneWeights[i] = new UnityEngine.BoneWeight();

      if (meshDef.influences[i].Count() > 0) {
        boneWeights[i].weight0 = meshDef.influences[i][0];
        boneWeights[i].boneIndex0 = meshDef.influenceMap[(int) meshDef.influences[i][1]];

        if (meshDef.influences[i].Count() > 2) {
          boneWeights[i].weight1 = meshDef.influences[i][2];
          boneWeights[i].boneIndex1 = meshDef.influenceMap[(int) meshDef.influences[i][3]];

          if (meshDef.influences[i].Count() > 4) {
            boneWeights[i].weight2 = meshDef.influences[i][4];
            boneWeights[i].boneIndex2 = meshDef.influenceMap[(int) meshDef.influences[i][5]];

            if (meshDef.influences[i].Count() > 6) {
              boneWeights[i].weight3 = meshDef.influences[i][6];
              boneWeights[i].boneIndex3 = meshDef.influenceMap[(int) meshDef.influences[i][7]];
            }
          }
        }
      }
      // weight0 is replaced by what remains after the other three weights, so the four always sum
      // to 1. With influences [0.6, 2, 0.3, 5], weight0 becomes 0.7. An empty list gives weight 1
      // on bone 0.
      boneWeights[i].weight0 = 1.0f - (boneWeights[i].weight1 + boneWeights[i].weight2 +
            boneWeights[i].weight3);

			// The relationship between the body and most objects is:
			// All weightings are on the vertex level.
			// blendShape Vertex = Body Local BindPose Matrix * Body Local Vertex
			// Mesh Vertex = World Matrix Transform * Body Matrix * Blend Shape Vertex
			// For most clothing objects the Body Local BindPose Matrix and World Matrix Transform are
			// identity.
			UnityEngine.Vector3 scaledVertex = UnityEngine.Vector3.zero;
			scaledVertex += scaler.ScaleVertex(vertices[i], boneWeights[i].boneIndex0,
					boneWeights[i].weight0);
			scaledVertex += scaler.ScaleVertex(vertices[i], boneWeights[i].boneIndex1,
					boneWeights[i].weight1);
			scaledVertex += scaler.ScaleVertex(vertices[i], boneWeights[i].boneIndex2,
					boneWeights[i].weight2);
			scaledVertex += scaler.ScaleVertex(vertices[i], boneWeights[i].boneIndex3,
					boneWeights[i].weight3);
			vertices[i] = scaledVertex;
    }

    mesh.vertices = vertices;
    mesh.boneWeights = boneWeights;
    mesh.SetIndices(indices, UnityEngine.MeshTopology.Triangles, 0);
    // Bounds are recomputed after the scaled vertices are assigned, so they match the final
    // positions.
    mesh.RecalculateBounds();

    Dictionary<string, MorphTargetData> morphTargetData = new Dictionary<string, MorphTargetData>();
    // When morph targets are not requested or absent, the MeshDesc gets an empty dictionary, not
    // null.
    if (parseMorphTargets && meshDef.morphTargets != null) {
      foreach (KeyValuePair<string, MorphTargetDef> item in
          meshDef.morphTargets) {
        MorphTargetData data = new MorphTargetData(item.Value.type);
        morphTargetData[item.Key] = data;

        List<MorphVertexDef> vertexOffsets = item.Value.vertexOffsets;
        for (int i = 0; i < vertexOffsets.Count; i++) {
          UnityEngine.Vector3 position = new UnityEngine.Vector3(-(vertexOffsets[i].position.x), vertexOffsets[i].position.y, vertexOffsets[i].position.z);
          UnityEngine.Vector3 normal = new UnityEngine.Vector3(-(vertexOffsets[i].normal.x), vertexOffsets[i].normal.y, vertexOffsets[i].normal.z);
          data.addVertexOffset(position,
                               normal,
                               vertexOffsets[i].vertexIndex
                              );
        }
      }
    }

    return new MeshDesc {
      mesh = mesh,
      materialSlot = meshDef.materialSlot,
      morphTargets = morphTargetData
    };
  }
}
}
