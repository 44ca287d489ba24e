using System.Runtime.InteropServices;
using UnityEngine;

namespace PelvaLix
{
    /// <summary>
    /// Passed by ref to native code as it is, so the field order is the native one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RigidBodyDesc
    {
        public float mass;
        public Vector3 localCenterMass;
        public Inertia inertia;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Matrix4x4 localToWorldMatrix;
    }
}
