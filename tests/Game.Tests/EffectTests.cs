/*
 * Sets up each small effect script with fixed inputs in one scene and checks them after 0.2 s, 1 s
 * and 12 s of run time. Random.InitState(7) fixes the seed, so the randomizers pick the same
 * values on every run, while the asserts still accept whole ranges.
 */
using UnityEngine;
using Xunit;

public class EffectTests : SceneTest
{
    /// <summary>
    /// Rendered returns a MeshRenderer holding the given number of materials that use the Effect
    /// shader, so scripts can address material slots by index.
    /// </summary>
    static MeshRenderer Rendered(string name, int materials = 1)
    {
        var r = Make<MeshRenderer>(name);
        r.materials = new Material[materials];
        for (int i = 0; i < materials; i++) r.materials[i] = new Material(Shader.Find("Effect"));
        return r;
    }

    [Fact]
    public void EffectsScrollSpinRandomizeFadeHideAndExpire()
    {
        Random.InitState(7);
        var water = Rendered("Water", 2);
        var scroller = water.gameObject.AddComponent<SM_UVScroller>();
        // Only slot 1 scrolls, and slot 0's offset is checked to stay at 0.
        scroller.targetMaterialSlot = 1;
        scroller.speedX = 0.2f;
        var fan = Make<SM_rotateThis>("Fan");
        var rock = Make<SM_randomRotation>("Rock");
        var crystal = Make<SM_randomScale>("Crystal");
        crystal.minScale = 3;
        crystal.maxScale = 4;
        var bird = Make<Animation>("Bird");
        var birdRandomizer = bird.gameObject.AddComponent<SM_animRandomizer>();
        birdRandomizer.animList = new[] { new AnimationClip { name = "Fly" }, new AnimationClip { name = "Glide" } };
        birdRandomizer.minSpeed = 2;
        birdRandomizer.maxSpeed = 3;
        var flag = Make<Animation>("Flag");
        flag.clip = new AnimationClip { name = "Wave" };
        var flagRandomizer = flag.gameObject.AddComponent<SM_animSpeedRandomizer>();
        flagRandomizer.minSpeed = 2;
        flagRandomizer.maxSpeed = 3;
        var spark = Make<SM_destroyThisTimed>("Spark");
        spark.destroyTime = 0.5f;
        var shield = Rendered("Shield");
        shield.gameObject.AddComponent<SM_TransRimShaderFader>();
        var smoke = Rendered("Smoke");
        smoke.gameObject.AddComponent<FadeInParticle>();
        var power = Make<PowerUpsGameObj>("PowerUps");
        power.ghostEffect = Make("Ghost");
        power.bluebarGlow = Make("BlueGlow");
        power.Borderbar = Make("Border");
        power.redbarGlow = Make("RedGlow");

        // The roller, saw and crate sit at y −10, away from the rest of the scene. The saw is
        // offset 0.5 in x under the Enemy label, and the crate 0.5 below. After 0.2 s, exactly one
        // rolling sound must have played.
        var roller = Make<BoxCollider>("Roller", new Vector3(0, -10, 0)).gameObject.AddComponent<RollerSound>();
        roller.rollingsound = new AudioClip();
        var rolling = roller.gameObject.AddComponent<AudioSource>();
        Make<BoxCollider>("Saw", new Vector3(0.5f, -10, 0), "Enemy");
        Make<BoxCollider>("Crate", new Vector3(0, -10.5f, 0));

        Host.Run(0.2f);
        Assert.Single(rolling.played);
        // At 0.2 s, the shield's _AllPower reads 0.8, all four power-up objects are hidden, and
        // the spark still exists before its 0.5 s timer runs out.
        Assert.Equal(0.8f, shield.material.GetFloat("_AllPower"), 3);
        Assert.False(power.ghostEffect.activeSelf || power.bluebarGlow.activeSelf || power.Borderbar.activeSelf || power.redbarGlow.activeSelf);
        Assert.True(spark != null);
        // The random rotation keeps the rock upright and only turns it about y, so forward moves
        // off +z. The crystal's scale is uniform and lies within 3..4.
        Assert.Equal(Vector3.up, rock.transform.up);
        Assert.True(rock.transform.forward.z < 0.999f);
        float s = crystal.transform.localScale.x;
        Assert.InRange(s, 3, 4);
        Assert.Equal(Vector3.one * s, crystal.transform.localScale);
        // The bird plays exactly one clip from its list at a speed within 2..3, and the flag's
        // default clip also gets a speed within that range.
        string clip = Assert.Single(bird.played);
        Assert.Contains(clip, new[] { "Fly", "Glide" });
        Assert.InRange(bird[clip].speed, 2, 3);
        Assert.InRange(flag["Wave"].speed, 2, 3);

        // At 1 s the spark is gone. With speedX 0.2, the slot 1 offset x is 0.2 × 1 s = 0.2, and y
        // must read 0.5.
        Host.Run(0.8f);
        Assert.True(spark == null);
        Vector2 offset = water.materials[1].GetTextureOffset("_MainTex");
        Assert.Equal(0.2f, offset.x, 3);
        Assert.Equal(0.5f, offset.y, 3);
        Assert.Equal(0, water.materials[0].GetTextureOffset("_MainTex").y);
        // The fan must have turned so its forward points straight down.
        Assert.Equal(-1, fan.transform.forward.y, 3);
        // At 1 s the smoke's tint alpha must be 9/255 and red 120/255. By 12 s the alpha is back
        // to 0.
        Color tint = smoke.material.GetColor("_TintColor");
        Assert.Equal(9, tint.a * 255, 3);
        Assert.Equal(120, tint.r * 255, 3);
        Host.Run(11);
        Assert.Equal(0, smoke.material.GetColor("_TintColor").a);
    }
}
