// Stand-in for the Unity engine (not Unity itself): the host's clock, settable so that a program
// can play the host, and gizmos that keep a list of what was drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        /// <summary>
        /// What was drawn, in order: the shape, its centre and its size (a sphere's radius in x).
        /// </summary>
        public static readonly List<(string shape, Vector3 center, Vector3 size)> drawn = new List<(string, Vector3, Vector3)>();

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            drawn.Add(("WireSphere", center, new Vector3(radius, 0, 0)));
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            drawn.Add(("WireCube", center, size));
        }
    }
}
