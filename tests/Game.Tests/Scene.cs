using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in a new scene with its own PlayerPrefs file, as a scene load would.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Host.NewScene();
    }

    public virtual void Dispose()
    {
        Assert.Empty(Host.errors);
        File.Delete(PlayerPrefs.path);
    }

    protected static GameObject Make(string name, Vector3 position = default, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        return go;
    }

    protected static GameObject Trigger(string name, float x, string tag = "Untagged")
    {
        var box = Make<BoxCollider>(name, new Vector3(x, 0, 0), tag);
        box.isTrigger = true;
        return box.gameObject;
    }

    /// <summary>Puts the object at x on the line the level tests play along, then runs a frame.</summary>
    protected static void MoveTo(GameObject go, float x)
    {
        go.transform.position = new Vector3(x, 0, 0);
        Host.Step();
    }

    /// <summary>A box that is not the player stands at each x on the line for a frame, then is destroyed, so no
    /// trigger sees it leave.</summary>
    protected static void PassOther(params float[] xs)
    {
        var others = xs.Select(x => Make<BoxCollider>("Crate", new Vector3(x, 0, 0)).gameObject).ToList();
        Host.Step();
        others.ForEach(o => UnityEngine.Object.Destroy(o));
        Host.Step();
    }

    protected static T Make<T>(string name, Vector3 position = default, string tag = "Untagged") where T : Component =>
        Make(name, position, tag).AddComponent<T>();
}
