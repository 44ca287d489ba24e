/*
 * Drives a Unity Rigidbody from a native car simulation held in a CarNativeProxy, and keeps a
 * serialized CarDesc in step with it. Most properties forward straight to the proxy, while the
 * tuning setters also write the same value into m_carDesc, so a later ApplyCarDesc or GetCarDesc
 * keeps it. Awake builds the proxy, pushes the description and binds the four wheel transforms,
 * and OnEnable and OnDisable register the car with the Simulator singleton and the native side.
 * Each step a caller runs PreSimulation, which feeds Rigidbody state and per-wheel ray hits in,
 * and then PostSimulation, which writes the native result back either as a pose or as impulses.
 */
using UnityEngine;

namespace PelvaLix
{
    using Internal;

    /// <summary>
    /// The Rigidbody requirement lets GetRigidbody count on GetComponent finding one on the same
    /// GameObject.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Car : MonoBehaviour
    {
        /// <summary>
        /// Sizes cachedWheels and bounds the wheel loop in PreSimulation. Awake splits these
        /// indices into a front pair 0,1 and a rear pair 2,3.
        /// </summary>
        public const int MAX_NUMBER_OF_WHEELS = 4;
        public const int MAX_NUMBER_OF_GEARS = 25;
        public const int MAX_NUMBER_OF_TORQUE_CURVE_SAMPLES = 32;
        public const int MAX_NUMBER_OF_CLUTCH_CURVE_SAMPLES = 32;

        /// <summary>
        /// Written only in PostSimulation under position integration, from the translation of the
        /// native matrix and without PositionOffset.
        /// </summary>
        public Vector3 Position { get; set; }
        /// <summary>
        /// Added only when PostSimulation moves the Rigidbody, so the physics body can sit
        /// displaced from the native position. In that mode PreSimulation does not copy the
        /// Rigidbody back, so the offset never reaches native state.
        /// </summary>
        public Vector3 PositionOffset { get; set; }
        /// <summary>
        /// The start of wheel 0's trace ray from the latest PreSimulation. It is set whether or not
        /// a ray was actually cast.
        /// </summary>
        public Vector3_d FrontWheelTracePoint { get; set; }


        /// <summary>
        /// When false, UpdateWheelTransform still moves wheel transforms but leaves their rotation
        /// alone. Awake sets it to true.
        /// </summary>
        public bool AllowWheelRotation { get; set; }

        /// <summary>
        /// Only the proxy flag changes here. The Simulator and native registration done in OnEnable
        /// and OnDisable stays as it is.
        /// </summary>
        public bool Active
        {
            get
            {
                return car.active;
            }
            set
            {
                car.active = value;
            }
        }

        /// <summary>
        /// Unlike the other properties, these native calls take no car handle, so the value is not
        /// routed through this car's proxy.
        /// </summary>
        public bool DriftMode
        {
            get
            {
                return NativeAPI.CX_IsDriftMode();
            }
            set
            {
                NativeAPI.CX_SetDriftMode(value);
            }
        }


        /// <summary>
        /// Chooses how state flows each step. True makes the native pose authoritative and
        /// PostSimulation copies it onto the Rigidbody. False makes PreSimulation feed the
        /// Rigidbody into native and PostSimulation apply the native totals as impulses.
        /// </summary>
        public bool PositionIntegration
        {
            get
            {
                return car.positionIntegration;
            }
            set
            {
                car.positionIntegration = value;
            }
        }

        /// <summary>
        /// The driver inputs from here through Starter go only to the proxy and are not stored in
        /// m_carDesc. ApplyCarDesc does not write them, so SetCarDesc leaves them as they were.
        /// </summary>
        public double Accelerate
        {
            get
            {
                return car.accel;
            }
            set
            {
                car.accel = value;
            }
        }

        public float Brake
        {
            get
            {
                return car.brake;
            }
            set
            {
                car.brake = value;
            }
        }

        public float Handbrake
        {
            get
            {
                return car.handBrake;
            }
            set
            {
                car.handBrake = value;
            }
        }

        public float Clutch
        {
            get
            {
                return car.clutch;
            }
            set
            {
                car.clutch = value;
            }
        }


        public bool AutoClutch
        {
            get
            {
                return car.autoClutch;
            }
            set
            {
                car.autoClutch = value;
            }
        }

        /// <summary>
        /// ApplyCarDesc puts the reverse ratio in ratio slot 0 and the forward gears in slots 1 to
        /// NumGears.
        /// </summary>
        public int Gear
        {
            get
            {
                return car.gear;
            }
            set
            {
                car.gear = value;
            }
        }

        public float Rpm
        {
            get
            {
                return car.currentRPM;
            }
            set
            {
                car.currentRPM = value;
            }
        }


        public bool Ignition
        {
            get
            {
                return car.ignition;
            }
            set
            {
                car.ignition = value;
            }
        }


        public float Starter
        {
            get
            {
                return car.starter;
            }
            set
            {
                car.starter = value;
            }
        }


        /// <summary>
        /// Reads and writes the Unity Rigidbody, not the proxy. Under position integration,
        /// PostSimulation overwrites it from native state every step.
        /// </summary>
        public Vector3 Velocity
        {
            get
            {
                return GetRigidbody.velocity;
            }
            set
            {
                GetRigidbody.velocity = value;
            }
        }

        /// <summary>
        /// The tuning setters from here on write both the proxy and m_carDesc, so each value
        /// survives a later ApplyCarDesc and shows up in GetCarDesc.
        /// </summary>
        public float GearBoxUpLimitRpm
        {
            get
            {
                return car.gearBoxUpLimitRPM;
            }
            set
            {

                car.gearBoxUpLimitRPM = value;
                m_carDesc.gearBox.gearUpRPM = value;
            }
        }


        public float GearBoxDownLimitRpm
        {
            get
            {
                return car.gearBoxDownLimitRPM;
            }
            set
            {
                car.gearBoxDownLimitRPM = value;
                m_carDesc.gearBox.gearDownRPM = value;
            }
        }


        public float StandingStartRpmDown
        {
            get
            {
                return car.standingStartRPMDown;
            }
            set
            {
                car.standingStartRPMDown = value;
                m_carDesc.gearBox.standingStartRPMDown = value;
            }
        }


        public float StandingStartRpmUp
        {
            get
            {
                return car.standingStartRPMUp;
            }
            set
            {
                car.standingStartRPMUp = value;
                m_carDesc.gearBox.standingStartRPMUp = value;
            }
        }


        public GearType GearType
        {
            get
            {
                return car.gearType;
            }
            set
            {
                car.gearType = value;
                m_carDesc.transmission.gearType = value;
            }
        }

        public GearShiftType GearShifting
        {
            get
            {
                return car.gearShifting;
            }
            set
            {
                car.gearShifting = value;
                m_carDesc.transmission.gearShiftType = value;
            }
        }


        public bool UseTc
        {
            get
            {
                return car.useTC;
            }
            set
            {
                car.useTC = value;
                m_carDesc.engine.useTC = value;
            }
        }


        public float EngineRevLimiter
        {
            get
            {
                return car.engineRevLimiter;
            }
            set
            {
                car.engineRevLimiter = value;
                m_carDesc.engine.revLimiter = value;
            }
        }


        /// <summary>
        /// The getter returns the stored pressure even when turbo is off. The proxy receives the
        /// pressure only while turboCharged is true, and 0 otherwise; for example, 1.2 with turbo
        /// off stores 1.2 and sends 0.
        /// </summary>
        public float EngineTurboPressure
        {
            get
            {
                return m_carDesc.engine.turboPressure;
            }
            set
            {
                m_carDesc.engine.turboPressure = value;
                car.SetEngineTurboParams(m_carDesc.engine.turboCharged ? value : 0);
            }
        }

        public bool EngineTurboCharged
        {
            get
            {
                return m_carDesc.engine.turboCharged;
            }
            set
            {
                m_carDesc.engine.turboCharged = value;
                // The self-assignment re-runs the pressure setter, so the proxy gets the pressure
                // or 0 to match the new flag.
                EngineTurboPressure = EngineTurboPressure;
            }
        }

        public float EngineIdleRpm
        {
            get
            {
                return car.engineIdleRPM;
            }
            set
            {
                m_carDesc.engine.idleRPM = value;
                car.engineIdleRPM = value;
            }
        }

        /// <summary>
        /// Set from the length of the forward gear array in ApplyCarDesc. There is no setter, so
        /// change the gear count through SetCarDesc.
        /// </summary>
        public int NumGears
        {
            get
            {
                return car.numGears;
            }
        }


        public float Load
        {
            get
            {
                return car.load;
            }
        }

        public float LongAccel
        {
            get
            {
                return car.longAccel;
            }
        }

        public bool IsShifting
        {
            get
            {
                return car.isShifting;
            }
        }


        public bool IsEngineWorks
        {
            get
            {
                return car.isEngineWorks;
            }
        }

        /// <summary>
        /// Velocity is in metres per second, so 10 m/s gives 36 km/h.
        /// </summary>
        public float SpeedKmh
        {
            get
            {
                return Velocity.magnitude * 3.6f;
            }
        }

        /// <summary>
        /// The factor 2.237 converts metres per second to miles per hour, so 10 m/s gives about
        /// 22.4.
        /// </summary>
        public float SpeedMph
        {
            get
            {
                return Velocity.magnitude * 2.237f;
            }
        }

        public Rigidbody GetRigidbody
        {
            get
            {
                // Unity's overloaded bool test also treats a destroyed component as missing, so
                // the cache refills if the Rigidbody is replaced.
                if (!cachedRigidbody)
                {
                    cachedRigidbody = GetComponent<Rigidbody>();
                }

                return cachedRigidbody;
            }
        }

        public void GearUp()
        {
            car.GearUp();
        }

        public void GearDown()
        {
            car.GearDown();
        }


        /// <summary>
        /// Each proxy wheel handle is fetched once and reused. The enum value is used as the array
        /// index, so it must lie in 0..3 or the array access throws.
        /// </summary>
        public IWheel GetWheel(WheelIndex i)
        {
            int ii = (int)i;

            if (cachedWheels[ii] == null)
            {
                cachedWheels[ii] = car.GetWheel(ii);
            }

            return cachedWheels[ii];
        }


        public CarDesc GetCarDesc()
        {
            // Returns a copy, so a caller can edit it without affecting this car until it passes
            // the copy to SetCarDesc.
            var desc = new CarDesc();
            desc.CopyFrom(m_carDesc);
            return desc;
        }


        public void SetCarDesc(CarDesc desc)
        {
            // The description is copied in, not shared. Mass, center of mass and inertia are
            // rebuilt before the rest is pushed, and SetRigidbody carries the current velocities
            // over.
            m_carDesc.CopyFrom(desc);
            SetRigidbody();
            ApplyCarDesc();
        }


        public void SetAlignPlane(Plane rightPlane, bool usePlane)
        {
            car.SetAlignPlane(rightPlane, usePlane);
        }

        /// <summary>
        /// Replaces the DefaultRayTracer that Awake creates unconditionally, so a call made before
        /// Awake runs gets overwritten.
        /// </summary>
        public void SetRayTracer(IRayTracer rayTracer)
        {
            this.rayTracer = rayTracer;
        }

        public void SetSurfaceMaterial(float friction, float roll)
        {
            // Once set, this material replaces whatever the ray tracer reports for every wheel
            // contact (see PreSimulation). Later calls retune the same material.
            if (surfaceMaterial == null)
            {
                surfaceMaterial = gameObject.AddComponent<Material>();
            }
            surfaceMaterial.friction = friction;
            surfaceMaterial.rollFriction = roll;
        }

        /// <summary>
        /// Converts the proxy's steer angle from radians to degrees and divides by the front lock.
        /// For example, 0.2618 rad is 15 degrees, which with a lock of 30 degrees gives 0.5.
        /// </summary>
        public float GetSteer()
        {
            return car.steerAngle * Mathf.Rad2Deg / m_carDesc.frontSuspension.frontLock;
        }

        /// <summary>
        /// The front lock is passed in radians. The assisted path also takes Time.deltaTime, which
        /// Unity reports as the fixed step when this is called from FixedUpdate.
        /// </summary>
        public void SetSteer(float steer, bool useAssistent)
        {
            if (!useAssistent)
            {
                NativeAPI.CX_CarSteerAbsolute(car.GetNativePtr(), steer, m_carDesc.frontSuspension.frontLock * Mathf.Deg2Rad);
            }
            else
            {
                NativeAPI.CX_CarSteerAssistent(car.GetNativePtr(), steer, m_carDesc.frontSuspension.frontLock * Mathf.Deg2Rad, Time.deltaTime);
            }
        }


        /// <summary>
        /// Writes one sample to the proxy only, not to m_carDesc, so a later ApplyCarDesc rebuilds
        /// the curve from the description. Call SetEngineTorqueCurveFinalize after the last sample,
        /// as ApplyCarDesc does.
        /// </summary>
        public void SetEngineTorqueCurveSample(int i, float rpm, float tor)
        {
            car.SetEngineTorqueCurveSample(i, rpm, tor);
        }

        public void SetEngineTorqueCurveFinalize()
        {
            car.SetEngineTorqueCurveFinalize();
        }

        /// <summary>
        /// Reads the live turbo values from the proxy, not the stored description.
        /// </summary>
        public void GetEngineTurboParams(out float maxTurboPressure, out float curTurboPressure, out float blowOff)
        {
            car.GetEngineTurboParams(out maxTurboPressure, out curTurboPressure, out blowOff);
        }

        public void GetDynoGraphAtRpm(float rpm, out float torq, out float hp, out float whp)
        {
            car.GetDynoGraphAtRPM(rpm, out torq, out hp, out whp);
        }

        /// <summary>
        /// The proxy must exist before SetRigidbody and ApplyCarDesc touch it, so it is created
        /// first. InitVerifiableInitialState later repeats the simple-mode and integration-step
        /// settings.
        /// </summary>
        public void Awake()
        {
            car = CarNativeProxy.Create();
            car.simpleMode = false;
            car.integrationSteps = 7;
            // Marks proxy wheels 0 and 1 as the front axle and 2 and 3 as the rear. GetWheel casts
            // WheelIndex straight to these numbers.
            car.SetFront(0, 1);
            car.SetRear(2, 3);

            rayTracer = new DefaultRayTracer(m_rayTracerMask);

            AllowWheelRotation = true;

            // Each SetWheel call below runs SetRigidbody again, so the body is rebuilt here and
            // then once per wheel as wheel positions become known.
            SetRigidbody();
            ApplyCarDesc();

            SetWheel(WheelIndex.FrontLeft, FrontLeftWheel);
            SetWheel(WheelIndex.FrontRight, FrontRightWheel);
            SetWheel(WheelIndex.RearLeft, RearLeftWheel);
            SetWheel(WheelIndex.RearRight, RearRightWheel);
        }


        /// <summary>
        /// Registers with both the managed Simulator and the native side. OnDisable undoes this in
        /// reverse order.
        /// </summary>
        private void OnEnable()
        {
            Simulator.Instance.AddCar(this);
            NativeAPI.CX_AddCar(car.GetNativePtr());
        }

        private void OnDisable()
        {
            NativeAPI.CX_RemoveCar(car.GetNativePtr());
            Simulator.Instance.RemoveCar(this);
        }

        /// <summary>
        /// Frees the native car, after which the proxy must not be used. Unity calls OnDisable
        /// before OnDestroy, so the car is already unregistered by then.
        /// </summary>
        private void OnDestroy()
        {
            CarNativeProxy.Destroy(car);
        }


        public void SetWheel(WheelIndex wheelIndex, Transform wheelTransform)
        {
            // Detaches the previous transform's accessor first, so it no longer points at this
            // car.
            var oldWheelTransform = GetWheelTransform(wheelIndex);

            if (oldWheelTransform)
            {
                var oldAccessor = oldWheelTransform.GetComponentInChildren<WheelAccessor>();

                if (oldAccessor)
                {
                    oldAccessor.Car = null;
                }
            }

            var wheel = GetWheel(wheelIndex);
            // With a null wheelTransform the wheel stays disabled, and the stored transform field
            // keeps its previous value.
            wheel.enabled = false;

            if (wheelTransform)
            {
                switch (wheelIndex)
                {
                    case WheelIndex.FrontLeft:
                        FrontLeftWheel = wheelTransform;
                        break;

                    case WheelIndex.FrontRight:
                        FrontRightWheel = wheelTransform;
                        break;

                    case WheelIndex.RearLeft:
                        RearLeftWheel = wheelTransform;
                        break;

                    case WheelIndex.RearRight:
                        RearRightWheel = wheelTransform;
                        break;
                }

                wheel.enabled = true;
                // A wheel whose right axis does not point the same way as the body's (dot product
                // at or below zero) is marked left-handed. For example, a wheel turned 180 degrees
                // about up has its right axis opposite the body's and gets true.
                wheel.leftHanded = !(Vector3.Dot(wheelTransform.right, transform.right) > 0);
                // localPosition is relative to the parent, so this is in car space only when the
                // wheel is a direct child of the car.
                wheel.topPos = wheelTransform.localPosition;

                var newAccessor = wheelTransform.GetComponentInChildren<WheelAccessor>();

                if (newAccessor)
                {
                    newAccessor.Car = this;
                    newAccessor.WheelIndex = wheelIndex;
                }
            }

            // Rebuilt because the weight settings passed to CalcCenterMassLocalSpace include flags
            // for deriving the center of mass from the wheels.
            SetRigidbody();
        }

        /// <summary>
        /// Any value outside the four corners returns null.
        /// </summary>
        public Transform GetWheelTransform(WheelIndex wheelIndex)
        {
            switch (wheelIndex)
            {
                case WheelIndex.FrontLeft:
                    return FrontLeftWheel;

                case WheelIndex.FrontRight:
                    return FrontRightWheel;

                case WheelIndex.RearLeft:
                    return RearLeftWheel;

                case WheelIndex.RearRight:
                    return RearRightWheel;

                default:
                    return null;
            }
        }

        /// <summary>
        /// The proxy first computes wheel poses from the car's current local-to-world matrix, and
        /// the transforms then copy those poses.
        /// </summary>
        public void UpdateWheels()
        {
            car.UpdateWheels(transform.localToWorldMatrix);

            UpdateWheelTransform(WheelIndex.FrontLeft, FrontLeftWheel);
            UpdateWheelTransform(WheelIndex.FrontRight, FrontRightWheel);

            UpdateWheelTransform(WheelIndex.RearLeft, RearLeftWheel);
            UpdateWheelTransform(WheelIndex.RearRight, RearRightWheel);
        }

        private void OnDrawGizmos()
        {
            // Marks the center of mass as percentages across the weight bounds, in car space. For
            // example, min.z -2, size.z 4 and frontPercent 60 give z = -2 + 4 × 0.6 = 0.4.
            var b = m_carDesc.weight.bounds;
            float x = b.min.x + b.size.x * m_carDesc.weight.rightPercent * 0.01f;
            float y = b.min.y + b.size.y * m_carDesc.weight.upPercent * 0.01f;
            float z = b.min.z + b.size.z * m_carDesc.weight.frontPercent * 0.01f;

            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireSphere(new Vector3(x, y, z), 0.1f);
            Gizmos.DrawWireCube(b.center, b.size);
        }

        public void ApplyCarDesc(bool allowShutdownEngine = true)
        {
            ApplySuspDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontSuspension);
            ApplySuspDescToWheel(WheelIndex.FrontRight, m_carDesc.frontSuspension);
            ApplySuspDescToWheel(WheelIndex.RearLeft, m_carDesc.rearSuspension);
            ApplySuspDescToWheel(WheelIndex.RearRight, m_carDesc.rearSuspension);

            // Ackerman and front brake balance are stored as percentages, so 60 becomes 0.6.
            car.ackerman = m_carDesc.frontSuspension.ackerman * 0.01f;
            car.frontStabSpringCoef = m_carDesc.frontSuspension.stabilizer;
            car.rearStabSpringCoef = m_carDesc.rearSuspension.stabilizer;
            car.frontSuspensionType = m_carDesc.frontSuspension.suspType;
            car.rearSuspensionType = m_carDesc.rearSuspension.suspType;

            car.SetFrontTyreType(m_carDesc.frontTyre.tyreType, m_carDesc.frontTyre.width, m_carDesc.frontTyre.profile);
            car.SetRearTyreType(m_carDesc.rearTyre.tyreType, m_carDesc.rearTyre.width, m_carDesc.rearTyre.profile);

            car.brakeFrontBalance = m_carDesc.brakes.frontPercent * 0.01f;
            car.brakeTorque = m_carDesc.brakes.maxTorque;
            car.useABS = m_carDesc.brakes.useABS;


            // An empty sample array falls back to a single peak torque at its RPM. Otherwise the
            // count is set, the samples are written by index and the curve is finalized, in that
            // order.
            if (m_carDesc.engine.torqueCurveSamples.Length == 0)
            {
                car.SetEngineMaxTorque(m_carDesc.engine.maxTorque, m_carDesc.engine.maxTorqueRPM);
            }
            else
            {
                car.SetEngineTorqueCurveNumSamples(m_carDesc.engine.torqueCurveSamples.Length);

                for (var i = 0; i < m_carDesc.engine.torqueCurveSamples.Length; ++i)
                {
                    var sample = m_carDesc.engine.torqueCurveSamples[i];
                    
                    car.SetEngineTorqueCurveSample(i, sample.rpm, sample.torque);
                }
                
                car.SetEngineTorqueCurveFinalize();
            }

            // With no clutch samples the proxy's clutch map is left untouched, so any earlier map
            // stays in effect.
            if (m_carDesc.transmission.clutchMapCurveSamples.Length != 0)
            {
                car.SetClutchMapCurveNumSamples(m_carDesc.transmission.clutchMapCurveSamples.Length);

                for (var i = 0; i < m_carDesc.transmission.clutchMapCurveSamples.Length; ++i)
                {
                    var sample = m_carDesc.transmission.clutchMapCurveSamples[i];
                    car.SetClutchMapCurveSample(i, sample.clutchPedal, sample.clutchPedalRemap);
                }
                
                car.SetClutchMapCurveFinalize();
            }


            car.engineBrakeTorqueRatio = m_carDesc.engine.brakeTorqueRatio;
            car.engineInertiaRatio = m_carDesc.engine.inertiaRatio;
            car.engineRevLimiter = m_carDesc.engine.revLimiter;
            car.engineIdleRPM = m_carDesc.engine.idleRPM;
            // When shutdown is not allowed, the description's cut RPM is replaced by -32768.
            car.engineCutRPM = allowShutdownEngine ? m_carDesc.engine.cutRPM : -32768f;
            

            // Assigned through the properties, which write the same values back into m_carDesc and
            // push the effective turbo pressure to the proxy.
            EngineTurboCharged = m_carDesc.engine.turboCharged;
            EngineTurboPressure = m_carDesc.engine.turboPressure;
            car.useTC = m_carDesc.engine.useTC;

            car.gearType = m_carDesc.transmission.gearType;
            car.gearShifting = m_carDesc.transmission.gearShiftType;
            car.gearBoxUpLimitRPM = m_carDesc.gearBox.gearUpRPM;
            car.gearBoxDownLimitRPM = m_carDesc.gearBox.gearDownRPM;
            car.gearShiftingDelay = m_carDesc.gearBox.gearShiftingDelay;
            car.standingStartRPMDown = m_carDesc.gearBox.standingStartRPMDown;
            car.standingStartRPMUp = m_carDesc.gearBox.standingStartRPMUp;
            car.viscoDiffCoef = m_carDesc.transmission.diffLockCoef;
            car.diffLossCoef = m_carDesc.transmission.diffLossCoef;
            car.transmissionLossCoef = m_carDesc.transmission.transmissionLossCoef;
            car.clutchMaxTorque = m_carDesc.transmission.clutchMaxTorque;
            car.finaldrive = m_carDesc.gearBox.finalDrive;

            // The reverse ratio is forced negative whatever its sign in the description, so 3.5
            // and -3.5 both give -3.5 in slot 0. The forward gears fill slots 1 to gears.Length.
            car.numGears = m_carDesc.gearBox.gears.Length;
            car.SetGearRatio(0, -Mathf.Abs(m_carDesc.gearBox.gearR));

            for (var i = 0; i < m_carDesc.gearBox.gears.Length; ++i)
            {
                car.SetGearRatio(i + 1, m_carDesc.gearBox.gears[i]);
            }


            car.aeroCx = m_carDesc.aero.cx;
            car.aeroSx = m_carDesc.aero.sx;
            car.aeroFrontDownforce = m_carDesc.aero.frontDownforce;
            car.aeroRearDownforce = m_carDesc.aero.rearDownforce;


            // Radius and mass are computed per wheel and depend on each wheel's own width from the
            // proxy.
            ApplyTyreDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontTyre);
            ApplyTyreDescToWheel(WheelIndex.FrontRight, m_carDesc.frontTyre);
            ApplyTyreDescToWheel(WheelIndex.RearLeft, m_carDesc.rearTyre);
            ApplyTyreDescToWheel(WheelIndex.RearRight, m_carDesc.rearTyre);

