using UnityEngine;

namespace PelvaLix
{
    public interface IWheel
    {
        bool enabled { get; set; }
        bool leftHanded { set; }
        /// <summary>
        /// Top of the suspension in car space.
        /// </summary>
        Vector3 topPos { set; }
        float maxSpringLen { set; }
        float springCoef { set; }
        float fastBump { set; }
        float slowBump { set; }
        float fastRebound { set; }
        float slowRebound { set; }
        float camber { set; }
        float toeIn { set; }
        float caster { set; }
        double radius { get; set; }
        double width { get; }
        double mass { set; }
        float frictionMultiplier { set; }
        float tyrePressure { set; }
        /// <summary>
        /// What the wheel touched at the last ray trace; null where it touched nothing.
        /// </summary>
        IMaterial material { get; }

        void GetRotationAndPosition(out Quaternion rotation, out Vector3 position);
        bool GetRayTracePoints(out Vector3_d start, out Vector3_d finish);
        void SetRayTraceResult(bool hit, RayTraceInfo info);
    }
}
