/*
 * Keeps one scene-wide Simulator, created on first access to Instance, and a list of cars kept by
 * AddCar and RemoveCar.
 */
using System.Collections.Generic;
using PelvaLix.Internal;
using UnityEngine;

namespace PelvaLix
{
    /// <summary>
    /// Steps every enabled car: PreSimulation of each, one native step, PostSimulation of each.
    /// </summary>
    public class Simulator : MonoBehaviour
    {
        static Simulator s_instance;
        readonly List<Car> m_cars = new List<Car>();

        public static Simulator Instance
        {
            get
            {
                // The bool test uses Unity's Object conversion, so a destroyed Simulator is
                // replaced by a new one as well.
                if (!s_instance)
                {
                    s_instance = new GameObject("Simulator").AddComponent<Simulator>();
                }

                return s_instance;
            }
        }

        public void AddCar(Car car)
        {
            // Duplicates are allowed: a car added twice is stepped twice, and RemoveCar takes out
            // only one entry.
            m_cars.Add(car);
        }

        public void RemoveCar(Car car)
        {
            m_cars.Remove(car);
        }

        void FixedUpdate()
        {
            m_cars.ForEach(car => car.PreSimulation());
            // One native step covers all cars at once, so every car's PreSimulation must finish
            // before it.
            NativeAPI.CX_Step(Time.fixedDeltaTime);
            m_cars.ForEach(car => car.PostSimulation());
        }

        void Update()
        {
            m_cars.ForEach(car => car.UpdateWheels());
        }
    }
}
