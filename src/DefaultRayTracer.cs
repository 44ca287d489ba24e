/*
 * Answers wheel ray queries with a Unity physics raycast restricted to the layer mask given at
 * construction. The segment from start to finish becomes a single-precision origin and direction
 * and is cast for exactly its own length. A miss leaves info at its default and returns false.
 */
using UnityEngine;

namespace PelvaLix
{
    public class DefaultRayTracer : IRayTracer
    {
        LayerMask m_layerMask;

        public DefaultRayTracer(LayerMask layerMask)
        {
            m_layerMask = layerMask;
        }

        public bool RayTrace(Vector3_d start, Vector3_d finish, out RayTraceInfo info)
        {
            info = new RayTraceInfo();
            Vector3 origin = start;
            var direction = (Vector3)finish - origin;
            RaycastHit hit;

            if (!Physics.Raycast(origin, direction, out hit, direction.magnitude, m_layerMask))
            {
                return false;
            }

            info.position = hit.point;
            info.normal = hit.normal;
            info.material = hit.collider.GetComponent<Material>();
            return true;
        }
    }
}
