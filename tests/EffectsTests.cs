/*
 * Checks the post-processing material cache and the wheel controller's motion amount without a
 * scene. Because xunit makes a new class instance for each test, the constructor clears all static
 * host state before every test, and the assembly attribute makes tests run one at a time over that
 * shared state.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The post-processing material cache and the wheel sample, which need no scene.
public class EffectsTests {
    public EffectsTests () => Host.Reset ();

    [Fact]
    public void MaterialFactoryCachesOneNamedMaterialPerShaderAndDisposeDestroysThem () {
        Shader bloom = Host.MakeShader ("Hidden/Bloom");
        var factory = new MaterialFactory ();
        Material material = factory.Get ("Hidden/Bloom");
        Assert.Same (material, factory.Get ("Hidden/Bloom"));
        // The name drops the shader's folder, so "Hidden/Bloom" becomes "PostFX - Bloom".
        Assert.Equal ("PostFX - Bloom", material.name);
        Assert.Same (bloom, material.shader);
        Assert.Equal (HideFlags.DontSave, material.hideFlags);

        factory.Dispose ();
        // The destroyed material only compares equal to null after a frame has run.
        Host.Frames (1);
        Assert.True (material == null);
    }

    [Fact]
    public void MaterialFactoryThrowsOnAnUnknownShaderAndCachesNothing () {
        var factory = new MaterialFactory ();
        Assert.Throws<ArgumentException> (() => factory.Get ("Hidden/Missing"));
        // The first call threw; once the shader exists the same name succeeds, so the failed call
        // cached nothing.
        Host.MakeShader ("Hidden/Missing");
        Assert.Equal ("PostFX - Missing", factory.Get ("Hidden/Missing").name);
    }

    [Theory]
    [InlineData (KeyCode.UpArrow, 1)]
    [InlineData (KeyCode.DownArrow, -1)]
    public void WheelTorqueSetsTheMotionAmountClampedToAQuarter (KeyCode key, int sign) {
        var wheel = new GameObject ("Wheel");
        wheel.AddComponent<Rigidbody> ();
        var renderer = wheel.AddComponent<MeshRenderer> ();
        // Assigning material marks the renderer as already having its own copy, so later reads
        // return this material rather than a new copy.
        renderer.material = new Material (Host.MakeShader ("MotionVectors"));
        var controller = wheel.AddComponent<ExampleWheelController> ();
        controller.acceleration = 50f;
        controller.motionVectorRenderer = renderer;

        Host.Key (key, true);
        Host.Frames (5);
        // Multiplying by the sign lets the same range check both directions.
        float early = renderer.material.GetFloat ("_MotionAmount") * sign;
        Assert.InRange (early, 0.01f, 0.25f);
        Host.Frames (100);
        Assert.Equal (0.25f, renderer.material.GetFloat ("_MotionAmount") * sign, 5);
    }
}
