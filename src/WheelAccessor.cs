using UnityEngine;

namespace PelvaLix
{
    /// <summary>
    /// Sits on a wheel's transform and points back at the car that drives it.
    /// </summary>
    public class WheelAccessor : MonoBehaviour
    {
        public Car Car { get; set; }
        public WheelIndex WheelIndex { get; set; }
    }
}
