/*
 * Loads an avatar-style asset from a product definition and assembles it into Unity GameObjects.
 * The static Load overloads resolve a URL and hand it to the registered instance. Its
 * NonStaticLoad fetches the bootstrap info, the product JSON and every object that product lists,
 * then calls BuildGameObject once per object to parse its skeleton, create materials, register
 * animations and build skinned mesh renderers per LOD level. One AssetInfo is shared across those
 * calls and collects the skeletons, the root avatar object and the attachment objects; the root
 * must be built first because attachments read its skeleton at index 0. Results and failures are
 * reported through a Promise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLBENIX {
internal class AssetLoader {

    public AssetLoader() {
    }

    /// <summary>
    /// Resolves to the filled AssetInfo once every object is built, or rejects with code AL-1
    /// (several objects but no root), AL-2 (product or object load failed) or AL-3 (bootstrap
    /// failed); the returned promise stays pending until one of these happens.
    /// </summary>
    public Promise<AssetInfo>
    NonStaticLoad(Uri url, GameObject root, LoadOptions? options = null) {
        var promise = new Promise<AssetInfo>();
        var asset = new AssetInfo();
        // Missing options become an all-null LoadOptions so the option getters below can be called
        // unconditionally; each null option then falls back to the global Settings.load value.
        options ??= new LoadOptions(null, null, null, null, null);
        var lodSettings = options.lodSettings ?? Settings.load.lodSettings;
        // Example: settings covering 50% with Lod1 and 20% with Lod2 give [Maximum, Lod1, Lod2],
        // since no setting reaches 100%.
        var lodLevelsToLoad = GetLodLevelsToLoad(lodSettings);
        MaterialType? matType = options.materialType ?? Settings.load.materialType;
        ServiceProvider.Get().bootstrap.Get().Match(
            bootstrapModel => {
                var actionFilter = options.getActionFilter();
                // The asset URL is resolved relative to the bootstrap's asset server and gets the
                // action filter as a "filter" query parameter.
                var fullUrl = HttpUtil.AddQueryParameter(
                    new Uri(bootstrapModel.info.assetServer, url),
                    "filter", actionFilter);
                var parseAnimationData = options.GetLoadSolbenixAnimations();
                // All objects listed by the product are loaded together, and building starts only
                // after every one of them has resolved.
                ServiceProvider.Get().jsonLoader.Load<ProductDef>(fullUrl)
                    .Then(def => Promise<ObjectDesc>.All(def.objects.Select(
                        (objDef) => ServiceProvider.Get().objectLoader.Load(
                            bootstrapModel.info.assetServer, objDef,
                            lodLevelsToLoad, parseAnimationData)).ToList()))
                    .Match(
                        descList => {
                            GameObject rootObject = null;
                            // A lone object is always treated as the root and built into the
                            // caller's GameObject, whatever its parentBone says.
                            if (descList.Count == 1) {
                                rootObject = BuildGameObject(
                                    descList[0], true, matType.Value, options,
                                    lodLevelsToLoad, asset, target: root);
                            } else {
                                ObjectDesc rootDesc = null;
                                // With several objects, the first one lacking a parentBone becomes
                                // the root; any later ones without a parentBone are not built at
                                // all.
                                foreach (var desc in descList) {
                                    if (desc.def.parentBone is null) {
                                        rootObject = BuildGameObject(
                                            desc, true, matType.Value, options,
                                            lodLevelsToLoad, asset, root);
                                        rootDesc = desc;
                                        break;
                                    }
                                }
                                if (rootObject is null) {
                                    promise.Reject(new Error(
                                        $"Asset URL {fullUrl} failed: No root object",
                                        "AL-1"));
                                    return;
                                }
                                // Index 0 holds the root's skeleton because the root was the first
                                // object passed to BuildGameObject for this asset.
                                var rootSkeleton = asset.skeletons[0];
                                foreach (var desc in descList) {
                                    var attachmentDef = desc.def;
                                    // Attachments whose bone is absent from the root skeleton are
                                    // skipped without an error, so the asset still resolves
                                    // without them.
                                    if (attachmentDef.parentBone is null ||
                                        !rootSkeleton.HasBone(
                                            attachmentDef.parentBone)) {
                                        continue;
                                    }
                                    // No target is passed, so BuildGameObject creates a new
                                    // inactive GameObject; it is activated only after being placed
                                    // on the bone.
                                    var gameObj = BuildGameObject(
                                        desc, false, matType.Value, options,
                                        lodLevelsToLoad, asset);
                                    gameObj.transform.parent = rootSkeleton.GetBone(
                                        attachmentDef.parentBone);
                                    gameObj.transform.localPosition = Vector3.zero;
                                    gameObj.transform.localRotation = Quaternion.identity;
                                    // The scale is taken from the root object's scaler at that
                                    // bone's index, not from the attachment's own scaler.
                                    gameObj.transform.localScale = rootDesc.scaler.GetScale(
                                        rootSkeleton.GetBoneIndex(attachmentDef.parentBone));
                                    gameObj.SetActive(true);
                                }
                            }
                            promise.Accept(asset);
                        },
                        (err) => {
                            // This message reports the relative url, not the filtered full URL.
                            promise.Reject(new Error(
                                $"Asset URL {url} failed: {err}", "AL-2"));
                        });
            },
            (err) => {
                promise.Reject(new Error(
                    $"Bootstrap failed to load: {err}", "AL-3"));
            });
        return promise;
    }


    /// <summary>
    /// Forwards to the instance registered in the ServiceProvider.
    /// </summary>
    public static Promise<AssetInfo>
    Load(Uri url, GameObject target,
        LoadOptions options = null) {
        return ServiceProvider.Get().assetLoader.NonStaticLoad(url, target, options);
    }


    public static Promise<AssetInfo>
    Load(UserModel userModel, GameObject target,
        LoadOptions options = null) {
        // Waits for the user's asset URL, then loads it like a direct URL.
        return userModel.GetAssetUrl().Then((url) => Load(url, target, options));
    }


    public static Promise<AssetInfo>
    Load(OutfitModel outfitModel, GameObject target,
        LoadOptions options = null) {
        // Looks up the Look for the outfit, then loads its asset URL.
        return Look.Get(outfitModel).Then((look) => Load(look.assetUrl, target, options));
    }


    /// <summary>
    /// Builds one object into target, or into a fresh inactive GameObject, and records it in asset.
    /// The skeleton is parsed first so animations and renderers can bind to its bones, and
    /// materials are built before the renderers that look them up.
    /// </summary>
    private GameObject
    BuildGameObject(
        ObjectDesc desc,
        bool isRoot,
        MaterialType matType,
        LoadOptions options,
        List<LodLevel> lodLevels,
        AssetInfo asset,
        GameObject? target = null) {
        if (target == null) {
            // Attachment names use the count before this one is added, so the first attachment is
            // "attachment_0" and the second "attachment_1".
            target = new GameObject(isRoot ? "asset" : $"attachment_{asset.attachmentObjects.Count}");
            target.SetActive(false);
        }

        var skeleton = SkeletonParser.Parse(
            desc.skeleton, target: target, scaler: desc.scaler);
        // Skeletons are appended in build order, which NonStaticLoad relies on to find the root at
        // index 0.
        asset.skeletons.Add(skeleton);
        var textureAnimator = target.AddComponent<TextureAnimatorComponent>();

        if (isRoot) {
            // An Animator already on a caller-supplied target is reused rather than duplicated;
            // only its avatar is replaced.
            var animator = target.GetComponent<Animator>();
            if (animator == null) {
                animator = target.AddComponent<Animator>();
            }
            animator.avatar = skeleton.avatar;
            asset.avatarObject = target;
        } else {
            asset.attachmentObjects.Add(target);
        }

        // Materials are keyed by the definition's material names, and meshes later select them
        // through each mesh group's slot mapping. A material type other than the three handled
        // leaves this dictionary empty, and an unrecognized blend mode stores null.
        var materials = new Dictionary<string, Material>();
        if (desc.def.materials != null) {
            foreach (var kvp in desc.def.materials) {
                if (matType == MaterialType.PhysicallyLit) {
                    materials[kvp.Key] = PhysicallyLitMaterialFromDef(desc, textureAnimator, kvp.Value);
                } else if (matType == MaterialType.Lit) {
                    materials[kvp.Key] = LitMaterialFromDef(desc, textureAnimator, kvp.Value);
                } else if (matType == MaterialType.Unlit) {
                    materials[kvp.Key] = UnlitMaterialFromDef(desc, textureAnimator, kvp.Value);
                }
            }
        }
        // The options decide whether attachment idles and blinks start automatically.
        var solbenixAnimator = target.AddComponent<SolbenixAnimator>().Initialize(
            options.GetAutoStartAttachmentIdles(), options.GetAutoStartBlinks());
        // Actions and tags are nested inside this check, so they are registered only for objects
        // that define at least one effect.
        if (desc.def.effects.Count > 0) {
            foreach (var effect in desc.def.effects) {
                // Each effect is built with the animation under the same key; a failed build is
                // logged and skipped rather than failing the load.
                AnimationBuilder.BuildEffectDefinitionObject(
                        effect.Key, effect.Value, desc.animations[effect.Key], skeleton)
                    .Match(
                        def => solbenixAnimator.AddEffectDefObj(def),
                        err => Debug.LogError(err));
            }
            if (desc.def.actions != null) {
                foreach (var action in desc.def.actions) {
                    // Actions of type "ensemble" are not turned into action definitions here.
                    if (action.Value.type == "ensemble") {
                        continue;
                    }
                    AnimationBuilder.BuildActionDefinitionObject(action.Key, action.Value)
                        .Match(
                            def => solbenixAnimator.AddActionDefObj(def),
                            err => Debug.LogError(err));
                }
            }
            if (desc.def.tags != null) {
                solbenixAnimator.AddTags(desc.def.tags);
            }
        }
        var lodSettings = options.lodSettings ?? Settings.load.lodSettings;
        LodComponent? lodComponent = null;
        // A LodComponent is added only when there is more than one level to switch between.
        if (lodLevels.Count > 1) {
            lodComponent = target.AddComponent<LodComponent>();
            lodComponent.lodSettings = lodSettings;
        }
        var meshRenderers = new Dictionary<LodLevel, List<Renderer>>();
        foreach (var lodLevel in lodLevels) {
            // No meshes are built for Lod0, so it gets no container and no entry in meshRenderers.
            if (lodLevel == LodLevel.Lod0) {
                continue;
            }
            // Each LOD level gets its own child container with an identity local transform, so its
            // meshes sit exactly at the target's origin.
            var lodMeshesObject = new GameObject($"{lodLevel} LOD meshes");
            lodMeshesObject.transform.parent = target.transform;
            lodMeshesObject.transform.localPosition = Vector3.zero;
            lodMeshesObject.transform.localRotation = Quaternion.identity;
            lodMeshesObject.transform.localScale = Vector3.one;
            meshRenderers[lodLevel] = new List<Renderer>();
            // Render order restarts at 0 for each LOD level and counts across all mesh groups;
            // with groups of 2 and 3 meshes, they are named Mesh 0 to Mesh 4 with sortingOrder 0
            // to 4.
            int renderOrder = 0;
            foreach (var meshGroup in desc.def.meshGroups) {
                var meshes = desc.meshes[lodLevel][meshGroup.url];
                foreach (var meshDef in meshes) {
                    var mesh = meshDef.mesh;
                    var materialSlot = meshDef.materialSlot;
                    // Every mesh gets the inverse bind poses from this object's scaler, the same
                    // scaler the skeleton was parsed with.
                    mesh.bindposes = desc.scaler.GetInvBindPose();
                    var meshObj = new GameObject($"Mesh {renderOrder}");
                    if (meshDef.morphTargets.Count > 0){
                        var morphController = meshObj.AddComponent<MorphController>();
                        morphController.Initialize(mesh, meshDef.morphTargets);
                    }
                    meshObj.transform.parent = lodMeshesObject.transform;
                    meshObj.transform.localPosition = Vector3.zero;
                    meshObj.transform.localRotation = Quaternion.identity;
                    meshObj.transform.localScale = Vector3.one;
                    var renderer = meshObj.AddComponent<SkinnedMeshRenderer>();
                    renderer.sortingOrder = renderOrder;
                    renderer.sharedMesh = mesh;
                    renderer.bones = skeleton.bones;
                    // The mesh's material slot is mapped through its group to a material name,
                    // which keys the dictionary built above.
                    renderer.material = materials[meshGroup.materials[materialSlot]];
                    // Unity then recomputes the skinned bounds every frame, even while the
                    // renderer is not visible.
                    renderer.updateWhenOffscreen = true;
                    meshRenderers[lodLevel].Add(renderer);
                    renderOrder += 1;
                }
            }
        }
        // Renderers are handed over per level only after all levels are built.
        if (lodComponent != null) {
            lodComponent.SetLodMeshRenderers(meshRenderers);
        }
        return target;
    }

    /// <summary>
    /// Shader.Find returns null when the shader is not in the build; the error is logged but null
    /// is still returned to the caller.
    /// </summary>
    private static Shader GetShader(string name) {
        var shader = Shader.Find(name);
        if (shader == null) {
            Debug.LogError($"Shader {name} is missing. Did you forget to include it in the Always Included Shaders list?");
        }
        return shader;
    }
    /// <summary>
    /// Picks an unlit shader from blending, blend mode and two-sidedness, then maps stage 0 to the
    /// main texture and stage 1 to the overlay; further stages are ignored. Returns null for an
    /// unrecognized blend mode when blending is on.
    /// </summary>
    private static Material? UnlitMaterialFromDef(ObjectDesc desc, TextureAnimatorComponent textureAnimator, MaterialDef matDef) {
        Material material;
        if (matDef.enableBlending) {
            if (matDef.blendMode == "composite") {
                material = new Material(GetShader(matDef.twoSided
                    ?  "SOLBENIX/Unlit/Transparent TwoSided"
                    :  "SOLBENIX/Unlit/Transparent"));
            } else if (matDef.blendMode == "additivepremultiplied") {
                material = new Material(GetShader(matDef.twoSided
                    ?  "SOLBENIX/Unlit/Premultiplied Transparent TwoSided"
                    :  "SOLBENIX/Unlit/Premultiplied Transparent"));
            } else {
                Debug.LogError($"Unrecognized blend mode {matDef.blendMode}");
                return null;
            }
        } else {
            material = new Material(GetShader(matDef.twoSided
                ?  "SOLBENIX/Unlit/TwoSided"
                :  "SOLBENIX/Unlit/Texture"));
        }

        // Any alpha test value above 0 turns on cutout with that value as the threshold.
        if (matDef.alphaTestValue > 0) {
            material.EnableKeyword("_CUTOUT");
            material.SetFloat("_Cutoff", matDef.alphaTestValue);
        } else {
            material.DisableKeyword("_CUTOUT");
        }

        // With no stages, no texture is set and the _OVERLAY keyword is left as it was.
        if (matDef.stages.Count > 0) {
            material.SetTexture("_MainTex", desc.textures[matDef.stages[0].texture]);
            if (matDef.stages[0].animator != null) {
                // Each texture animator is told which layer it drives: 0 for the main texture, 1
                // for the overlay.
                textureAnimator.AddAnimator(new TextureAnimator(material,
                    matDef.stages[0].animator,
                    layer: 0));
            }
            if (matDef.stages.Count > 1) {
                material.EnableKeyword("_OVERLAY");
                material.SetTexture("_Overlay", desc.textures[matDef.stages[1].texture]);
                if (matDef.stages[1].animator != null) {
                    textureAnimator.AddAnimator(new TextureAnimator(material,
                        matDef.stages[1].animator,
                        layer: 1));
                }
            } else {
                material.DisableKeyword("_OVERLAY");
            }
        }
        return material;
    }
    /// <summary>
    /// Same steps as UnlitMaterialFromDef with the lit shader family; the premultiplied lit shader
    /// names omit the word Transparent.
    /// </summary>
    private static Material? LitMaterialFromDef(ObjectDesc desc, TextureAnimatorComponent textureAnimator, MaterialDef matDef) {
        Material material;
        if (matDef.enableBlending) {
            if (matDef.blendMode == "composite") {
                material = new Material(GetShader(matDef.twoSided
                    ?  "SOLBENIX/Lit/Transparent TwoSided"
                    :  "SOLBENIX/Lit/Transparent"));
            } else if (matDef.blendMode == "additivepremultiplied") {
                material = new Material(GetShader(matDef.twoSided
                    ?  "SOLBENIX/Lit/Premultiplied TwoSided"
                    :  "SOLBENIX/Lit/Premultiplied"));
            } else {
                Debug.LogError($"Unrecognized blend mode {matDef.blendMode}");
                return null;
            }
        } else {
            material = new Material(GetShader(matDef.twoSided
                ?  "SOLBENIX/Lit/TwoSided"
                :  "SOLBENIX/Lit/Texture"));
        }

        if (matDef.alphaTestValue > 0) {
            material.EnableKeyword("_CUTOUT");
            material.SetFloat("_Cutoff", matDef.alphaTestValue);
        } else {
            material.DisableKeyword("_CUTOUT");
        }

        if (matDef.stages.Count > 0) {
            material.SetTexture("_MainTex", desc.textures[matDef.stages[0].texture]);
            if (matDef.stages[0].animator != null) {
                textureAnimator.AddAnimator(new TextureAnimator(material,
                    matDef.stages[0].animator,
                    layer: 0));
            }
            if (matDef.stages.Count > 1) {
                material.EnableKeyword("_OVERLAY");
                material.SetTexture("_Overlay", desc.textures[matDef.stages[1].texture]);
                if (matDef.stages[1].animator != null) {
                    textureAnimator.AddAnimator(new TextureAnimator(material,
                        matDef.stages[1].animator,
                        layer: 1));
                }
            } else {
                material.DisableKeyword("_OVERLAY");
            }
        }
        return material;
    }

    /// <summary>
    /// Builds a Standard-style material: stage 0 is the albedo, stage 1 serves as both detail
    /// albedo and detail mask, and gloss, specular and metallic are zeroed. Blend mode is not
    /// checked up front, so this never returns null.
    /// </summary>
    private static Material? PhysicallyLitMaterialFromDef(ObjectDesc desc, TextureAnimatorComponent textureAnimator, MaterialDef matDef) {
        Material material = new Material(GetShader(matDef.twoSided ? "SOLBENIX-StandardDouble" : "SOLBENIX-Standard"));
        if (matDef.stages.Count > 0) {
            material.SetTexture("_MainTex", desc.textures[matDef.stages[0].texture]);
            if (matDef.stages[0].animator != null) {
                textureAnimator.AddAnimator(new TextureAnimator(material,
                    matDef.stages[0].animator,
                    layer: 0));
            }
        }
        if (matDef.stages.Count > 1) {
            material.SetTexture("_DetailAlbedoMap", desc.textures[matDef.stages[1].texture]);
            material.SetTexture("_DetailMask", desc.textures[matDef.stages[1].texture]);
            material.EnableKeyword("_DETAIL_LERP");
            if (matDef.stages[1].animator != null) {
                textureAnimator.AddAnimator(new TextureAnimator(material,
                    matDef.stages[1].animator,
                    layer: 1));
            }
        } else {
            material.DisableKeyword("_DETAIL_LERP");
        }

        material.SetFloat("_Glossiness", 0.0f);
        material.SetColor("_SpecColor", Color.black);
        material.SetFloat("_Metallic", 0.0f);

        // An alpha test value above 0 wins over blending: the material becomes cutout even when
        // enableBlending is set.
        if (matDef.alphaTestValue > 0) {
            material.SetFloat("_Mode", 1.0f); // Cutout
            material.SetFloat("_Cutoff", matDef.alphaTestValue);
            material.SetInt("_SrcBlend", 1);
            material.SetInt("_DstBlend", 0);
            material.EnableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // 2450 is Unity's AlphaTest queue, and 3000 below is the Transparent queue.
            material.renderQueue = 2450;
        } else if (matDef.enableBlending) {
            material.SetFloat("_Mode", 3.0f); // Transparent
            // An unrecognized blend mode still switches to Transparent mode and queue but leaves
            // the blend factors and keywords as they were.
            if (matDef.blendMode == "composite") {
                material.SetInt("_SrcBlend", 5); // BlendMode.SrcAlpha
                material.SetInt("_DstBlend", 10); // BlendMode.OneMinusSrcAlpha
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            } else if (matDef.blendMode == "additivepremultiplied") {
                material.SetInt("_SrcBlend", 1); // BlendMode.One
                material.SetInt("_DstBlend", 1); // BlendMode.One
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            }
            material.renderQueue = 3000;
        } else {
            material.SetFloat("_Mode", 0.0f); // Opaque
            material.SetInt("_SrcBlend", 1); // BlendMode.One
            material.SetInt("_DstBlend", 0); // BlendMode.Zero
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // -1 makes the material use the shader's own render queue.
            material.renderQueue = -1;
        }
        return material;
    }

    /// <summary>
    /// Collects the LOD levels to load, in the order the settings list them, without duplicates.
    /// </summary>
    private static List<LodLevel>
    GetLodLevelsToLoad(List<LodSetting> lodSettings) {
        var result = new List<LodLevel>();
        var maxPercent = 0.0f;
        foreach (var setting in lodSettings) {
            maxPercent = Math.Max(maxPercent, setting.maxCoveragePercent);
        }
        // Example: if the highest coverage is 80%, Maximum is added first; an empty settings list
        // gives just [Maximum].
        if (maxPercent < 100.0f) {
            Debug.LogWarning("No LoD level specified for 100% coverage. Loading maximum level as well.");
            result.Add(LodLevel.Maximum);
        }
        foreach (var setting in lodSettings) {
            var lodLevel = setting.lodLevel;
            // A level listed twice, or Maximum already added above, is kept once.
            if (!result.Contains(lodLevel)) {
                result.Add(lodLevel);
            }
        }
        return result;
    }
}
}
