/*
 * Stores a symmetric inertia tensor as six floats in fixed sequential order with 4-byte packing;
 * building it from a Vector3 or calling Set fills only the diagonal and zeroes the products of
 * inertia.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace PelvaLix
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Inertia
    {
        public float Ixx;
        public float Ixy;
        public float Ixz;
        public float Iyy;
        public float Iyz;
        public float Izz;

        public Inertia(Vector3 v)
        {
            Ixx = v.x;
            Iyy = v.y;
            Izz = v.z;
            Ixy = Ixz = Iyz = 0;
        }

        public void Set(float Ixx, float Iyy, float Izz)
        {
            this.Ixx = Ixx;
            this.Iyy = Iyy;
            this.Izz = Izz;
            Ixy = Ixz = Iyz = 0;
        }

        /// <summary>
        /// Keeps only the diagonal, so any nonzero Ixy, Ixz or Iyz is lost in the conversion.
        /// </summary>
        public static implicit operator Vector3(Inertia i)
        {
            return new Vector3(i.Ixx, i.Iyy, i.Izz);
        }
    }
}
