using UnityEngine;

namespace PelvaLix
{
    public struct RayTraceInfo
    {
        public Vector3_d position;
        public Vector3 normal;
        /// <summary>
        /// Null where the hit collider has no Material.
        /// </summary>
        public IMaterial material;
    }

    public interface IRayTracer
    {
        bool RayTrace(Vector3_d start, Vector3_d finish, out RayTraceInfo info);
    }
}
