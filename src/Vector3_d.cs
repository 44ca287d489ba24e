/*
 * Sequential three-double vector for native code; it converts implicitly to and from Unity's float
 * Vector3, and the float cast loses precision.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace PelvaLix
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3_d
    {
        public double x;
        public double y;
        public double z;

        public static implicit operator Vector3(Vector3_d v)
        {
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }

        public static implicit operator Vector3_d(Vector3 v)
        {
            return new Vector3_d { x = v.x, y = v.y, z = v.z };
        }
    }
}
