/*
 * Fetches a mesh group over HTTP and turns it into mesh descriptions. Load builds an accept header
 * that favours the binary MARM format unless preferJsonMesh is set. It returns an empty list at
 * once for LodLevel.None, and otherwise adds a mesh-quality-hint query parameter and sends the
 * request. The response's single content-type selects either the JSON loader or MarmLoader, both
 * fed the same HTTP promise, and parsing then waits on the skeleton promise. Any failure along the
 * way rejects the returned promise.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using UnityEngine;

namespace SOLBENIX
{
    public class MeshLoader
    {
        private const string FormatBinary = "model/x-solbenix-mesh+marm";
        private const string FormatCompact = "model/x-solbenix-mesh-compact";
        private const string FormatJson = "application/json";
        private const string AssetVersion = "10";

        /// <summary>
        /// The query value sent for each detail level.
        /// </summary>
        private static Dictionary<LodLevel, string> LodLookup = new Dictionary<LodLevel, string>{
            {LodLevel.Low, "10"},
            {LodLevel.Medium, "50"},
            {LodLevel.Maximum, "100"}
        };

        /// <summary>
        /// When true, binary gets q=0 in the accept header, which marks it as not acceptable, and
        /// JSON gets q=1.
        /// </summary>
        public bool preferJsonMesh = false;

        public Promise<List<MeshDesc>> Load(
            Uri url,
            Promise<BoneScaler> skeletonPromise,
            LodLevel lodLevel, 
            bool parseMorphTargets
        ) {
            Dictionary<string, string> headers = new Dictionary<string, string>();

            /// We are accepting a binary version first as default, JSON can be used for debugging purposes if needed (see KPR-788)

            if (preferJsonMesh) {

                headers["accept"] = FormatBinary + ";q=0;version=" + AssetVersion + "," +
                                    FormatJson + ";q=1;version=" + AssetVersion;
            } else {
                // Default header:
                // model/x-solbenix-mesh+marm;q=1;version=10,application/json;q=0.5;version=10, so
                // binary is preferred and JSON is still allowed.
                headers["accept"] = FormatBinary + ";q=1;version=" + AssetVersion + "," +
                                    FormatJson + ";q=0.5;version=" + AssetVersion;
            }

            Promise<List<MeshDesc>> result = new Promise<List<MeshDesc>>();

            // No request is made for LodLevel.None; the promise is already accepted with an empty
            // list when it is returned.
            if (lodLevel == LodLevel.None) {
                result.Accept(new List<MeshDesc>());
                return result; // none
            }
            
            // Throws synchronously from Load for any level other than None that has no entry in
            // LodLookup.
            Uri urlWithQuality = AddQualityQueryParameter(url, lodLevel);

            
            Promise<IHttpResponse> httpPromise = ServiceProvider.Get().http.Get(urlWithQuality, headers);
            httpPromise.Match(
                response => {
                    if (response.error != null) {
                        result.Reject(new Error($"Request for mesh {url} failed with status code {response.status}: {response.error}", "MESHOAD-0"));
                        return;
                    }
                    if (response.headers.ContainsKey("content-type") == false) {
                        result.Reject(new Error("Response missing content-type", "MESHLOAD-1"));
                        return;
                    }
                    List<string> contentTypes = response.headers["content-type"];
                    // Zero or several content-type values are rejected rather than guessing a
                    // format.
                    if (contentTypes.Count != 1) {
                        result.Reject(new Error("Unexpected mesh content-type header count", "MESHLOAD-2"));
                        return;
                    }
                    // Exact string comparison: a value carrying parameters, such as a charset,
                    // matches neither format and ends in MESHLOAD-5.
                    if (contentTypes[0] == FormatJson) {
                        ServiceProvider.Get().jsonLoader.Load<MeshGroupDef>(httpPromise, urlWithQuality).Match(
                            meshGroupDef => {
                                // Parsing needs the skeleton, so the mesh result waits for both
                                // promises; a skeleton error is replaced by a fixed message and
                                // its original cause is dropped.
                                skeletonPromise.Match(
                                    skeleton => result.Accept(JsonMeshParser.ParseMeshGroup(meshGroupDef, skeleton, parseMorphTargets)),
                                    err => result.Reject(new Error("Mesh can not be parsed because skeleton failed to load", "MESHLOAD-3"))
                                );
                            },
                            err => result.Reject(err)
                        );
                    } else if (contentTypes[0] == FormatBinary) {
                        MarmLoader.Load(httpPromise, urlWithQuality).Match(
                            marm => {
                                skeletonPromise.Match(
                                    skeleton => BinaryMeshParser.ParseMeshGroup(marm, skeleton, parseMorphTargets).Match(
                                        meshGroup => result.Accept(meshGroup),
                                        err => result.Reject(err)
                                    ),
                                    err => result.Reject(new Error("Mesh can not be parsed because skeleton failed to load", "MESHLOAD-4"))
                                );
                            },
                            err => result.Reject(err)
                        );
                    } else {
                        result.Reject(new Error("Unexpected mesh content type " + contentTypes[0], "MESHLOAD-5"));
                    }
                },
                err => {
                    result.Reject(err);
                }
            );
            return result;
        }

        /// <summary>
        /// With LodLevel.Medium, the URL gains mesh-quality-hint=50.
        /// </summary>
        private static Uri AddQualityQueryParameter(Uri url, LodLevel lodLevel) {
            string value;
            if (!LodLookup.TryGetValue(lodLevel, out value)) {
                throw new Exception("Unsupported level-of-detail setting");
            }
            return HttpUtil.AddQueryParameter(url, "mesh-quality-hint", value);
        }
        
    }
}
