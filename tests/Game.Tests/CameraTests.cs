/*
 * Builds a camera rig and checks zoom, line-of-sight fading, collision pull-in, the first-person
 * toggle, and the separate W2 ray that swaps occluder materials.
 */
using UnityEngine;
using Xunit;

public class CameraTests : SceneTest
{
    /// <summary>
    /// Makes a collider at `at` on `layer` with its own Diffuse material, so fades and swaps can be
    /// read back from it.
    /// </summary>
    static MeshRenderer Block(string name, Vector3 at, int layer = 0)
    {
        var box = Make<BoxCollider>(name, at);
        box.gameObject.layer = layer;
        var r = box.gameObject.AddComponent<MeshRenderer>();
        r.material = new Material(Shader.Find("Diffuse"));
        return r;
    }

    /// <summary>
    /// Passing false to `SetParent` keeps the child's local values, so the `localPosition` set next
    /// is relative to `parent`.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 local)
    {
        var go = Make(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = local;
        return go;
    }

    [Fact]
    public void RigZoomsPullsInGoesFirstPersonHidesTheMeshAndFadesOccludersAndW2RayMakesThemTransparent()
    {
        var player = Make<CharacterController>("Player", Vector3.zero, "Player");
        var mesh = Child("Mesh", player.transform, Vector3.zero).AddComponent<MeshRenderer>();
        var rig = Make<MasterCamera>("CameraRig");
        rig.target = player.transform;
        rig.rotationObject = Child("Pivot", rig.transform, Vector3.zero);
        // The scroller starts 5 units behind the pivot, and the camera rides on it.
        rig.scroller = Child("Scroller", rig.rotationObject.transform, new Vector3(0, 0, -5));
        rig.cam = Child("Camera", rig.scroller.transform, Vector3.zero);
        rig.cam.AddComponent<Camera>();
        rig.cameraCollisionPoints.castDownLocation = Child("Down", rig.scroller.transform, new Vector3(0, -1, -10));
        rig.collisionLayerMask = 1;
        var scroll = rig.gameObject.AddComponent<MCScroll>();
        scroll.LimitInner = 1;
        scroll.meshHiding = new MeshHiding { enableMeshHiding = true, meshObject = player.gameObject };
        rig.gameObject.AddComponent<MCLOSFade>().fadeLayer = 1 << 8;
        var occluder = Block("Pillar", new Vector3(5, 0, -8), 8);
        var wall = Block("Wall", new Vector3(5, 0, -4));
        // The W2 camera sits at (0,6,10) looking toward the player at the origin. The block at
        // (0,3,5) lies on that line, so it turns transparent. Moved to x 4, it is off the line and
        // gets the default material back.
        var ray = Make<cameraRayW2_8>("W2 Camera", new Vector3(0, 6, 10));
        ray.player = player.transform;
        ray.transparentShader = new Material(Shader.Find("Transparent"));
        ray.defaultShader = new Material(Shader.Find("Default"));
        var block = Block("Block", new Vector3(0, 3, 5));
        Host.Step();
        Assert.Same(ray.transparentShader, block.material);
        block.transform.position = new Vector3(4, 3, 5);
        Host.Step();
        Assert.Same(ray.defaultShader, block.material);
        // The fade layer was merged into the collision mask: 1 | 256 = 257.
        Assert.Equal(1 | 1 << 8, rig.collisionLayerMask.value);

        // Scrolling in stops at the inner limit of 1. Scrolling out for 0.8 s stops at 15, and the
        // scroller follows to z -15.
        Input.SetAxis("Mouse ScrollWheel", 1);
        Host.Run(0.2f);
        Assert.Equal(1, rig.preferredDistance);
        Input.SetAxis("Mouse ScrollWheel", -1);
        Host.Run(0.8f);
        Assert.Equal(15, rig.preferredDistance);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(-15, rig.scroller.transform.localPosition.z, 2);

        var tree = Make<BoxCollider>("Tree", new Vector3(5, 0, -10));
        tree.gameObject.layer = 8;
        var parts = new[] { ("Leaves", "Standard", 1f), ("Trunk", "Bark", 0.7f) };
        foreach (var (name, shader, alpha) in parts)
            Child(name, tree.transform, Vector3.zero).AddComponent<MeshRenderer>().material =
                new Material(Shader.Find(shader)) { color = new Color(1, 1, 1, alpha) };
        // With the camera at z -15, the pillar at -8 and the tree at -10 both sit between it and
        // the player, so both fade to alpha 0.2.
        occluder.transform.position = new Vector3(0, 0, -8);
        tree.transform.position = new Vector3(0, 0, -10);
        Host.Step();
        Assert.Equal("Transparent/Diffuse", occluder.material.shader.name);
        Assert.Equal(0.2f, occluder.material.color.a);
        Assert.All(tree.GetComponentsInChildren<Renderer>(), r => Assert.Equal(0.2f, r.material.color.a));
        // Moved aside, each renderer gets back its own shader and alpha (Leaves Standard 1, Trunk
        // Bark 0.7).
        occluder.transform.position = new Vector3(5, 0, -8);
        tree.transform.position = new Vector3(5, 0, -10);
        Host.Step();
        Assert.Equal("Diffuse", occluder.material.shader.name);
        Assert.Equal(1, occluder.material.color.a);
        foreach (var (name, shader, alpha) in parts)
        {
            var r = tree.transform.Find(name).GetComponent<Renderer>();
            Assert.Equal((shader, alpha), (r.material.shader.name, r.material.color.a));
        }

        // With collision on, the wall at z -4 is on layer 0 and in the mask, so the camera pulls
        // in to about -3.5, half a unit in front of the wall.
        scroll.enableCameraCollision = true;
        wall.transform.position = new Vector3(0, 0, -4);
        Host.Run(0.3f);
        Assert.Equal(-3.5f, rig.scroller.transform.localPosition.z, 1);

        // Pressing g hides the player mesh, and pressing it again shows the mesh. The collision
        // distance is unchanged.
        Input.PressKey("g");
        Host.Run(0.2f);
        Assert.False(mesh.enabled);
        Input.PressKey("g");
        Host.Run(0.2f);
        Assert.True(mesh.enabled);
        Assert.Equal(-3.5f, rig.scroller.transform.localPosition.z, 1);
    }
}
