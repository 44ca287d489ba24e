/*
 * Wraps one native wheel pointer and forwards each property and method straight to the matching
 * NativeAPI function, keeping no state of its own beyond that pointer. Most tuning values have
 * only a setter, so they can be pushed to the native wheel but not read back through this proxy;
 * enabled and radius can be read and written, and width only read. GetRayTracePoints hands the
 * native wheel's ray segment out in double precision, and SetRayTraceResult passes a hit, its
 * point, its normal and its material back in.
 */
using System;
using UnityEngine;

namespace PelvaLix.Internal
{
    /// <summary>
    /// Handle to a native wheel, owned by its native car.
    /// </summary>
    internal struct WheelNativeProxy : IWheel
    {
        /// <summary>
        /// Because this is a struct, every copy holds the same pointer, so a setter called through
        /// any copy changes the one native wheel.
        /// </summary>
        IntPtr m_ptr;

        public WheelNativeProxy(IntPtr ptr)
        {
            m_ptr = ptr;
        }

        public bool enabled
        {
            get { return NativeAPI.CX_WheelGetEnabled(m_ptr); }
            set { NativeAPI.CX_WheelSetEnabled(m_ptr, value); }
        }

        public bool leftHanded
        {
            set { NativeAPI.CX_WheelSetLeftHanded(m_ptr, value); }
        }

        public float maxSpringLen
        {
            set { NativeAPI.CX_WheelSetMaxSpringLen(m_ptr, value); }
        }

        public float springCoef
        {
            set { NativeAPI.CX_WheelSetSpringCoef(m_ptr, value); }
        }

        public float fastBump
        {
            set { NativeAPI.CX_WheelSetFastBump(m_ptr, value); }
        }

        public float slowBump
        {
            set { NativeAPI.CX_WheelSetSlowBump(m_ptr, value); }
        }

        public float fastRebound
        {
            set { NativeAPI.CX_WheelSetFastRebound(m_ptr, value); }
        }

        public float slowRebound
        {
            set { NativeAPI.CX_WheelSetSlowRebound(m_ptr, value); }
        }

        public float camber
        {
            set { NativeAPI.CX_WheelSetCamber(m_ptr, value); }
        }

        public float toeIn
        {
            set { NativeAPI.CX_WheelSetToeIn(m_ptr, value); }
        }

        public float caster
        {
            set { NativeAPI.CX_WheelSetCaster(m_ptr, value); }
        }

        public double radius
        {
            get { return NativeAPI.CX_WheelGetRadius(m_ptr); }
            set { NativeAPI.CX_WheelSetRadius(m_ptr, value); }
        }

        public double width
        {
            get { return NativeAPI.CX_WheelGetWidth(m_ptr); }
        }

        public double mass
        {
            set { NativeAPI.CX_WheelSetMass(m_ptr, value); }
        }

        public float frictionMultiplier
        {
            set { NativeAPI.CX_WheelSetFrictionMultiplier(m_ptr, value); }
        }

        public float tyrePressure
        {
            set { NativeAPI.CX_WheelSetTyrePressure(m_ptr, value); }
        }

        public Vector3 topPos
        {
            // value is the setter's own copy, so the native call gets a reference to that copy,
            // not to the caller's variable.
            set { NativeAPI.CX_WheelSetTopPos(m_ptr, ref value); }
        }

        public IMaterial material
        {
            get
            {
                // A zero pointer is returned as null rather than as a proxy around zero; otherwise
                // each get builds a new proxy over the same native material.
                var ptr = NativeAPI.CX_WheelGetMaterial(m_ptr);
                return ptr == IntPtr.Zero ? null : new MaterialNativeProxy(ptr);
            }
        }

        public void GetRotationAndPosition(out Quaternion rotation, out Vector3 position)
        {
            NativeAPI.CX_WheelGetRotationAndPosition(m_ptr, out rotation, out position);
        }

        public bool GetRayTracePoints(out Vector3_d start, out Vector3_d finish)
        {
            // The bool comes from the native call as it is; start and finish are double-precision
            // Vector3_d, not Unity's float Vector3.
            return NativeAPI.CX_WheelGetRayTracePoints(m_ptr, out start, out finish);
        }

        public void SetRayTraceResult(bool hit, RayTraceInfo info)
        {
            // A null material becomes IntPtr.Zero, the same convention the material getter reads
            // in reverse.
            var material = info.material == null ? IntPtr.Zero : info.material.GetNativePtr();
            // info is a by-value parameter, so the refs to position and normal point into this
            // method's copy of it.
            NativeAPI.CX_WheelSetRayTraceResult(m_ptr, hit, ref info.position, ref info.normal, material);
        }
    }
}
