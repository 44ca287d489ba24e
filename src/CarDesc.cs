/*
 * Holds a car's tuning as nested parts whose public fields carry defaults, and deep-copies it by
 * reflection. CopyFrom walks every public field of the source. Arrays are cloned. Non-null
 * class-typed parts are rebuilt as new objects of the same runtime type and filled recursively.
 * Everything else, such as numbers, enums, bools and the Bounds struct, is assigned as a value
 * copy. Every part field has an initializer, so a new CarDesc has no null parts, and a null part
 * in the source is copied as null.
 */
using System;
using UnityEngine;

namespace PelvaLix
{
    /// <summary>
    /// The car's tuning. Percentages run 0..100; Car.ApplyCarDesc pushes it to the native car.
    /// </summary>
    [Serializable]
    public class CarDesc
    {
        [Serializable]
        public class Suspension
        {
            public float springLength = 0.2f;
            public float stiffness = 40000;
            public float fastBump;
            public float slowBump;
            public float fastRebound;
            public float slowRebound;
            public float camber;
            public float toeIn;
            public float stabilizer;
            public SuspensionType suspType;
        }

        [Serializable]
        public class SteerSuspension : Suspension
        {
            /// <summary>
            /// Degrees.
            /// </summary>
            public float frontLock = 30;
            public float ackerman;
            public float caster;
        }

        [Serializable]
        public class Tyre
        {
            public TyreType tyreType;
            public float width = 0.225f;
            public float profile = 45;
            /// <summary>
            /// Inches.
            /// </summary>
            public float discDiam = 17;
            public float mass;
            public float frictionMultiplier;
            public float pressure;
        }

        [Serializable]
        public class Brakes
        {
            public float frontPercent;
            public float maxTorque;
            public bool useABS;
        }

        [Serializable]
        public struct TorqueCurveSample
        {
            public float rpm;
            public float torque;
        }

        [Serializable]
        public class Engine
        {
            /// <summary>
            /// Empty: the curve is the single point maxTorque at maxTorqueRPM.
            /// </summary>
            public TorqueCurveSample[] torqueCurveSamples = new TorqueCurveSample[0];
            public float maxTorque = 300;
            public float maxTorqueRPM = 4500;
            public float brakeTorqueRatio;
            public float inertiaRatio;
            public float revLimiter = 7000;
            public float idleRPM = 900;
            public float cutRPM = 500;
            public bool turboCharged;
            public float turboPressure;
            public bool useTC;
        }

        [Serializable]
        public struct ClutchMapCurveSample
        {
            public float clutchPedal;
            public float clutchPedalRemap;
        }

        [Serializable]
        public class Transmission
        {
            public ClutchMapCurveSample[] clutchMapCurveSamples = new ClutchMapCurveSample[0];
            public GearType gearType;
            public GearShiftType gearShiftType;
            public float diffLockCoef;
            public float diffLossCoef;
            public float transmissionLossCoef;
            public float clutchMaxTorque;
        }

        [Serializable]
        public class GearBox
        {
            /// <summary>
            /// Forward gears from first; reverse is gearR.
            /// </summary>
            public float[] gears = { 3.5f, 2.1f, 1.4f, 1.0f, 0.8f };
            public float gearR = 3.2f;
            public float finalDrive = 3.9f;
            public float gearUpRPM = 6500;
            public float gearDownRPM = 3000;
            public float gearShiftingDelay;
            public float standingStartRPMDown;
            public float standingStartRPMUp;
        }

        [Serializable]
        public class Aero
        {
            public float cx;
            public float sx;
            public float frontDownforce;
            public float rearDownforce;
        }

        [Serializable]
        public class Weight
        {
            public float mass = 1500;
            /// <summary>
            /// A center of (0, 0.6, 0) with a size of (1.8, 1.2, 4.4) spans x from -0.9 to 0.9, y
            /// from 0 to 1.2 and z from -2.2 to 2.2, so the box sits on the car's local y = 0
            /// plane.
            /// </summary>
            public Bounds bounds = new Bounds(new Vector3(0, 0.6f, 0), new Vector3(1.8f, 1.2f, 4.4f));
            public float rightPercent;
            public bool calcRightCenterMassFromWheels;
            public float frontPercent;
            public bool calcFrontCenterMassFromWheels;
            public float upPercent;
        }

        public SteerSuspension frontSuspension = new SteerSuspension();
        public Suspension rearSuspension = new Suspension();
        public Tyre frontTyre = new Tyre();
        public Tyre rearTyre = new Tyre();
        public Brakes brakes = new Brakes();
        public Engine engine = new Engine();
        public Transmission transmission = new Transmission();
        public GearBox gearBox = new GearBox();
        public Aero aero = new Aero();
        public Weight weight = new Weight();

        /// <summary>
        /// Deep: afterwards this shares no part or array with desc.
        /// </summary>
        public void CopyFrom(CarDesc desc)
        {
            CopyFields(desc, this);
        }

        /// <summary>
        /// Each FieldInfo comes from the runtime type of from and is then set on to, so to must be
        /// an object that has those fields, or SetValue throws.
        /// </summary>
        static void CopyFields(object from, object to)
        {
            // GetFields() also returns inherited public fields, so a SteerSuspension copies
            // Suspension's springLength, stiffness and the rest as well as its own. The nested
            // classes are types, not fields, so they are not visited.
            foreach (var field in from.GetType().GetFields())
            {
                var value = field.GetValue(from);

                // This test comes before the class test because arrays are classes too, and
                // Activator.CreateInstance on an array type throws for lack of a parameterless
                // constructor. Clone is shallow, which is enough here because every array holds
                // floats or structs of floats.
                if (value is Array array)
                {
                    value = array.Clone();
                }
                else if (value != null && field.FieldType.IsClass)
                {
                    // Using value.GetType() rather than field.FieldType keeps the runtime type, so
                    // a Suspension field holding a SteerSuspension is copied with frontLock,
                    // ackerman and caster intact. The new part's own field initializers run first
                    // and are then overwritten.
                    var part = Activator.CreateInstance(value.GetType());
                    CopyFields(value, part);
                    value = part;
                }

                // Value-type fields arrive boxed and are unboxed into to, so Bounds and the other
                // structs end up as separate copies.
                field.SetValue(to, value);
            }
        }
    }
}
