/*
 * Loads avatars, outfit looks, bare objects, meshes and animations from the served asset folder,
 * then checks what gets built. Each test loads its asset, and `Host.Run` or `Host.Step` then
 * advances time so idles, blinks, texture scrolls and level-of-detail switching can act before the
 * asserts. Tests that skip `SignedIn` set `Settings.oauth.token` themselves, and the signed-out
 * test shows that a load without a token is rejected. `Broken` and `Replace` together write a
 * damaged copy of one asset, so a loader can be pointed at it and the error code checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using SOLBENIX;
using SOLBENIX.JSON;
using SolbenixService;
using UnityEngine;
using Xunit;

/// <summary>The avatar pipeline against the web-service stand-in, serving a copy of its asset folder.</summary>
public class AvatarTests : ServiceTest
{
    /// <summary>Writes a copy of an asset, changed, under broken/ and gives its URL.</summary>
    Uri Broken(string path, string name, Func<byte[], byte[]> change)
    {
        // `CreateDirectory` does nothing when the folder already exists, so every call may run it.
        // The copy goes inside the served folder, which is why the server can hand it out at
        // `broken/name`.
        Directory.CreateDirectory(Path.Combine(assets, "broken"));
        // The original bytes go through `change` before they are written, and a file already at
        // that name is overwritten.
        File.WriteAllBytes(Path.Combine(assets, "broken", name), change(File.ReadAllBytes(Path.Combine(assets, path))));
        return new Uri(server.AssetServer, "broken/" + name);
    }

    /// <summary>
    /// Latin-1 maps each byte to exactly one char and back, so every byte outside the matched text
    /// comes back unchanged, even in the binary `.marm` and `.compact` files. Every occurrence of
    /// `text` is replaced.
    /// </summary>
    static Func<byte[], byte[]> Replace(string text, string with) =>
        bytes => Encoding.Latin1.GetBytes(Encoding.Latin1.GetString(bytes).Replace(text, with));

    /// <summary>
    /// Loads the avatar of the user that `SignedIn` returns.
    /// </summary>
    AssetInfo LoadAvatar() => Loaded(Make<LocalAssetLoader>("avatar").Load(SignedIn()));

    /// <summary>
    /// The camera sits at height 1 and `distance` units back along -z. It carries the `MainCamera`
    /// tag.
    /// </summary>
    static Camera MainCamera(float distance) => Make<Camera>("camera", new Vector3(0, 1, -distance), "MainCamera");

    /// <summary>
    /// Takes the first child of the `"&lt;level&gt; LOD meshes"` group. The result is typed as
    /// `Renderer`, so callers cast it when they need the mesh.
    /// </summary>
    static Renderer BodyRenderer(AssetInfo info, string level) =>
        info.avatarObject.transform.Find(level + " LOD meshes").GetChild(0).GetComponent<SkinnedMeshRenderer>();

    /// <summary>
    /// Checks the whole avatar in one pass: bone hierarchy, Animator avatar, the three LOD levels,
    /// the hat attachment with its own skeleton and scrolling felt texture, and the idle, blink and
    /// morph setup.
    /// </summary>
    [Fact]
    public void SignedInUsersAvatarIsBuiltWithItsBonesLevelsMaterialsAttachmentAndActions()
    {
        AssetInfo info = LoadAvatar();
        GameObject avatar = info.avatarObject;
        Assert.Equal("avatar", avatar.name);
        SkeletonData skeleton = info.skeletons[0];
        Assert.Equal(new[] { "Root", "Spine", "Head" }, skeleton.bones.Select(b => b.name));
        // Skeleton bones are the avatar's own transforms, nested Root, then Spine, then Head, by
        // name.
        Assert.Equal(skeleton.GetBone("Head"), avatar.transform.Find("Root").Find("Spine").Find("Head"));
        Assert.Same(skeleton.avatar, avatar.GetComponent<Animator>().avatar);
        Assert.False(skeleton.avatar.isHuman);

        // All three levels bind to the same skeleton bones and get their own copy of the mirrored,
        // head-scaled vertex.
        foreach (string level in new[] { "Low", "Medium", "Maximum" })
        {
            var renderer = (SkinnedMeshRenderer)BodyRenderer(info, level);
            Assert.Equal(skeleton.bones, renderer.bones);
            Assert.Equal(3, renderer.sharedMesh.bindposes.Length);
            // The head bone's half of vertex 2 grows by the head's scale of 1.2, after the x mirror.
            Assert.Equal(new Vector3(-0.55f, 1.5f, 0), renderer.sharedMesh.vertices[2]);
            Assert.Equal("SOLBENIX/Lit/Texture", renderer.material.shader.name);
            Assert.Equal(2, renderer.material.mainTexture.width);
        }
        // `Hidden` is a level, yet it gets no mesh group.
        Assert.Null(avatar.transform.Find("Hidden LOD meshes"));
        Assert.Equal(LodLevel.Maximum, avatar.GetComponent<LodComponent>().currentLevel);

        // `Single` also asserts that exactly one attachment was built.
        GameObject hat = info.attachmentObjects.Single();
        Assert.True(hat.activeSelf);
        Assert.Same(skeleton.GetBone("Head"), hat.transform.parent);
        // The hat's scale of 1.2 on every axis equals the head scale applied to vertex 2 above.
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), hat.transform.localScale);
        Assert.Equal(new[] { "HatRoot" }, info.skeletons[1].bones.Select(b => b.name));
        Material felt = hat.GetComponentInChildren<SkinnedMeshRenderer>().material;
        // One second of running moves the felt's main texture offset x to 0.25, checked to 3
        // places.
        Host.Run(1);
        Assert.Equal(0.25f, felt.GetTextureOffset("_MainTex").x, 3);

        var animator = avatar.GetComponent<SolbenixAnimator>();
        Assert.True(animator.HasIdleActions());
        Assert.True(animator.GetBlinksActive());
        Assert.NotNull(avatar.GetComponent<Animation>()["idle"].clip);
        Assert.Equal(3, avatar.GetComponentsInChildren<MorphController>().Length);
        // The hat carries its own animator, and that animator is already running.
        Assert.True(hat.GetComponent<SolbenixAnimator>().IsActive());
    }

    /// <summary>
    /// The first outfit from the user's `outfits` relation loads as a separate asset: no
    /// attachments, a 4-vertex body, and no idle actions.
    /// </summary>
    [Fact]
    public void OutfitLookIsLoadedAsItsOwnAsset()
    {
        UserModel user = SignedIn();
        var outfits = Loaded(ServiceProvider.Get().restCache.Get<OutfitCollection, CollectionInfo<OutfitModel>>(user.relations["outfits"]));
        AssetInfo look = Loaded(Make<LocalAssetLoader>("look").Load(outfits.info.items[0]));
        Assert.Empty(look.attachmentObjects);
        Assert.Equal(4, BodyRenderer(look, "Maximum").GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount);
        Assert.False(look.avatarObject.GetComponent<SolbenixAnimator>().HasIdleActions());
    }

    [Fact]
    public void LoadAskedForWhileSignedOutIsRejected()
    {
        var loader = Make<LocalAssetLoader>("avatar");
        // With no token the load fails with AL-3, and its message carries the inner HA-01 text.
        var (_, err) = Wait(loader.Load(new Uri(server.AssetServer, "avatars/ada.json")));
        Assert.Equal("AL-3", err.code);
        Assert.Contains("HA-01: No valid oauth token", err.message);
        // One step later the loader still has no children, so nothing half-built was left behind.
        Host.Step();
        Assert.Equal(0, loader.transform.childCount);
    }

    [Fact]
    public void ObjectWithoutASkeletonLoadsAndSkippedAnimationsCountAsDone()
    {
        // Any token gets past the sign-in check without a `SignedIn` call.
        Settings.oauth.token = "any";
        // A parse failure gives a null definition, and the object loads for the single level
        // given.
        ObjectDesc Load(string json, LodLevel level, bool parseAnimationData) => Loaded(new ObjectLoader().Load(server.AssetServer,
            ObjectParser.Load<ObjectDef>(json).Match(def => def, err => null), new List<LodLevel> { level }, parseAnimationData));
        // A material-only object with no mesh or skeleton still loads its texture.
        ObjectDesc textured = Load("{\"materials\": {\"skin\": {\"stages\": [{\"texture\": \"textures/blank.png\"}]}}}", LodLevel.Low, true);
        Assert.Equal(2, textured.textures["textures/blank.png"].width);
        // Level None gives its meshes at once, before the skipped animations are counted.
        ObjectDesc still = Load("{\"meshGroups\": [{\"url\": \"meshes/body\"}], \"effects\": {\"idle\": {\"url\": \"animation/skeletal/idle\"}}}", LodLevel.None, false);
        // The mesh group exists at level None but holds no meshes.
        Assert.Empty(still.meshes[LodLevel.None]["meshes/body"]);
    }

    [Fact]
    public void AttachmentIdlesStartPauseResumeAndReset()
    {
        AssetInfo info = LoadAvatar();
        Transform hatRoot = info.skeletons[1].GetBone("HatRoot");
        var idle = info.attachmentObjects[0].GetComponent<SolbenixAnimator>();
        Host.Run(1);
        // After one second the hat root has turned about y by more than 0.05 in quaternion terms.
        Quaternion turned = hatRoot.localRotation;
        Assert.True(turned.y > 0.05f, turned.ToString());

        // While paused, the animator stays active but the rotation is frozen at `turned`.
        info.PauseAttachmentIdleActions();
        Host.Run(0.5f);
        Assert.True(idle.IsPaused() && idle.IsActive());
        Assert.Equal(turned, hatRoot.localRotation);

        info.PlayAttachmentIdleActions();
        Host.Run(0.5f);
        Assert.False(idle.IsPaused());
        Assert.NotEqual(turned.y, hatRoot.localRotation.y);

        // Reset stops the idle and returns the bone to the identity rotation: y 0, w 1.
        info.ResetAttachmentIdleActions();
        Host.Run(0.5f);
        Assert.False(idle.IsActive());
        Assert.Equal((0f, 1f), (hatRoot.localRotation.y, hatRoot.localRotation.w));

        // Playing after a reset starts again from time zero, so one second reproduces the first
        // turn.
        info.PlayAttachmentIdleActions();
        Host.Run(1);
        Assert.True(idle.IsActive());
        Assert.Equal(turned.y, hatRoot.localRotation.y, 3);
    }

    [Fact]
    public void BlinksReachTheMeshOnlyWhileOn()
    {
        AssetInfo info = LoadAvatar();
        MainCamera(3);
        Mesh body = ((SkinnedMeshRenderer)BodyRenderer(info, "Maximum")).sharedMesh;
        // Steps in 0.02 s increments, about 325 steps for 6.5 s, and records the lowest y that
        // vertex 2 reaches.
        float Lowest(float seconds)
        {
            float lowest = float.MaxValue;
            for (float t = 0; t < seconds; t += 0.02f) { Host.Step(); lowest = Mathf.Min(lowest, body.vertices[2].y); }
            return lowest;
        }
        // The blink target lowers vertex 2 by 0.1 at full weight, halfway through the blink.
        Assert.Equal(1.4f, Lowest(6.5f), 3);

        var animator = info.avatarObject.GetComponent<SolbenixAnimator>();
        // Once blinks are off, the lowest point stays at the rest height of 1.5 over the same
        // span.
        animator.SetBlinksActive(false);
        Host.Run(0.5f);
        Assert.False(animator.GetBlinksActive());
        Assert.Equal(1.5f, Lowest(6.5f), 3);
    }

    [Fact]
    public void LevelOfDetailFollowsTheAvatarsScreenCoverage()
    {
        AssetInfo info = LoadAvatar();
        var lod = info.avatarObject.GetComponent<LodComponent>();
        Camera camera = MainCamera(2);
        // Coverage falls as the camera moves back: 2 gives Maximum, 5 gives Medium, 20 gives Low,
        // 200 gives Hidden. The last entry checks that moving close again switches back.
        foreach (var (distance, level) in new[] { (2f, LodLevel.Maximum), (5f, LodLevel.Medium), (20f, LodLevel.Low), (200f, LodLevel.Hidden), (2f, LodLevel.Maximum) })
        {
            camera.transform.position = new Vector3(0, 1, -distance);
            Host.Step();
            Assert.Equal(level, lod.currentLevel);
            // Only the current level's renderer is enabled. At Hidden no name matches, so all
            // three are off.
            foreach (string shown in new[] { "Low", "Medium", "Maximum" })
                Assert.Equal(shown == level.ToString(), BodyRenderer(info, shown).enabled);
        }
    }

    [Fact]
    public void MeshFormsGiveTheSameMeshAndBrokenOnesAreRefused()
    {
        Settings.oauth.token = "any";
        var loader = new MeshLoader();
        // Uses a neutral `BoneScaler` and the Maximum level, and expects exactly one mesh back.
        MeshDesc Load(Uri url) => Loaded(loader.Load(url, Promise<BoneScaler>.Val(new BoneScaler()), LodLevel.Maximum, true)).Single();
        Uri url = new Uri(server.AssetServer, "meshes/body");
        // The default load takes the binary form. With `preferJsonMesh` set, the same URL gives
        // the JSON form, and every channel must match.
        MeshDesc marm = Load(url);
        loader.preferJsonMesh = true;
        MeshDesc json = Load(url);

        Mesh mesh = marm.mesh;
        Assert.Equal(new Vector3(-0.5f, 0, 0), mesh.vertices[1]);
        // Two triangles from four vertices, sharing vertices 0 and 2.
        Assert.Equal(new[] { 2, 1, 0, 3, 2, 0 }, mesh.GetIndices(0));
        Assert.Equal(new Vector2(0, 0), mesh.uv[0]);
        Assert.Equal(new Color32(0, 0, 255, 128), mesh.colors32[3]);
        Assert.Equal((0.5f, 1, 0.5f, 2), (mesh.boneWeights[2].weight0, mesh.boneWeights[2].boneIndex0, mesh.boneWeights[2].weight1, mesh.boneWeights[2].boneIndex1));
        Assert.Equal(new Vector3(0, -0.1f, 0), marm.morphTargets["blink"].vertexOffsets[1].position);
        Assert.Equal(mesh.vertices, json.mesh.vertices);
        Assert.Equal(mesh.normals, json.mesh.normals);
        Assert.Equal(mesh.uv, json.mesh.uv);
        Assert.Equal(mesh.colors32, json.mesh.colors32);
        Assert.Equal(mesh.boneWeights, json.mesh.boneWeights);
        Assert.Equal(mesh.GetIndices(0), json.mesh.GetIndices(0));
        Assert.Equal(marm.materialSlot, json.materialSlot);
        Assert.Equal(marm.morphTargets["blink"].vertexOffsets.Select(o => (o.vertexIndex, o.position)),
            json.morphTargets["blink"].vertexOffsets.Select(o => (o.vertexIndex, o.position)));

        Error Refused(Uri broken) => Wait(loader.Load(broken, Promise<BoneScaler>.Val(new BoneScaler()), LodLevel.Maximum, true)).err;
        loader.preferJsonMesh = false;
        // Claiming 9 vertices where the binary data holds 4 is refused with BINMESH-11.
        Assert.Equal("BINMESH-11", Refused(Broken("meshes/body.mesh.marm", "body.mesh.marm", Replace("\"vertexCount\":4", "\"vertexCount\":9"))).code);
        // A non-integer index, 1.2, is refused with JL-4.
        Assert.Equal("JL-4", Refused(Broken("meshes/body.json", "body.json", Replace("\"indices\":[0,1,2", "\"indices\":[0,1.2,"))).code);
    }

    [Fact]
    public void AnimationFormsLoadThroughTheLoaderAndBrokenOnesAreRefused()
    {
        Settings.oauth.token = "any";
        var loader = new AnimationLoader();
        (SolbenixAnimationDef val, Error err) Load(Uri url) => Wait(loader.Load(url, "effect"));

        // MARM: y and z of rotations and x of translations change sign; times are halved.
        var idle = (SkelAnimationTrack)Load(new Uri(server.AssetServer, "animation/skeletal/idle")).val.GetTracks()["Spine"];
        // A source time of 2 comes out as 1 after halving.
        Assert.Equal(1f, idle.keys[1].time);
        Assert.Equal(-Mathf.Sin(5 * Mathf.Deg2Rad), idle.keys[1].rotation.z, 5);
        Assert.Equal(new Vector3(0, 1, 0), idle.keys[1].translation);
        // Compact: the quantized turn about y, with x alone changing sign.
        var hat = (SkelAnimationTrack)Load(new Uri(server.AssetServer, "animation/skeletal/hat_idle.anim.compact")).val.GetTracks()["HatRoot"];
        Assert.Equal(3, hat.keys.Count);
        Assert.Equal(1f, hat.keys[1].time);
        Assert.Equal(Mathf.Sin(10 * Mathf.Deg2Rad), hat.keys[1].rotation.y, 4);
        Assert.Equal(Mathf.Cos(10 * Mathf.Deg2Rad), hat.keys[1].rotation.w, 4);
        Assert.Equal(0.1f, hat.keys[2].translation.y, 5);
        // JSON: a morph animation by its path, times kept.
        SolbenixAnimationDef blink = Load(new Uri(server.AssetServer, "animation/morph/blink")).val;
        Assert.False(blink.isSkeletal);
        var key = ((MorphAnimationTrack)blink.GetTracks()["blink"]).keys[1];
        Assert.Equal((0.2f, 1f), (key.time, key.weight));

        // A single trailing zero byte after the MARM data is enough for ML-6.
        Assert.Equal("ML-6", Load(Broken("animation/skeletal/idle.anim.marm", "idle.anim.marm", b => b.Append((byte)0).ToArray())).err.code);
        // The replacement keeps the byte length, so only the changed value, not the size, triggers
        // COMPANIM-11.
        Assert.Equal("COMPANIM-11", Load(Broken("animation/skeletal/hat_idle.anim.compact", "hat_idle.anim.compact", Replace("1000,", "999 ,"))).err.code);
        // Even an unchanged copy loaded from `broken/` is refused with ANIMLOAD-3.
        Assert.Equal("ANIMLOAD-3", Load(Broken("animation/morph/blink.json", "blink.json", b => b)).err.code);
    }
}
