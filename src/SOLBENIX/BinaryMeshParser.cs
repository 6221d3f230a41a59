using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLBENIX {
    /// <summary>
    /// Reads the binary mesh form (model/x-solbenix-mesh+marm). The root list has type "MGRP" and
    /// holds one "MESH" list per mesh, in order; other chunks are ignored. Each MESH list holds one
    /// "JSON" chunk (a BinaryMeshDef) and one "DATA" chunk that the JSON's offsets point into,
    /// little-endian.
    ///
    /// Attributes, each element_count elements of type "float", "uint8", "uint16" or "uint32" at
    /// DATA offset + vertex * stride: "positions" (3, required), "normals" (3), "tex0" (2),
    /// "colors" (1, 0xAARRGGBB) and "influences" (weight, local bone pairs, as in the JSON form).
    /// conversion "normalize" maps an integer type onto 0..1; no conversion keeps the value.
    /// Indices: count values of type "uint16" or "uint32". Morph targets: count records of a
    /// uint32 vertex index, position offset (3 floats) and normal offset (3 floats); the
    /// target's type is the morph type, as in the JSON form.
    ///
    /// The data is read into the JSON form's MeshDef and built by JsonMeshParser, so both forms
    /// give the same mesh.
    /// </summary>
    public static class BinaryMeshParser {
        private const int MorphRecordSize = 28;

        public static Result<List<MeshDesc>> ParseMeshGroup(MarmLoader.IChunk marm, BoneScaler scaler, bool parseMorphTargets) {
            if (!BitConverter.IsLittleEndian) {
                throw new Exception("Mesh loader does not support big-endian platforms yet");
            }
            if (!marm.MatchesType("MGRP")) {
                return Result<List<MeshDesc>>.Err(new Error("Unexpected mesh group signature", "BINMESH-0"));
            }
            var group = new MeshGroupDef();
            foreach (MarmLoader.IChunk child in marm.children) {
                if (!child.MatchesType("MESH")) {
                    continue;
                }
                Error error = ReadMesh(child).Match<Error>(meshDef => { group.meshes.Add(meshDef); return null; }, err => err);
                if (error != null) {
                    return Result<List<MeshDesc>>.Err(error);
                }
            }
            return Result<List<MeshDesc>>.Val(JsonMeshParser.ParseMeshGroup(group, scaler, parseMorphTargets));
        }

        private static Result<MeshDef> ReadMesh(MarmLoader.IChunk meshChunk) {
            if (meshChunk.children == null) {
                return Result<MeshDef>.Err(new Error("Mesh chunk is not a list", "BINMESH-1"));
            }
            MarmLoader.IChunk jsonChunk = null, dataChunk = null;
            foreach (MarmLoader.IChunk chunk in meshChunk.children) {
                if (chunk.MatchesType("JSON") && chunk.bytes != null) {
                    if (jsonChunk != null) {
                        return Result<MeshDef>.Err(new Error("Multiple JSON chunks in binary mesh", "BINMESH-2"));
                    }
                    jsonChunk = chunk;
                } else if (chunk.MatchesType("DATA") && chunk.bytes != null) {
                    if (dataChunk != null) {
                        return Result<MeshDef>.Err(new Error("Multiple DATA chunks in binary mesh", "BINMESH-3"));
                    }
                    dataChunk = chunk;
                }
            }
            if (jsonChunk == null || dataChunk == null) {
                return Result<MeshDef>.Err(new Error("Binary mesh needs one JSON and one DATA chunk", "BINMESH-4"));
            }
            string json = Encoding.UTF8.GetString(jsonChunk.bytes, jsonChunk.offset, jsonChunk.count);
            return SOLBENIX.JSON.ObjectParser.Load<BinaryMeshDef>(json).Match(
                def => ToMeshDef(def, dataChunk.GetChunkBytes()),
                err => Result<MeshDef>.Err(err));
        }

        private static Result<MeshDef> ToMeshDef(BinaryMeshDef def, byte[] data) {
            var attributes = def.attributes ?? new Dictionary<string, BinaryMeshAttributeDef>();
            int vertexCount = def.vertexCount;
            if (vertexCount < 0 || !attributes.ContainsKey("positions")) {
                return Result<MeshDef>.Err(new Error("Binary mesh has no positions", "BINMESH-5"));
            }
            var meshDef = new MeshDef {
                materialSlot = def.materialSlot,
                isStatic = def.isStatic,
                maximumInfluenceCount = def.maximumInfluenceCount,
                influenceMap = new List<int>(def.influenceMap ?? new int[0])
            };
            Error error = null;
            // An attribute's values, vertex after vertex; null when it is absent or fails (error).
            // An element count of 0 asks for weight, bone pairs.
            double[] Attribute(string name, int elementCount) {
                if (error != null || !attributes.ContainsKey(name)) {
                    return null;
                }
                BinaryMeshAttributeDef attribute = attributes[name];
                if (elementCount > 0 ? attribute.element_count != elementCount : attribute.element_count % 2 != 0) {
                    error = new Error("Unexpected element count of " + name, "BINMESH-6");
                    return null;
                }
                // Every element takes at least a byte.
                if ((long)vertexCount * attribute.element_count > data.Length) {
                    error = new Error("Binary mesh data out of range", "BINMESH-11");
                    return null;
                }
                var values = new double[vertexCount * attribute.element_count];
                for (int v = 0; v < vertexCount && error == null; v++) {
                    error = Read(data, attribute.type, attribute.conversion, (long)attribute.offset + (long)v * attribute.stride,
                        attribute.element_count, values, v * attribute.element_count);
                }
                return error == null ? values : null;
            }
            double[] positions = Attribute("positions", 3), normals = Attribute("normals", 3), tex0 = Attribute("tex0", 2);
            double[] colors = Attribute("colors", 1), influences = Attribute("influences", 0);
            if (error != null) {
                return Result<MeshDef>.Err(error);
            }
            meshDef.positions.AddRange(positions.Select(value => (float)value));
            meshDef.normals.AddRange((normals ?? new double[0]).Select(value => (float)value));
            meshDef.tex0.AddRange((tex0 ?? new double[0]).Select(value => (float)value));
            if (colors != null) {
                meshDef.colors.AddRange(colors.Select(value => (uint)value));
            }
            if (influences != null) {
                int perVertex = attributes["influences"].element_count;
                for (int v = 0; v < vertexCount; v++) {
                    var influence = new List<float>();
                    for (int k = v * perVertex; k < (v + 1) * perVertex; k += 2) {
                        int localBone = (int)influences[k + 1];
                        if (localBone < 0 || localBone >= meshDef.influenceMap.Count) {
                            return Result<MeshDef>.Err(new Error("Influence bone out of range", "BINMESH-7"));
                        }
                        influence.Add((float)influences[k]);
                        influence.Add(localBone);
                    }
                    meshDef.influences.Add(influence);
                }
            }
            if (def.indices != null) {
                // Read refuses a count the data cannot hold, so the array need not be larger than the data.
                var indices = new double[Math.Max(0, Math.Min(def.indices.count, data.Length))];
                error = Read(data, def.indices.type, null, def.indices.offset, def.indices.count, indices, 0);
                if (error != null) {
                    return Result<MeshDef>.Err(error);
                }
                foreach (double index in indices) {
                    meshDef.indices.Add((int)index);
                }
            }
            if (def.morphTargets != null) {
                meshDef.morphTargets = new Dictionary<string, MorphTargetDef>();
                foreach (var kvp in def.morphTargets) {
                    var target = new MorphTargetDef { type = kvp.Value.type };
                    var record = new double[7];
                    for (int r = 0; r < kvp.Value.count; r++) {
                        long at = (long)kvp.Value.offset + (long)r * MorphRecordSize;
                        error = Read(data, "uint32", null, at, 1, record, 0) ?? Read(data, "float", null, at + 4, 6, record, 1);
                        if (error != null) {
                            return Result<MeshDef>.Err(error);
                        }
                        if (record[0] >= vertexCount) {
                            return Result<MeshDef>.Err(new Error("Morph target vertex out of range", "BINMESH-8"));
                        }
                        target.vertexOffsets.Add(new MorphVertexDef {
                            vertexIndex = (int)record[0],
                            position = new UnityEngine.Vector3((float)record[1], (float)record[2], (float)record[3]),
                            normal = new UnityEngine.Vector3((float)record[4], (float)record[5], (float)record[6])
                        });
                    }
                    meshDef.morphTargets[kvp.Key] = target;
                }
            }
            return Result<MeshDef>.Val(meshDef);
        }

        /// <summary>
        /// Reads count values of the given type from data at offset into output at outputIndex;
        /// fails instead of reading outside data.
        /// </summary>
        private static Error Read(byte[] data, string type, string conversion, long offset, int count, double[] output, int outputIndex) {
            int size = type == "uint8" ? 1 : type == "uint16" ? 2 : type == "float" || type == "uint32" ? 4 : 0;
            if (size == 0) {
                return new Error("Unexpected binary mesh type " + type, "BINMESH-9");
            }
            if (conversion != null && (conversion != "normalize" || type == "float")) {
                return new Error("Unexpected binary mesh conversion " + conversion, "BINMESH-10");
            }
            if (offset < 0 || count < 0 || offset + (long)count * size > data.Length) {
                return new Error("Binary mesh data out of range", "BINMESH-11");
            }
            double max = size == 1 ? byte.MaxValue : size == 2 ? ushort.MaxValue : uint.MaxValue;
            for (int i = 0; i < count; i++) {
                int at = (int)offset + i * size;
                double value = type == "float" ? BitConverter.ToSingle(data, at)
                    : size == 1 ? data[at] : size == 2 ? BitConverter.ToUInt16(data, at) : (double)BitConverter.ToUInt32(data, at);
                output[outputIndex + i] = conversion == "normalize" ? value / max : value;
            }
            return null;
        }
    }
}