            car.SetFrontTyreType(m_carDesc.frontTyre.tyreType, m_carDesc.frontTyre.width, m_carDesc.frontTyre.profile);
            car.SetRearTyreType(m_carDesc.rearTyre.tyreType, m_carDesc.rearTyre.width, m_carDesc.rearTyre.profile);
        }

        public void SetRigidbody()
        {
            // Unity's gravity is switched off, so Unity adds none of its own on top of the state
            // and impulses that PostSimulation feeds in.
            GetRigidbody.useGravity = false;
            GetRigidbody.mass = m_carDesc.weight.mass;

            var localCenterMass = car.CalcCenterMassLocalSpace(
                m_carDesc.weight.rightPercent,
                m_carDesc.weight.calcRightCenterMassFromWheels,
                m_carDesc.weight.frontPercent,
                m_carDesc.weight.calcFrontCenterMassFromWheels,
                m_carDesc.weight.upPercent,
                m_carDesc.weight.bounds);

            GetRigidbody.centerOfMass = localCenterMass;

            var bodyBoxSize = m_carDesc.weight.bounds.size;
            var inertia = car.CalcInertia(m_carDesc.weight.mass, bodyBoxSize.x, bodyBoxSize.y, bodyBoxSize.z);
            GetRigidbody.inertiaTensor = inertia;

            var rigidBodyDesc = new RigidBodyDesc();
            rigidBodyDesc.mass = m_carDesc.weight.mass;
            rigidBodyDesc.localCenterMass = localCenterMass;
            rigidBodyDesc.inertia = inertia;
            // The current velocities go along to the proxy, so rebuilding the body in motion keeps
            // it moving.
            rigidBodyDesc.velocity = GetRigidbody.velocity;
            rigidBodyDesc.angularVelocity = GetRigidbody.angularVelocity;
            rigidBodyDesc.localToWorldMatrix = transform.localToWorldMatrix;
            car.SetRigidBody(ref rigidBodyDesc);
        }

        private void ApplySuspDescToWheel(WheelIndex wheelIndex, CarDesc.Suspension suspDesc)
        {
            var wheel = GetWheel(wheelIndex);
            wheel.maxSpringLen = suspDesc.springLength;
            wheel.springCoef = suspDesc.stiffness;
            wheel.fastBump = suspDesc.fastBump;
            wheel.slowBump = suspDesc.slowBump;
            wheel.fastRebound = suspDesc.fastRebound;
            wheel.slowRebound = suspDesc.slowRebound;
            wheel.camber = suspDesc.camber;
            wheel.toeIn = suspDesc.toeIn;

            // Only steering suspensions carry caster. Wheels given any other suspension keep
            // whatever caster they already had.
            if (suspDesc is CarDesc.SteerSuspension)
            {
                wheel.caster = (suspDesc as CarDesc.SteerSuspension).caster;
            }
        }

        private void ApplyTyreDescToWheel(WheelIndex wheelIndex, CarDesc.Tyre tyre)
        {
            var wheel = GetWheel(wheelIndex);
            // The disc diameter is in inches, and the sidewall is width times profile percent. For
            // example, a 17-inch disc with width 0.225 and profile 45 gives 0.2159 + 0.10125 ≈
            // 0.317 m.
            wheel.radius = tyre.discDiam * 0.5 * 0.0254 + wheel.width * (tyre.profile * 0.01);
            // Without a positive tyre mass, the mass is 1000 × r² × width. For example, r 0.317
            // and width 0.225 give about 22.6.
            wheel.mass = tyre.mass > 0 ? tyre.mass : 1000 * (wheel.radius * wheel.radius * wheel.width);
            wheel.frictionMultiplier = tyre.frictionMultiplier;
            wheel.tyrePressure = tyre.pressure;
        }


        private void UpdateWheelTransform(WheelIndex wheelIndex, Transform wheelTransform)
        {
            var wheel = GetWheel(wheelIndex);

            // Disabled wheels and missing transforms are skipped entirely.
            if (!wheel.enabled || !wheelTransform)
            {
                return;
            }

            Quaternion rotation;
            Vector3 position;
            wheel.GetRotationAndPosition(out rotation, out position);

            wheelTransform.position = position;

            if (!AllowWheelRotation)
            {
                return;
            }

            // In slow motion the wheel is spun by body speed instead of taking the native
            // rotation. For example, 10 m/s × 140 × 0.02 s turns it 28 degrees about local x.
            if (Time.timeScale < 0.9)
            {
                wheelTransform.Rotate(Velocity.magnitude * WHEELS_ANGULAR_VELOCITY_COEF * Time.deltaTime, 0.0f, 0.0f);
            }
            else
            {
                wheelTransform.rotation = rotation;
            }
        }

        /// <summary>
        /// Resets the car to a fixed, repeatable pose at the origin with position integration on
        /// and a kinematic Rigidbody, so the native side drives all motion from zero velocity.
        /// </summary>
        public void InitVerifiableInitialState()
        {
            car.simpleMode = false;
            car.integrationSteps = 7;
            PositionIntegration = true;
            GetRigidbody.isKinematic = true;

            var localCenterMass = car.CalcCenterMassLocalSpace(
                m_carDesc.weight.rightPercent,
                m_carDesc.weight.calcRightCenterMassFromWheels,
                m_carDesc.weight.frontPercent,
                m_carDesc.weight.calcFrontCenterMassFromWheels,
                m_carDesc.weight.upPercent,
                m_carDesc.weight.bounds);

            var bodyBoxSize = m_carDesc.weight.bounds.size;
            var inertia = car.CalcInertia(m_carDesc.weight.mass, bodyBoxSize.x, bodyBoxSize.y, bodyBoxSize.z);

            var rigidBodyDesc = new RigidBodyDesc();
            rigidBodyDesc.mass = m_carDesc.weight.mass;
            rigidBodyDesc.localCenterMass = localCenterMass;
            rigidBodyDesc.inertia = inertia;
            rigidBodyDesc.velocity = Vector3.zero;
            rigidBodyDesc.angularVelocity = Vector3.zero;

            // The columns give the body x axis as world (0,0,-1), up as world +Y and forward as
            // world +X, with zero translation.
            rigidBodyDesc.localToWorldMatrix = new Matrix4x4
            {
                m00 = 0, m01 = 0, m02 = 1, m03 = 0,
                m10 = 0, m11 = 1, m12 = 0, m13 = 0,
                m20 = -1, m21 = 0, m22 = 0, m23 = 0,
                m30 = 0, m31 = 0, m32 = 0, m33 = 1
            };


            car.SetRigidBody(ref rigidBodyDesc);

            // Enables alignment to the plane through the origin with normal (0,0,1).
            SetAlignPlane(new Plane(new Vector3(0, 0, 1), Vector3.zero), true);

            // Initial state
            Accelerate = 0;
            AutoClutch = false;
            // The initial inputs are zero throttle and a manual clutch held at 1.
            Clutch = 1;
        }

        /// <summary>
        /// Pushes the Unity body's current state into the proxy. PreSimulation does this every step
        /// when position integration is off.
        /// </summary>
        public void CopyFromRigidbody()
        {
            var rigidBodyDesc = new RigidBodyDesc();
            rigidBodyDesc.mass = GetRigidbody.mass;
            rigidBodyDesc.localCenterMass = GetRigidbody.centerOfMass;
            rigidBodyDesc.inertia = new Inertia(GetRigidbody.inertiaTensor);
            rigidBodyDesc.velocity = GetRigidbody.velocity;
            rigidBodyDesc.angularVelocity = GetRigidbody.angularVelocity;
            rigidBodyDesc.localToWorldMatrix = transform.localToWorldMatrix;
            car.SetRigidBody(ref rigidBodyDesc);
        }

        /// <summary>
        /// Unlike PostSimulation, this writes the transform directly, without PositionOffset or
        /// MovePosition.
        /// </summary>
        public void CopyToRigidbody()
        {
            var rigidBodyDesc = new RigidBodyDesc();
            car.GetRigidBody(ref rigidBodyDesc);
            GetRigidbody.mass = rigidBodyDesc.mass;
            GetRigidbody.centerOfMass = rigidBodyDesc.localCenterMass;
            GetRigidbody.inertiaTensor = rigidBodyDesc.inertia;
            GetRigidbody.velocity = rigidBodyDesc.velocity;
            GetRigidbody.angularVelocity = rigidBodyDesc.angularVelocity;

            var m = rigidBodyDesc.localToWorldMatrix;
            // The translation comes from the matrix's last column, and the rotation is rebuilt
            // with column 2 as forward and column 1 as up.
            transform.position = new Vector3(m.m03, m.m13, m.m23);
            transform.rotation = Quaternion.LookRotation(
                new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21));
        }

        public void PreSimulation()
        {
            if (!car.positionIntegration)
            {
                CopyFromRigidbody();
            }

            // update ray tracing

            for (var i = 0; i < MAX_NUMBER_OF_WHEELS; ++i)
            {
                // Skips disabled wheels, but FrontWheelTracePoint is written only when wheel 0 is
                // enabled.
                var wheel = GetWheel((WheelIndex)i);

                if (!wheel.enabled)
                {
                    continue;
                }

                Vector3_d start, finish;

                // A wheel that reports no trace points gets no new ray result this step.
                if (wheel.GetRayTracePoints(out start, out finish))
                {
                    RayTraceInfo info;

                    var result = rayTracer.RayTrace(start, finish, out info);

                    if (surfaceMaterial != null)
                    {
                        info.material = surfaceMaterial;
                    }

                    wheel.SetRayTraceResult(result, info);
                }

                if (i == 0)
                {
                    FrontWheelTracePoint = start;
                }
            }
        }


        public void PostSimulation()
        {
            if (car.positionIntegration)
            {
                var rigidBodyDesc = new RigidBodyDesc();
                car.GetRigidBody(ref rigidBodyDesc);

                GetRigidbody.mass = rigidBodyDesc.mass;
                GetRigidbody.centerOfMass = rigidBodyDesc.localCenterMass;
                GetRigidbody.inertiaTensor = rigidBodyDesc.inertia;
                GetRigidbody.velocity = rigidBodyDesc.velocity;
                GetRigidbody.angularVelocity = rigidBodyDesc.angularVelocity;

                var m = rigidBodyDesc.localToWorldMatrix;
                Position = new Vector3(m.m03, m.m13, m.m23);
                // MovePosition lets the physics engine interpolate the move rather than
                // teleporting the transform.
                GetRigidbody.MovePosition(Position + PositionOffset);

                GetRigidbody.MoveRotation(Quaternion.LookRotation(
                    new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21)));
            }
            else
            {
                Vector3 forces;
                Vector3 torques;
                car.GetTotals(out forces, out torques);

                // Both use ForceMode.Impulse, so they change the velocities at once instead of
                // acting over the next physics step.
                GetRigidbody.AddTorque(torques, ForceMode.Impulse);
                GetRigidbody.AddForce(forces, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// Handed to the DefaultRayTracer in Awake, and not used once SetRayTracer installs another
        /// tracer.
        /// </summary>
        [SerializeField]
        private LayerMask m_rayTracerMask;
        /// <summary>
        /// The description this component owns. GetCarDesc and SetCarDesc copy in and out of it
        /// rather than sharing it.
        /// </summary>
        [SerializeField]
        private CarDesc m_carDesc = new CarDesc();

        /// <summary>
        /// Assign these through SetWheel after Awake, because it also enables the proxy wheel, sets
        /// handedness and top position, and binds the WheelAccessor.
        /// </summary>
        public Transform FrontLeftWheel;
        public Transform FrontRightWheel;
        public Transform RearLeftWheel;
        public Transform RearRightWheel;

        private CarNativeProxy car;
        private Material surfaceMaterial;
        private IRayTracer rayTracer;
        /// <summary>
        /// Filled lazily by GetWheel, one slot per corner.
        /// </summary>
        private readonly IWheel[] cachedWheels = new IWheel[MAX_NUMBER_OF_WHEELS];
        private Rigidbody cachedRigidbody;

        /// <summary>
        /// Degrees of wheel spin per metre per second of body speed per second, used only while
        /// timeScale is below 0.9.
        /// </summary>
        private const int WHEELS_ANGULAR_VELOCITY_COEF = 140;
    }
}
