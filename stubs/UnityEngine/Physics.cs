// Stand-in for the Unity engine (not Unity itself): a Rigidbody that keeps its state, and ray
// casts against axis-aligned box colliders. There is no physics step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public Vector3 inertiaTensor;
        public bool useGravity = true;
        public bool isKinematic;

        /// <summary>
        /// Takes effect at once here, while Unity applies it in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force * (1 / mass);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Divides per world axis and ignores the body's rotation, unlike Unity, which uses the
            // rotated inertia tensor.
            angularVelocity += new Vector3(torque.x / inertiaTensor.x, torque.y / inertiaTensor.y, torque.z / inertiaTensor.z);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        internal static readonly List<Collider> s_all = new List<Collider>();

        protected Collider()
        {
            s_all.Add(this);
        }

        internal abstract bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit);
    }

    /// <summary>
    /// Axis-aligned: the box follows the transform's position, not its rotation.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            var box = new Bounds(transform.position + center, size);
            float near = 0, far = float.PositiveInfinity;
            var normal = new float[3];
            hit = new RaycastHit();

            for (var i = 0; i < 3; ++i)
            {
                float t1 = (box.min[i] - origin[i]) / direction[i], t2 = (box.max[i] - origin[i]) / direction[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    Array.Clear(normal);
                    normal[i] = direction[i] > 0 ? -1 : 1;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }

            // A ray starting inside the box hits it at distance 0 with a zero normal, whereas
            // Unity does not detect colliders that contain the ray origin.
            if (near > far)
                return false;

            hit.point = origin + direction * near;
            hit.normal = new Vector3(normal[0], normal[1], normal[2]);
            hit.distance = near;
            hit.collider = this;
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var found = false;
            hitInfo = new RaycastHit();

            foreach (var collider in Collider.s_all)
            {
                RaycastHit hit;
                if (collider && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.Raycast(origin, direction.normalized, out hit)
                    && hit.distance <= maxDistance && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }

            return found;
        }
    }
}
