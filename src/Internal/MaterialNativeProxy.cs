/*
 * Exposes an existing native material handle through IMaterial, reading each property from the
 * native object on every access, so values always reflect its current native state. It offers no
 * setters and does not create or free the handle.
 */
using System;

namespace PelvaLix.Internal
{
    internal struct MaterialNativeProxy : IMaterial
    {
        IntPtr m_ptr;

        public MaterialNativeProxy(IntPtr ptr)
        {
            m_ptr = ptr;
        }

        public float rollFriction
        {
            get { return NativeAPI.CX_MaterialGetWheelRollFric(m_ptr); }
        }

        public float bumpMin
        {
            get { return NativeAPI.CX_MaterialGetBumpMin(m_ptr); }
        }

        public float bumpMax
        {
            get { return NativeAPI.CX_MaterialGetBumpMax(m_ptr); }
        }

        public float bumpScale
        {
            get { return NativeAPI.CX_MaterialGetBumpScale(m_ptr); }
        }

        public float friction
        {
            get { return NativeAPI.CX_MaterialGetFrictionMultiplier(m_ptr); }
        }

        public SurfaceType surfaceType
        {
            // Casts the native integer code back to SurfaceType, the reverse of the int cast
            // Material uses when it sets the type.
            get { return (SurfaceType)NativeAPI.CX_MaterialGetType(m_ptr); }
        }

        public IntPtr GetNativePtr()
        {
            return m_ptr;
        }
    }
}
