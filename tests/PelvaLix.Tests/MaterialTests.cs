/*
 * Checks that a Material component's settings reach its native material, read back through
 * MaterialNativeProxy: surface-type presets, a hand-set value surviving a repeated preset, Reset
 * restoring defaults, Destroy releasing the pointer, and values set before Awake applied at Awake.
 */
using System;
using System.Reflection;
using PelvaLix;
using PelvaLix.Internal;
using UnityEngine;
using Xunit;
using Material = PelvaLix.Material;
using Object = UnityEngine.Object;

public class MaterialTests
{
    [Fact]
    public void SurfaceTypePresetsReachTheNativeMaterial()
    {
        var material = new GameObject("ground").AddComponent<Material>();
        var native = new MaterialNativeProxy(material.GetNativePtr());

        material.surfaceType = SurfaceType.Snow;
        Assert.Equal(SurfaceType.Snow, native.surfaceType);
        Assert.Equal(0.8f, native.rollFriction);
        Assert.Equal(8, native.bumpScale);

        material.rollFriction = 0.5f;
        // Setting the same surface type again leaves the hand-set rollFriction of 0.5 in place.
        material.surfaceType = SurfaceType.Snow;
        Assert.Equal(0.5f, native.rollFriction);

        material.friction = 3;
        material.SendMessage("Reset");
        Assert.Equal(1, native.friction);
        Assert.Equal(0.007f, native.rollFriction);

        Object.Destroy(material);
        // After Destroy the component reports a zero native pointer.
        Assert.Equal(IntPtr.Zero, material.GetNativePtr());
    }

    [Fact]
    public void FieldsSetBeforeAwakeReachTheNativeMaterialAtAwake()
    {
        var material = new Material();
        material.surfaceType = SurfaceType.Ice;
        Assert.Equal(IntPtr.Zero, material.GetNativePtr());

        // Awake is invoked by reflection because new Material() bypasses AddComponent, which would
        // call it.
        typeof(Material).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(material, null);

        var native = new MaterialNativeProxy(material.GetNativePtr());
        Assert.Equal(SurfaceType.Ice, native.surfaceType);
        Assert.Equal(0.01f, native.bumpMax);
    }
}
